#region Using Directives

using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Result;
using System.Collections.Generic;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	/// <summary>
	/// The answer to UnDrillDownPayload. It can name several affected rows.
	/// </summary>
	public class UnDrillDownExecutedPayload
	{
		/// <summary>
		/// This field backs QueryRows and is created lazily.
		/// </summary>
		List<QueryRow>	_queryRows;

		/// <summary>
		/// as receiver here is no pivot-table available to identify the ReportInstance(viewInstanceID), token MUST contain such an information. for example viewInstanceID.
		/// the token will be inherited to payload of UnDrillDownExecuted
		/// </summary>
		public QueryResult			QueryResultCollapsed { get; set; }
		public QueryState			QueryState { get; set; }
		public List<QueryRow>			QueryRows
		{
			get
			{
				// Reading this property never returns null. A fresh instance hands out an empty
				// list that the caller can fill.
				if (_queryRows == null) { _queryRows = new List<QueryRow>(); }

				return _queryRows;
			}
			set
			{
				// Assigning null is accepted. The next read then creates a new empty list.
				_queryRows = value;
			}
		}
		public object				Token { get; set; }
		public string				ViewInstanceID { get; set; }
	}
}
