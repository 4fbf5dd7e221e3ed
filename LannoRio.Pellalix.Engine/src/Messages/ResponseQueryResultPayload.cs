/*
 * Returns a report's query result, addressed by report id and view instance id.
 */
#region Using Directives

using LannoRio.Pellalix.Engine.Result;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	public class ResponseQueryResultPayload
	{
		public string ReportID { get; set; }
		public QueryResult QueryResult { get; set; }
		public string ViewInstanceID { get; set; }
	}
}
