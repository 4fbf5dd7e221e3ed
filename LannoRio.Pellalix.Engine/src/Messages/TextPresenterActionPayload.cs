/*
 * Empty payload: the message is carried by its type alone, with no data.
 */
namespace LannoRio.Pellalix.Engine.Messages
{
    public class TextPresenterActionPayload
    {
    }
}
