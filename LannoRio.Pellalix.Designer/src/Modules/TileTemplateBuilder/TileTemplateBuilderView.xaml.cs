using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using System.Collections.Generic;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.TileTemplateBuilder
{
    /// <summary>
    /// Interaction logic for TileTemplateBuilderView.xaml
    /// </summary>
    public partial class TileTemplateBuilderView : RadPane
    {
        /// <summary>
        /// The inner ReportBuilder control shares this pane's view model, so its bindings resolve
        /// against the same TileTemplateBuilderViewModel.
        /// </summary>
        public TileTemplateBuilderView(TileTemplateBuilderViewModel vm)
        {
            InitializeComponent();

            this.DataContext = vm;
            this.ctrlReportBuilder.DataContext = this.DataContext;
        }

        /// <summary>
        /// The template is previewed with the report picked from those that use it (report ID to
        /// name), read from the framework.
        /// </summary>
        private void cboReports_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TileTemplateBuilderViewModel vm = this.DataContext as TileTemplateBuilderViewModel;
            if (vm != null && cboReports.SelectedItem is KeyValuePair<string, string>)
            {
                KeyValuePair<string, string> report = (KeyValuePair<string, string>)cboReports.SelectedItem;
                vm.ReportDefinitionReference = vm.FrameworkDbProvider.GetReport(report.Key, true);
            }
        }

        /// <summary>
        /// The pane itself is sent with the message as the one to close.
        /// </summary>
        private void imgClose_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClosePane.Send(this);
        }
    }
}
