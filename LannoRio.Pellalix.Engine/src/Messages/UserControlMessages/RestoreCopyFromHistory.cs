using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// Asks for a copy of an element to be made from a history entry.
    /// </summary>
    public static class RestoreCopyFromHistory
    {
        public static void Register(object recipient, Action<RestoreFromHistoryPayload> action)
        {
            Messenger.Default.Register(recipient, MessageTypes.RestoreCopyFromHistory, action);
        }

        public static void Send(RestoreFromHistoryPayload payload)
        {
            Messenger.Default.Send(payload, MessageTypes.RestoreCopyFromHistory);
        }
    }
}
