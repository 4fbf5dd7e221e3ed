/*
 * Announces a changed auto-refresh interval for a report, given both as text and as a TimeSpan,
 * together with the query state.
 */
#region Using Directives

using LannoRio.Pellalix.Engine.Query.State;
using System;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	public class TimeToAutoRefreshChangedPayload
	{
		public QueryState QueryState { get; set; }
		public string ReportID { get; set; }
		public string TimeToAutoRefresh { get; set; }
		public TimeSpan ActualTimeSpan { get; set; }
	}
}
