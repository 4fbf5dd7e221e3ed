/*
 * Hands a collection of translations to be saved from sender to listener over the shared MVVM
 * Light messenger, under the SaveTranslations token.
 */
using System;
using System.Collections.ObjectModel;
using LannoRio.Pellalix.Engine.General;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// Asks for the given translations to be saved.
    /// </summary>
    public static class SaveTranslations
    {
        public static void Register(object recipient, Action<ObservableCollection<Translation>> action)
        {
            // The action gets the whole ObservableCollection as one payload and receives only
            // sends made with this token.
            Messenger.Default.Register(recipient, MessageTypes.SaveTranslations, action);
        }

        public static void Send(ObservableCollection<Translation> payload)
        {
            Messenger.Default.Send(payload, MessageTypes.SaveTranslations);
        }
    }
}
