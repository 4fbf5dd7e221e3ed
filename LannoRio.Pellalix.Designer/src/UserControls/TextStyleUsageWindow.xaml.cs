/*
 * Lists the reports that use a named text style, identified by the string passed to the
 * constructor. Reports starts as an empty collection. Me_Loaded replaces it with the reports the
 * current provider finds for the style, unless the name is blank. Double-clicking a report entry
 * opens that report through the main shell, using the same call pattern as the other usage
 * windows.
 */
using Pellalix;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for TextStyleUsageWindow.xaml
    /// </summary>
    public partial class TextStyleUsageWindow : Window
    {
        public ObservableCollection<Engine.ReportDefinition.ReportEntities.Report> Reports
        {
            get { return (ObservableCollection<Engine.ReportDefinition.ReportEntities.Report>)GetValue(ReportsProperty); }
            set { SetValue(ReportsProperty, value); }
        }
        /// <summary>
        /// Reports has no registered default, so the constructor's empty collection is its first
        /// real value.
        /// </summary>
        public static readonly DependencyProperty ReportsProperty =
            DependencyProperty.Register("Reports", typeof(ObservableCollection<Engine.ReportDefinition.ReportEntities.Report>), typeof(TextStyleUsageWindow));

        public string TextStyle
        {
            get { return (string)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }
        public static readonly DependencyProperty TextStyleProperty =
            DependencyProperty.Register("TextStyle", typeof(string), typeof(TextStyleUsageWindow), new PropertyMetadata(string.Empty));

        public TextStyleUsageWindow(string TextStyle)
        {
            // The style name is stored before InitializeComponent, so it is already set when the
            // XAML content is created.
            this.TextStyle = TextStyle;
            InitializeComponent();
            Reports = new ObservableCollection<Engine.ReportDefinition.ReportEntities.Report>();
        }

        private void lbReports_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A missing selection or a non-Report item makes the double-click do nothing.
            if (sender is ListBox && (sender as ListBox).SelectedItem is Engine.ReportDefinition.ReportEntities.Report)
            {
                ((App)Application.Current).MainShell.DoOpenReport(null, ((sender as ListBox).SelectedItem as Engine.ReportDefinition.ReportEntities.Report).ID, true);
            }
        }

        private void Me_Loaded(object sender, RoutedEventArgs e)
        {
            // A null, empty or whitespace name such as " " skips the query. Otherwise the returned
            // collection replaces the old one instead of being merged into it.
            if (!string.IsNullOrWhiteSpace(TextStyle))
            {
                Reports = ((App)Application.Current).MainShell.CurrentProvider.GetReportsUsingTextStyle(TextStyle);
            }
        }
    }
}
