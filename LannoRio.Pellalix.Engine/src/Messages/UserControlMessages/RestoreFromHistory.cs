using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// Asks for an element to be restored from a history entry.
    /// </summary>
    public static class RestoreFromHistory
    {
        public static void Register(object recipient, Action<RestoreFromHistoryPayload> action)
        {
            Messenger.Default.Register(recipient, MessageTypes.RestoreFromHistory, action);
        }

        public static void Send(RestoreFromHistoryPayload payload)
        {
            Messenger.Default.Send(payload, MessageTypes.RestoreFromHistory);
        }
    }
}
