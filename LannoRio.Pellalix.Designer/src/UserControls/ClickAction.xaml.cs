using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// The click action given to it, on four tabs: its type and argument, its row and column
    /// filters, the query parameters it passes, and its extensions. The builder supplies the
    /// query result the argument macros are taken from.
    /// </summary>
    public partial class ClickAction : UserControl
    {
        public ClickAction(ReportClickAction obj, PresenterContainerBuilderViewModel presenterContainerBuilderViewModel)
        {
            InitializeComponent();
            ctrlCommon.PresenterContainerBuilderViewModel = presenterContainerBuilderViewModel;
            DataContext = obj;
        }
    }
}
