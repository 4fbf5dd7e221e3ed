using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System.Windows;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// The custom palette of a chart: its colours in order, each a start and an end colour
    /// (hex, e.g. #FF336699) of a gradient.
    /// </summary>
    public partial class PresenterChartCustomPaletteWindow : Window
    {
        private readonly ChartPresenter _chart;

        public PresenterChartCustomPaletteWindow(ChartPresenter chart)
        {
            InitializeComponent();
            _chart = chart;
            DataContext = chart;
        }

        /// <summary>
        /// A new colour starts as a copy of the last one, or black when there is none.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            PellalixSimpleGradientBrush last = _chart.CustomPalette.Count > 0 ? _chart.CustomPalette[_chart.CustomPalette.Count - 1] : null;
            _chart.CustomPalette.Add(new PellalixSimpleGradientBrush { StartColor = last?.StartColor ?? "#FF000000", EndColor = last?.EndColor ?? "#FF000000" });
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            PellalixSimpleGradientBrush brush = dgPalette.SelectedItem as PellalixSimpleGradientBrush;
            if (brush != null)
            {
                _chart.CustomPalette.Remove(brush);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
