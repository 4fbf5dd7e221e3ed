/*
 * Passes changed MDX query definitions between views over the shared MVVM Light messenger, under
 * the QueryChanged token.
 */
using System;
using LannoRio.Pellalix.Engine.Query.Definition;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// An MDX query definition has changed.
    /// </summary>
    public static class QueryChangedMessage
    {
        public static void Register(object recipient, Action<QueryDefinition> action)
        {
            // The action receives only payloads sent with this token as QueryDefinition.
            Messenger.Default.Register(recipient, MessageTypes.QueryChanged, action);
        }

        public static void Send(QueryDefinition payload)
        {
            Messenger.Default.Send(payload, MessageTypes.QueryChanged);
        }
    }
}
