using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// The query the user selected, with its result, for the query text and result views.
    /// </summary>
    public static class QuerySelectedMessage
    {
        public static void Register(object recipient, Action<QuerySelectedPayload> action)
        {
            Messenger.Default.Register(recipient, MessageTypes.QuerySelected, action);
        }

        public static void Send(QuerySelectedPayload payload)
        {
            Messenger.Default.Send(payload, MessageTypes.QuerySelected);
        }
    }
}
