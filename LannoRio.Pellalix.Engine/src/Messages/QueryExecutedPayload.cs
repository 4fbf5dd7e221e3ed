/*
 * Sent after a query runs, bundling its query state and result with the report, plus the view
 * instance and query definition ids that locate its target.
 */
#region Using Directives

using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Result;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	public class QueryExecutedPayload
	{
		public QueryState			QueryState { get; set; }
		public QueryResult			QueryResult { get; set; }
		public Report				Report { get; set; }
		public string				ViewInstanceID { get; set; }
		public string				QueryDefinitionID { get; set; }
	}
}
