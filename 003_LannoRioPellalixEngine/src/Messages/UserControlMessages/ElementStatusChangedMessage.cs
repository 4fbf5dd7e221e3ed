using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// An element's status has changed.
    /// </summary>
    public static class ElementStatusChangedMessage
    {
        public static void Send(AddDeleteSaveElementPayload payload)
        {
            Messenger.Default.Send(payload, MessageTypes.ElementStatusChanged);
        }
    }
}
