#region Using Directives

using Pellalix.Common;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Result;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	/// <summary>
	/// Asks for a query to be sorted by one column.
	/// </summary>
	public class SortQueryPayload
	{
		/// <summary>
		/// as receiver here is no pivot-table available to identify the ReportInstance(viewInstanceID), 
		/// token MUST contain such an information. for example viewInstanceID.
		/// the token will be inherited to payload of QueryExecution
		/// </summary>
		public QueryColumn		QueryColumn { get; set; }

		/// <summary>
		/// The sort direction to apply.
		/// </summary>
		public OrderType OrderType { get; set; }

		/// <summary>
		/// Passed on to the payload of the query execution, so the sender can be matched to the
		/// result.
		/// </summary>
		public object				Token { get; set; }
		public string				ViewInstanceID { get; set; }
	}
}
