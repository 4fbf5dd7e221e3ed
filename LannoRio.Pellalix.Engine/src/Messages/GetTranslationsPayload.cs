/*
 * Payload whose only field is the requesting source object.
 */
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Messages
{
    public class GetTranslationsPayload
    {
        public object Source { get; set; }
    }
}
