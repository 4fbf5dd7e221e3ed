using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ChartPropertiesLegend.xaml
    /// </summary>
    public partial class ChartPropertiesLegend : UserControl
    {
        public ChartPropertiesLegend()
        {
            InitializeComponent();
            // global:: is needed because inside LannoRio.Pellalix a bare Pellalix resolves to
            // LannoRio.Pellalix, not to the root namespace.
            cboOrientation.ItemsSource = global::Pellalix.Common.Utilities.Utilities.EnumToList<LannoRio.Pellalix.Engine.ReportDefinition.Presenters.LegendOrientation>();
            cboPosition.ItemsSource = global::Pellalix.Common.Utilities.Utilities.EnumToList<LannoRio.Pellalix.Engine.ReportDefinition.Presenters.LegendPosition>();
        }
    }
}
