/*
 * Payload naming the folder that an element import targets.
 */
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Messages
{
    public class ImportElementPayload
    {
        public PellalixFolder Folder { get; set; }
    }
}
