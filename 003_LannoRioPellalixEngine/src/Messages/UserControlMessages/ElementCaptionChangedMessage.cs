using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// An element's caption has changed.
    /// </summary>
    public static class ElementCaptionChangedMessage
    {
        public static void Send(AddDeleteSaveElementPayload payload)
        {
            Messenger.Default.Send(payload, MessageTypes.ElementCaptionChanged);
        }
    }
}
