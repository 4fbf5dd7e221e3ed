using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using Pellalix.Designer.Providers.FileService;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for PresenterAmChartSeriesPropertiesWindow.xaml
    /// </summary>
    public partial class PresenterAmChartSeriesPropertiesWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PresenterAmChartSeriesPropertiesWindow"/> class.
        /// </summary>
        /// <param name="series">
        /// The BaseChartSeries object being shown in the user control.
        /// </param>
        /// <param name="presenterContainerBuilderViewModel">
        /// The persenter container builder view model.
        /// </param>
        /// <param name="amChartPresenter">
        /// The amChart presenter.
        /// </param>
        /// <param name="defaultSeriesMode">
        /// Whether to show the default or xml series properties.
        /// </param>
        public PresenterAmChartSeriesPropertiesWindow(BaseChartSeries series, PresenterContainerBuilderViewModel presenterContainerBuilderViewModel, AmChartPresenter amChartPresenter, bool defaultSeriesMode = false)
        {
            // The series object becomes the inner control's DataContext. The window itself gets no
            // DataContext, so bindings in the window's own XAML do not see the series.
            this.InitializeComponent();

            // The view model, presenter and mode are passed straight through to the inner control;
            // this window keeps no reference to them.
            var presenterAMChartSeries = new PresenterAmChartSeriesProperties(presenterContainerBuilderViewModel, amChartPresenter, defaultSeriesMode);
            presenterAMChartSeries.DataContext = series;

            this.brdMain.Child = presenterAMChartSeries;
        }

        /// <summary>
        /// Close the dialog.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
