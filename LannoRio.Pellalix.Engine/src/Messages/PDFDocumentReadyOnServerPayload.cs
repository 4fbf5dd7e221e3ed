/*
 * Tells which requested report's PDF document is ready, with an untyped token.
 */
namespace LannoRio.Pellalix.Engine.Messages
{
	public class PDFDocumentReadyOnServerPayload
	{
		public string RequestedReportID { get; set; }
		public object DocumentToken { get; set; }
	}
}
