#region Using Directives

using LannoRio.Pellalix.Engine.General;
using System.Collections.Generic;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	/// <summary>
	/// Returns reporting elements to whoever asked for them.
	/// </summary>
	public class ReturningReportingElementsPayload
	{
		/// <summary>
		/// Lets the sender of the request recognise that this reply is meant for it.
		/// </summary>
		public object Requester { get; set; }

		/// <summary>
		/// As this message is sent by ReportingElements modificating elements are BAD.
		/// </summary>
		public List<ReportingElement> Elements { get; set; }
	}
}
