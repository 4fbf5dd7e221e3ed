#region Using Directives

using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Result;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	/// <summary>
	/// Asks for a report to be minimized.
	/// </summary>
	public class MinimizeReportPayload
	{
		// Maximizing and minimizing doesn't react on ReportContainers, instead on Reports, because a ReportContainer can appear NOT multiple,
		// but on another hand a Report can appear multiple in different Reports
		public Report			ReportDefinition { get; set; }
		public QueryResult	QueryResult { get; set; }
		public object			Token { get; set; }
		public string			ViewInstanceID { get; set; }
	}
}
