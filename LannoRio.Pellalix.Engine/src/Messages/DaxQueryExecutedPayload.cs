/*
 * Bundles a finished DAX query's state and result with the report, plus the view instance and
 * query definition ids that identify its target.
 */
#region Using Directives

using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.Result;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	public class DaxQueryExecutedPayload
	{
		public DaxState DaxQueryState { get; set; }
		public QueryResult QueryResult { get; set; }
		public Report Report { get; set; }
		public string ViewInstanceID { get; set; }
		public string QueryDefinitionID { get; set; }
	}
}
