using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System.Windows;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// The properties of one axis of a chart. A value axis (Y, Y2) has units and value label
    /// formats; the category axis (X) has zooming instead.
    /// </summary>
    public partial class PresenterChartAxisPropertiesWindow : Window
    {
        public PresenterChartAxisPropertiesWindow(ChartAxis axis, ChartPresenter chartPresenter, bool isValueAxis)
        {
            InitializeComponent();
            ctrlLabels.IsValueAxis = isValueAxis;
            tabUnits.Visibility = isValueAxis ? Visibility.Visible : Visibility.Collapsed;
            tabZoom.Visibility = isValueAxis ? Visibility.Collapsed : Visibility.Visible;
            Title = chartPresenter.Caption;
            DataContext = axis;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
