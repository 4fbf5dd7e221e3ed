#region Using Directives

using LannoRio.Pellalix.Engine.ReportDefinition.Containers;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	/// <summary>
	/// In scenario "when ReportContainer isn't yet in ReportList and is closed with closing button then quickly another ReportContainer is opened",
	/// there are left over data, which must be filtered out again, therefore this message is needed,
	/// so that "SelectedFilterItemHandler.cs" in Engine reacts on it and applies the filter again on Base Query,
	/// after the components that listen to message QueryReceived were initialized.
	/// </summary>
	public class ReAddAllFiltersPleasePayload
	{
		/// <summary>
		/// The container whose filters are to be applied again.
		/// </summary>
		public ReportContainer ReportContainer { get; set; }
	}
}
