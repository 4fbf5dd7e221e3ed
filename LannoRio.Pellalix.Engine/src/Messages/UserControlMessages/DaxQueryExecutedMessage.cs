using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// A DAX query has run. It has no token of its own; the payload type alone tells it apart.
    /// </summary>
    public static class DaxQueryExecutedMessage
    {
        public static void Register(object recipient, Action<DaxQueryExecutedPayload> action)
        {
            Messenger.Default.Register(recipient, action);
        }

        public static void Send(DaxQueryExecutedPayload payload)
        {
            Messenger.Default.Send(payload);
        }
    }
}
