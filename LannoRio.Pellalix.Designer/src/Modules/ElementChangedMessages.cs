using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using Pellalix.Common;

namespace LannoRio.Pellalix.Designer.Modules
{
    /// <summary>
    /// Passes the caption, name, description and status changes of an element being edited on as
    /// messages, so that the solution browser shows them, as the template group editor does.
    /// </summary>
    internal static class ElementChangedMessages
    {
        public static void Send(IPellalixBaseElement element, string propertyName)
        {
            AddDeleteSaveElementPayload payload = new AddDeleteSaveElementPayload() { ObjectToHandle = element };
            switch (propertyName)
            {
                case "Caption":
                    ElementCaptionChangedMessage.Send(payload);
                    break;
                case "Name":
                    ElementNameChangedMessage.Send(payload);
                    break;
                case "Description":
                    ElementDescriptionChangedMessage.Send(payload);
                    break;
                case "Status":
                    ElementStatusChangedMessage.Send(payload);
                    break;
            }
        }
    }
}
