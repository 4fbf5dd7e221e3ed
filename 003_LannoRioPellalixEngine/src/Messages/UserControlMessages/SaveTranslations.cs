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
        public static void Send(ObservableCollection<Translation> payload)
        {
            Messenger.Default.Send(payload, MessageTypes.SaveTranslations);
        }
    }
}
