/*
 * Lists the reports that use one input definition and lets the user open any of them. The
 * constructor stores the id and starts Reports as an empty collection. Me_Loaded swaps in the
 * current provider's result for that id. A double-click on a list entry hands the chosen report's
 * ID to the main shell.
 */
using Pellalix;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for InputDefinitionUsageWindow.xaml
    /// </summary>
    public partial class InputDefinitionUsageWindow : Window
    {
        public ObservableCollection<Engine.ReportDefinition.ReportEntities.Report> Reports
        {
            get { return (ObservableCollection<Engine.ReportDefinition.ReportEntities.Report>)GetValue(ReportsProperty); }
            set { SetValue(ReportsProperty, value); }
        }
        /// <summary>
        /// No default value is registered, so Reports is null until the constructor assigns the
        /// empty collection.
        /// </summary>
        public static readonly DependencyProperty ReportsProperty =
            DependencyProperty.Register("Reports", typeof(ObservableCollection<Engine.ReportDefinition.ReportEntities.Report>), typeof(InputDefinitionUsageWindow));

        public string InputDefinitionId
        {
            get { return (string)GetValue(InputDefinitionIdProperty); }
            set { SetValue(InputDefinitionIdProperty, value); }
        }
        public static readonly DependencyProperty InputDefinitionIdProperty =
            DependencyProperty.Register("InputDefinitionId", typeof(string), typeof(InputDefinitionUsageWindow), new PropertyMetadata(string.Empty));

        public InputDefinitionUsageWindow(string InputDefinitionId)
        {
            // The id is assigned before InitializeComponent, so it already holds the passed value
            // rather than the empty-string default while the XAML content is built.
            this.InputDefinitionId = InputDefinitionId;
            InitializeComponent();
            Reports = new ObservableCollection<Engine.ReportDefinition.ReportEntities.Report>();
        }

        private void lbReports_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Nothing happens when the list has no selection, because a null SelectedItem fails
            // the type test.
            if (sender is ListBox && (sender as ListBox).SelectedItem is Engine.ReportDefinition.ReportEntities.Report)
            {
                ((App)Application.Current).MainShell.DoOpenReport(null, ((sender as ListBox).SelectedItem as Engine.ReportDefinition.ReportEntities.Report).ID, true);
            }
        }

        private void Me_Loaded(object sender, RoutedEventArgs e)
        {
            // An empty or whitespace-only id such as "  " skips the query and leaves the empty
            // collection from the constructor. Otherwise the whole collection is replaced, and the
            // dependency property raises a change notification for anything bound to Reports.
            if (!string.IsNullOrWhiteSpace(InputDefinitionId))
            {
                Reports = ((App)Application.Current).MainShell.CurrentProvider.GetReportsUsingInputDefinition(InputDefinitionId);
            }
        }

    }
}
