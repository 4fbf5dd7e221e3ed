/*
 * Reports a selected query column together with its query state as token, the view instance and
 * report ids, and the query result.
 */
#region Using Directives

using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Result;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	public class QueryColumnSelectedPayload
	{
		public QueryColumn	Column { get; set; }
		public QueryState Token { get; set; }
		public string				ViewInstanceID { get; set; }
		public string				ReportID { get; set; }
		public QueryResult	QueryResult { get; set; }
	}
}
