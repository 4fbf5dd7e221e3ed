/*
 * Passes changed DAX query definitions between views over the shared MVVM Light messenger, under
 * the DaxQueryChanged token.
 */
using System;
using LannoRio.Pellalix.Engine.Query.Definition;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// A DAX query definition has changed.
    /// </summary>
    public static class DaxQueryChangedMessage
    {
        public static void Register(object recipient, Action<DaxQueryDefinition> action)
        {
            // Only sends that use this token and the DaxQueryDefinition type reach the action.
            Messenger.Default.Register(recipient, MessageTypes.DaxQueryChanged, action);
        }

        public static void Send(DaxQueryDefinition payload)
        {
            Messenger.Default.Send(payload, MessageTypes.DaxQueryChanged);
        }
    }
}
