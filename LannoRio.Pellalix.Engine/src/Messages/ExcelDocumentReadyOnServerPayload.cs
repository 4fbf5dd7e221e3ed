/*
 * Tells which requested report's Excel document is ready, with an untyped token.
 */
namespace LannoRio.Pellalix.Engine.Messages
{
	public class ExcelDocumentReadyOnServerPayload
	{
		public string RequestedReportID { get; set; }
		public object DocumentToken { get; set; }
	}
}
