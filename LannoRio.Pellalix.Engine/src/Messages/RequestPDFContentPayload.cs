namespace LannoRio.Pellalix.Engine.Messages
{
	/// <summary>
	/// Asks for the PDF content of one report.
	/// </summary>
	public class RequestPDFContentPayload
	{
		public string ReportID { get; set; }
		// PdfSharp doc cannot be used outside of PellalixMDDataEngine and PellalixMDAPP. put object-cast 
		public object PdfDocument { get; set; }
	}
}
