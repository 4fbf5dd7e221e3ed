/*
 * Reports panel whose button opens a modal dialog for choosing the reports linked to the current
 * filter.
 */
using System.Windows.Controls;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.Modules.FilterBuilder;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for FilterReports.xaml
    /// </summary>
    public partial class FilterPropertiesReports : System.Windows.Controls.UserControl
    {
        public FilterPropertiesReports()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewModel = this.DataContext as FilterBuilderViewModel;
            // The selector is built for the filter's ID, so the click does nothing until a filter
            // definition with a non-blank ID exists.
            if (viewModel != null 
                && viewModel.FilterDefinition != null
                && !string.IsNullOrWhiteSpace(viewModel.FilterDefinition.ID))
            {
                var filterReportSelectorWindow = new FilterReportSelectorWindow(viewModel.FilterDefinition.ID)
                {
                    Owner = (App.Current as App).MainShell
                };
                // ShowDialog blocks until the selector window closes.
                filterReportSelectorWindow.ShowDialog();
            }
        }
    }
}
