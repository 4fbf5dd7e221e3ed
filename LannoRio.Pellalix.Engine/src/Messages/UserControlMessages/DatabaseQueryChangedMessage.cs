/*
 * Passes changed SQL query definitions between views over the shared MVVM Light messenger, under
 * the DatabaseQueryChanged token.
 */
using System;
using LannoRio.Pellalix.Engine.Query.Definition;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// A SQL query definition has changed.
    /// </summary>
    public static class DatabaseQueryChangedMessage
    {
        public static void Register(object recipient, Action<DatabaseQueryDefinition> action)
        {
            // A recipient registered here gets only payloads sent with this token as
            // DatabaseQueryDefinition.
            Messenger.Default.Register(recipient, MessageTypes.DatabaseQueryChanged, action);
        }

        public static void Send(DatabaseQueryDefinition payload)
        {
            Messenger.Default.Send(payload, MessageTypes.DatabaseQueryChanged);
        }
    }
}
