using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Engine.Messages.UserControlMessages
{
    /// <summary>
    /// Asks for a search inside the element with the given ID.
    /// </summary>
    public static class SearchInElement
    {
        public static void Send(string payload)
        {
            Messenger.Default.Send(payload, MessageTypes.SearchInElement);
        }
    }
}
