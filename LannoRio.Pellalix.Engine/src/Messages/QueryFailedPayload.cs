/*
 * Carries a failed query's error message, its query result and the affected view instance id.
 */
#region Using Directives

using LannoRio.Pellalix.Engine.Result;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	public class QueryFailedPayload
	{
		public string ErrorMessage { get; set; }

		public QueryResult QueryResult { get; set; }

		public string ViewInstanceID { get; set; }
	}
}
