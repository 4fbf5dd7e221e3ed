/*
 * Payload carrying the email of the user whose account view closed.
 */
namespace LannoRio.Pellalix.Engine.Messages
{
    public class EditAccountViewClosedPayload
    {
        public string UserEmail { get; set; }
    }
}
