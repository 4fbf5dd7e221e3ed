using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A presenter whose content comes from a plugin.
    /// </summary>
    public class PluginPresenter : BasePresenter
    {
        public PluginPresenter()
        {
            Caption = "Plugin";
            PresenterType = PresenterType.Plugin;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.PluginPresenter;
        }
    }
}
