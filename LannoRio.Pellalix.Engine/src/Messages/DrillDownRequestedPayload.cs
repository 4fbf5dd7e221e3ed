#region Using Directives

using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Result;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	/// <summary>
	/// Asks for a drill-down on one row.
	/// </summary>
	public class DrillDownRequestedPayload
	{
		/// <summary>
		/// as receiver here is no pivot-table available to identify the ReportInstance(viewInstanceID),
		/// token MUST contain such an information. for example viewInstanceID. the token will be inherited to payload of DrillDownExecutedPayload
		/// </summary>
		public QueryState	QueryState { get; set; }
		/// <summary>
		/// The row to be drilled into.
		/// </summary>
		public QueryRow			QueryRow { get; set; }
		public object				Token { get; set; }
		public string				ViewInstanceID { get; set; }
	}
}
