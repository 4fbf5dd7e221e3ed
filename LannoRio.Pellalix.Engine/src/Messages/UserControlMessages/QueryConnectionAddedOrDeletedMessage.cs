using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// A query connection was added or deleted, so connection lists are refilled.
    /// </summary>
    public static class QueryConnectionAddedOrDeletedMessage
    {
        public static void Register(object recipient, Action<ConnectionCreatedOrDeletedPayload> action)
        {
            Messenger.Default.Register(recipient, MessageTypes.QueryConnectionAddedOrDeleted, action);
        }
    }
}
