/*
 * Announces a newly added element over the shared MVVM Light messenger, carrying an
 * AddDeleteSaveElementPayload under the NewElementAdded token.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// A new element was added.
    /// </summary>
    public static class NewElementAddedMessage
    {
        public static void Register(object recipient, Action<AddDeleteSaveElementPayload> action)
        {
            // Sends that use a different token do not reach this action, even when their payload
            // type is the same.
            Messenger.Default.Register(recipient, MessageTypes.NewElementAdded, action);
        }

        public static void Send(AddDeleteSaveElementPayload payload)
        {
            Messenger.Default.Send(payload, MessageTypes.NewElementAdded);
        }
    }
}
