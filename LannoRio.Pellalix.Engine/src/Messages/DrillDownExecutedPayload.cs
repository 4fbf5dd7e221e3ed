#region Using Directives

using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Result;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	/// <summary>
	/// The answer to DrillDownRequestedPayload.
	/// </summary>
	public class DrillDownExecutedPayload
	{
		/// <summary>
		/// as receiver here is no pivot-table available to identify the ReportInstance(viewInstanceID), token MUST contain such an information. for example viewInstanceID.
		/// the token will be inherited to payload of DrillDownExecuted
		/// </summary>
		public QueryState		QueryState { get; set; }
		public QueryResult		QueryResult { get; set; }
		/// <summary>
		/// Carried alongside QueryResult and holds a second result, so a receiver can read either
		/// one.
		/// </summary>
		public QueryResult		QueryResultMerged { get; set; }
		public QueryRow			QueryRow { get; set; }
		/// <summary>
		/// Holds the token that was passed in with the request.
		/// </summary>
		public object			Token { get; set; }
		public string			ViewInstanceID { get; set; }
	}
}
