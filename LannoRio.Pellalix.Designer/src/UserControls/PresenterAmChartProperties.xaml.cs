/*
 * Hosts the amChart presenter property tabs and sets the UI busy state whenever the series tab
 * becomes selected.
 */
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;

namespace LannoRio.Pellalix.Designer.UserControls
{
    public partial class PresenterAmChartProperties : UserControl
    {
        public PresenterAmChartProperties()
        {
            InitializeComponent();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside the tabs, so only a selection of
            // tiSeries triggers the busy state.
            if (this.tcAmCharts.SelectedItem == this.tiSeries)
            {
                UIServices.SetBusyState();
            }
        }
    }
}
