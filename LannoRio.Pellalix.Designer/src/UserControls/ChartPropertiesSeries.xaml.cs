/*
 * Series settings control that fills the series-type combo from an enum and the palette combo with
 * the main shell's palette IDs. Its button opens a modal custom-palette window for the
 * ChartPresenter in the DataContext.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ChartPropertiesSeries.xaml
    /// </summary>
    public partial class ChartPropertiesSeries : UserControl
    {
        public ChartPropertiesSeries()
        {
            InitializeComponent();
            cboSeriesType.ItemsSource = global::Pellalix.Common.Utilities.Utilities.EnumToList<LannoRio.Pellalix.Engine.ReportDefinition.Presenters.PellalixChartSeriesType>();
            // Reads palettes from the application's main shell at construction, so later palette
            // changes are not reflected in the combo.
            cboSystemPaletteType.ItemsSource = (Application.Current as App).MainShell.Palettes.Select(x => x.PaletteID).ToList();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var chart = this.DataContext as LannoRio.Pellalix.Engine.ReportDefinition.Presenters.ChartPresenter;
            // Does nothing when the DataContext is not a ChartPresenter.
            if (chart == null)
                return;
            App app = Application.Current as App;
            var nwin = new PresenterChartCustomPaletteWindow(chart);
            // Sets a fixed size of 500 by 490 before showing the window modally over the main
            // shell.
            nwin.Height = 500;
            nwin.Width = 490;

            nwin.Owner = app.MainShell;
            nwin.ShowDialog();
        }

        private void ChartPropertiesSeries_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
