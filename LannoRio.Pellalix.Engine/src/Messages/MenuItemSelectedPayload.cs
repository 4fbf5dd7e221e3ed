/*
 * Carries the selected Menu entry plus an untyped token object.
 */
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;

namespace LannoRio.Pellalix.Engine.Messages
{
    public class MenuItemSelectedPayload
    {
        public Menu SelectedMenuItem { get; set; }
        public object Token { get; set; }
    }
}
