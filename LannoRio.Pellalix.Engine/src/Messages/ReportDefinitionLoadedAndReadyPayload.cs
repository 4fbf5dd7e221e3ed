/*
 * Announces a loaded report together with its untyped view model and the view instance id it
 * belongs to.
 */
#region Using Directives

using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	public class ReportDefinitionLoadedAndReadyPayload
	{
		public Report	Report { get; set; }
		public object	ReportViewModel { get; set; }
		public string	ViewInstanceID { get; set; }
	}
}
