/*
 * Carries the menu used to set up the input schema.
 */
#region Using Directives

using LannoRio.Pellalix.Engine.ReportDefinition.Menu;

#endregion

namespace LannoRio.Pellalix.Engine.Messages
{
	public class InitializeInputSchemaPayload
	{
		public Menu Menu { get; set; }
	}
}
