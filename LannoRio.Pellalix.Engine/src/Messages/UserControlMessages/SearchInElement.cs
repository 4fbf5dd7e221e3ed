using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// Asks the solution browser to show the element with the given ID.
    /// </summary>
    public static class SearchInElement
    {
        public static void Register(object recipient, Action<string> action)
        {
            Messenger.Default.Register(recipient, MessageTypes.SearchInElement, action);
        }

        public static void Send(string payload)
        {
            Messenger.Default.Send(payload, MessageTypes.SearchInElement);
        }
    }
}
