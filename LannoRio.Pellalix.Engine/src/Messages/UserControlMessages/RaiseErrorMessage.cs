/*
 * Carries an exception to its listener over the shared MVVM Light messenger, under the
 * RaiseErrorMessage token.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// An error for the shell to show.
    /// </summary>
    public static class RaiseErrorMessage
    {
        public static void Register(object recipient, Action<Exception> action)
        {
            Messenger.Default.Register(recipient, MessageTypes.RaiseErrorMessage, action);
        }

        /// <summary>
        /// The payload is sent as Exception, so it reaches actions registered for Exception with
        /// this token.
        /// </summary>
        public static void Send(Exception payload)
        {
            Messenger.Default.Send(payload, MessageTypes.RaiseErrorMessage);
        }
    }
}
