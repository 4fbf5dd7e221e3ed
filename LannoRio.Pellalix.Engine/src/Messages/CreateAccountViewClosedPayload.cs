/*
 * Message data holding only the user email when the account view closes.
 */
namespace LannoRio.Pellalix.Engine.Messages
{
	public class CreateAccountViewClosedPayload
	{
		public string	UserEmail { get; set; }
	}
}
