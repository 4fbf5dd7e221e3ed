/*
 * Routes close-pane requests through the MVVM Light default messenger under the ClosePane token;
 * handlers registered with Register receive whatever payload Send passes.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// Asks the shell to close the given pane.
    /// </summary>
    public static class ClosePane
    {
        public static void Register(object recipient, Action<object> action)
        {
            Messenger.Default.Register(recipient, MessageTypes.ClosePane, action);
        }

        public static void Send(object payload)
        {
            // The payload travels typed as object, matching the Action<object> that Register
            // stores.
            Messenger.Default.Send(payload, MessageTypes.ClosePane);
        }
    }
}
