/*
 * Message payload carrying one Role object to act on.
 */
using LannoRio.Pellalix.Engine.General;

namespace LannoRio.Pellalix.Engine.Messages
{
    public class ActionOnRolePayload
    {
        public Role ObjectToHandle { get; set; }
    }
}
