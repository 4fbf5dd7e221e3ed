using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// A query has run; the result views show its result.
    /// </summary>
    public static class QueryExecutedMessage
    {
        public static void Register(object recipient, Action<QueryExecutedPayload> action)
        {
            Messenger.Default.Register(recipient, MessageTypes.QueryExecuted, action);
        }

        public static void Send(QueryExecutedPayload payload)
        {
            Messenger.Default.Send(payload, MessageTypes.QueryExecuted);
        }
    }
}
