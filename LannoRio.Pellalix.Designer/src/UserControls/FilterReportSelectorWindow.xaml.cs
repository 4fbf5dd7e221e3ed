using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Lists the reports that use a filter and opens the one double-clicked.
    /// </summary>
    public partial class FilterReportSelectorWindow : Window
    {
        public static readonly DependencyProperty ReportsProperty = DependencyProperty.Register("Reports", typeof(ObservableCollection<Report>), typeof(FilterReportSelectorWindow));
        public ObservableCollection<Report> Reports { get { return (ObservableCollection<Report>)GetValue(ReportsProperty); } set { SetValue(ReportsProperty, value); } }

        private string _filterId;

        public FilterReportSelectorWindow(string filterId)
        {
            _filterId = filterId;

            InitializeComponent();

            Reports = new ObservableCollection<Report>();
        }

        /// <summary>
        /// The reports are read from the framework when the window opens.
        /// </summary>
        private void Me_Loaded(object sender, RoutedEventArgs e)
        {
            Reports = (Application.Current as App).MainShell.CurrentProvider.GetReportsWithFilter(_filterId);
        }

        /// <summary>
        /// Asks the shell to open the selected report, and closes.
        /// </summary>
        private void LbReports_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Report report = lbReports.SelectedItem as Report;
            if (report == null)
                return;

            RequestOpenElementMessage.Send(new ActionOnElementPayload() { ID = report.ID, Type = PellalixEntityType.Report, ObjectToHandle = report });
            Close();
        }
    }
}
