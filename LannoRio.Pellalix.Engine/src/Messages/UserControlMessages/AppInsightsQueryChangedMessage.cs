/*
 * Gives senders and listeners of changed Application Insights query definitions one meeting point
 * on the shared MVVM Light messenger, keyed by the AppInsightsQueryChanged token.
 */
using System;
using LannoRio.Pellalix.Engine.Query.Definition;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// An Application Insights query definition has changed.
    /// </summary>
    public static class AppInsightsQueryChangedMessage
    {
        public static void Register(object recipient, Action<AppInsightsQueryDefinition> action)
        {
            // The action receives only sends made with this same token and payload type.
            Messenger.Default.Register(recipient, MessageTypes.AppInsightsQueryChanged, action);
        }

        public static void Send(AppInsightsQueryDefinition payload)
        {
            Messenger.Default.Send(payload, MessageTypes.AppInsightsQueryChanged);
        }
    }
}
