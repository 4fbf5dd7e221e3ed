/*
 * Announces a changed element name over the shared MVVM Light messenger, carrying an
 * AddDeleteSaveElementPayload under the ElementNameChanged token.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// An element's name has changed.
    /// </summary>
    public static class ElementNameChangedMessage
    {
        public static void Register(object recipient, Action<AddDeleteSaveElementPayload> action)
        {
            // Without this token the action would also receive caption, description and status
            // changes.
            Messenger.Default.Register(recipient, MessageTypes.ElementNameChanged, action);
        }

        public static void Send(AddDeleteSaveElementPayload payload)
        {
            Messenger.Default.Send(payload, MessageTypes.ElementNameChanged);
        }
    }
}
