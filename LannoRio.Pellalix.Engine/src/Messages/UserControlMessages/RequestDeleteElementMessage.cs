/*
 * Carries a request to delete an element over the shared MVVM Light messenger, as an
 * ActionOnElementPayload under the RequestDeleteElement token.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// Asks the shell to delete an element.
    /// </summary>
    public static class RequestDeleteElementMessage
    {
        public static void Register(object recipient, Action<ActionOnElementPayload> action)
        {
            // The token keeps delete requests apart from the open and save requests that share
            // this payload type.
            Messenger.Default.Register(recipient, MessageTypes.RequestDeleteElement, action);
        }

        public static void Send(ActionOnElementPayload payload)
        {
            Messenger.Default.Send(payload, MessageTypes.RequestDeleteElement);
        }
    }
}
