/*
 * General chart settings control that fills the chart-type and alignment combo boxes from enums.
 * Three button handlers each read the ChartPresenter from the DataContext and open a modal
 * PresenterChartAxisPropertiesWindow. Each window gets one of the presenter's X, Y or Y2 axes, the
 * presenter itself, and a flag that is false for X and true for both Y axes. The windows are owned
 * by the application's main shell.
 */
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ChartPropertiesGeneral.xaml
    /// </summary>
    public partial class ChartPropertiesGeneral : UserControl
    {
        public ChartPropertiesGeneral()
        {
            InitializeComponent();

            // Chart types use EnumToList, while both alignment combos use EnumToStringList, so
            // their item types can differ.
            cboChartType.ItemsSource = Utilities.EnumToList<PellalixChartType>();
            cboHorizontalAlignment.ItemsSource = Utilities.EnumToStringList<HorizontalAlignment>();
            cboVerticalAlignment.ItemsSource = Utilities.EnumToStringList<VerticalAlignment>();
        }

        private void Button_ClickX(object sender, RoutedEventArgs e)
        {
            // A DataContext that is not a ChartPresenter, including null, makes the button do
            // nothing.
            var chartPresenter = this.DataContext as ChartPresenter;
            if (chartPresenter == null)
                return;
            App app = Application.Current as App;
            // Passing false here is what sets the X axis apart from the Y and Y2 handlers, which
            // pass true.
            var nwin = new PresenterChartAxisPropertiesWindow(chartPresenter.ChartAxisX, chartPresenter, false);
            nwin.Title = "Axis X Properties";
            nwin.Owner = app.MainShell;
            // ShowDialog blocks until the window closes, so only one axis window is open from this
            // control at a time.
            nwin.ShowDialog();
        }

        private void Button_ClickY(object sender, RoutedEventArgs e)
        {
            var chartPresenter = this.DataContext as ChartPresenter;
            if (chartPresenter == null)
                return;
            App app = Application.Current as App;
            // Same flow as the X handler, but with the primary Y axis and the flag set to true.
            var nwin = new PresenterChartAxisPropertiesWindow(chartPresenter.ChartAxisY, chartPresenter, true);
            nwin.Title = "Axis Y Properties";
            nwin.Owner = app.MainShell;
            nwin.ShowDialog();
        }
        private void Button_ClickY2(object sender, RoutedEventArgs e)
        {
            var chartPresenter = this.DataContext as ChartPresenter;
            if (chartPresenter == null)
                return;
            App app = Application.Current as App;
            // Same flow as the Y handler, but with the secondary Y2 axis.
            var nwin = new PresenterChartAxisPropertiesWindow(chartPresenter.ChartAxisY2, chartPresenter, true);
            nwin.Title = "Axis Y2 Properties";
            nwin.Owner = app.MainShell;
            nwin.ShowDialog();
        }
    }
}
