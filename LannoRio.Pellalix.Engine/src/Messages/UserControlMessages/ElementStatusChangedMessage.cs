/*
 * Announces a changed element status over the shared MVVM Light messenger, carrying an
 * AddDeleteSaveElementPayload under the ElementStatusChanged token.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// An element's status has changed.
    /// </summary>
    public static class ElementStatusChangedMessage
    {
        public static void Register(object recipient, Action<AddDeleteSaveElementPayload> action)
        {
            // Only sends that use the ElementStatusChanged token reach this action, although other
            // element messages share its payload type.
            Messenger.Default.Register(recipient, MessageTypes.ElementStatusChanged, action);
        }

        public static void Send(AddDeleteSaveElementPayload payload)
        {
            Messenger.Default.Send(payload, MessageTypes.ElementStatusChanged);
        }
    }
}
