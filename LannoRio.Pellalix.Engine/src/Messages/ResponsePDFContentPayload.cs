/*
 * Answers a PDF content request with untyped content, the report id and the view instance id.
 */
namespace LannoRio.Pellalix.Engine.Messages
{
	public class ResponsePDFContentPayload
	{
		public string ReportID { get; set; }
		public object PDFContent { get; set; }
		public string ViewInstanceID { get; set; }
	}
}
