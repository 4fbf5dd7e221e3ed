/*
 * Announces a changed element caption over the shared MVVM Light messenger, carrying an
 * AddDeleteSaveElementPayload under the ElementCaptionChanged token.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// An element's caption has changed.
    /// </summary>
    public static class ElementCaptionChangedMessage
    {
        public static void Register(object recipient, Action<AddDeleteSaveElementPayload> action)
        {
            // The token keeps these messages apart from the other element messages that use the
            // same payload type.
            Messenger.Default.Register(recipient, MessageTypes.ElementCaptionChanged, action);
        }

        public static void Send(AddDeleteSaveElementPayload payload)
        {
            Messenger.Default.Send(payload, MessageTypes.ElementCaptionChanged);
        }
    }
}
