/*
 * Announces a changed element description over the shared MVVM Light messenger, carrying an
 * AddDeleteSaveElementPayload under the ElementDescriptionChanged token.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// An element's description has changed.
    /// </summary>
    public static class ElementDescriptionChangedMessage
    {
        public static void Register(object recipient, Action<AddDeleteSaveElementPayload> action)
        {
            // The token separates these from the name, caption and status messages, which share
            // this payload type.
            Messenger.Default.Register(recipient, MessageTypes.ElementDescriptionChanged, action);
        }

        public static void Send(AddDeleteSaveElementPayload payload)
        {
            Messenger.Default.Send(payload, MessageTypes.ElementDescriptionChanged);
        }
    }
}
