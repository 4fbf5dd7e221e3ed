/*
 * Carries a History entry to restore, the untyped view model involved, and the element's entity
 * type.
 */
using LannoRio.Pellalix.Engine.General;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Messages
{
    public class RestoreFromHistoryPayload
    {
        public History History { get; set; }        
        public object ViewModel { get; set; }
        public PellalixEntityType ElementType { get; set; }
    }
}
