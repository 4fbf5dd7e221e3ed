/*
 * Shows which reports use a given map presenter layer. The window is built around the layer id
 * passed to the constructor, which also sets Reports to an empty collection. Me_Loaded asks the
 * main shell's current provider for the matching reports and replaces that collection.
 * Double-clicking a report in the list opens it through the main shell. Both handlers cast
 * Application.Current to App, so they depend on running inside this application.
 */
using Pellalix;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for MapPresenterLayerUsageWindow.xaml
    /// </summary>
    public partial class MapPresenterLayerUsageWindow : Window
    {
        public ObservableCollection<Engine.ReportDefinition.ReportEntities.Report> Reports
        {
            get { return (ObservableCollection<Engine.ReportDefinition.ReportEntities.Report>)GetValue(ReportsProperty); }
            set { SetValue(ReportsProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so its value is null before the constructor runs.
        /// </summary>
        public static readonly DependencyProperty ReportsProperty =
            DependencyProperty.Register("Reports", typeof(ObservableCollection<Engine.ReportDefinition.ReportEntities.Report>), typeof(MapPresenterLayerUsageWindow));

        public string MapPresenterLayerId
        {
            get { return (string)GetValue(MapPresenterLayerIdProperty); }
            set { SetValue(MapPresenterLayerIdProperty, value); }
        }
        public static readonly DependencyProperty MapPresenterLayerIdProperty =
            DependencyProperty.Register("MapPresenterLayerId", typeof(string), typeof(MapPresenterLayerUsageWindow), new PropertyMetadata(string.Empty));

        public MapPresenterLayerUsageWindow(string MapPresenterLayerId)
        {
            // The constructor sets the id before building the XAML content, and the collection
            // after it.
            this.MapPresenterLayerId = MapPresenterLayerId;
            InitializeComponent();
            Reports = new ObservableCollection<Engine.ReportDefinition.ReportEntities.Report>();
        }

        private void lbReports_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Both tests must pass: the sender must be a ListBox and its selected item a Report. A
            // click with no selection opens nothing.
            if (sender is ListBox && (sender as ListBox).SelectedItem is Engine.ReportDefinition.ReportEntities.Report)
            {
                ((App)Application.Current).MainShell.DoOpenReport(null, ((sender as ListBox).SelectedItem as Engine.ReportDefinition.ReportEntities.Report).ID, true);
            }
        }

        private void Me_Loaded(object sender, RoutedEventArgs e)
        {
            // A blank id performs no lookup, so the window keeps showing an empty list.
            if (!string.IsNullOrWhiteSpace(MapPresenterLayerId))
            {
                Reports = ((App)Application.Current).MainShell.CurrentProvider.GetReportsUsingMapPresenterLayer(MapPresenterLayerId);
            }
        }
    }
}
