/*
 * Payload carrying the one element an export is requested for.
 */
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Messages
{
    public class RequestExportPayload
    {
        public IPellalixBaseElement ObjectToHandle { get; set; }
    }
}
