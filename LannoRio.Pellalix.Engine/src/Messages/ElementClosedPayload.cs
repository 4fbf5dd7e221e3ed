/*
 * Carries the closed element and the object that sent the message.
 */
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Messages
{
    public class ElementClosedPayload
    {
        public IPellalixBaseElement ObjectToHandle { get; set; }
        public object Source { get; set; }
    }
}
