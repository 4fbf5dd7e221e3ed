/*
 * Asks to maximize a report, carrying its definition, current query result, a caller token and the
 * view instance id.
 */
#region Using Directives

using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Result;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	public class MaximizeReportPayload
	{
		public Report			ReportDefinition { get; set; }
		public QueryResult		QueryResult { get; set; }
		public object			Token { get; set; }
		public string			ViewInstanceID { get; set; }
	}
}
