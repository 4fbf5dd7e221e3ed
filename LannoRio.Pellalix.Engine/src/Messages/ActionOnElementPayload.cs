/*
 * Message payload naming an element to act on, by object or by ID, with its entity type, its
 * folder and the sender.
 */
using System;

using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Messages
{
    public class ActionOnElementPayload
    {
        public IPellalixBaseElement ObjectToHandle { get; set; }
        public String ID { get; set; }
        public PellalixEntityType Type { get; set; }
        public PellalixFolder Folder { get; set; }
        public object Source { get; set; }
    }
}
