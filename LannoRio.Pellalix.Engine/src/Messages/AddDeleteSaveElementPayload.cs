/*
 * Payload carrying one element for an add, delete or save message.
 */
using Pellalix.Common;
using LannoRio.Pellalix.Engine;

namespace LannoRio.Pellalix.Engine.Messages
{
    public class AddDeleteSaveElementPayload
    {
        public IPellalixBaseElement ObjectToHandle { get; set; }
    }
}
