using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Pellalix.Designer.Providers.FileService;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for PresenterAmChartSeriesProperties.xaml
    /// </summary>
    public partial class PresenterAmChartSeriesProperties : UserControl
    {
        /// <summary>
        /// The presenter container view model.
        /// </summary>
        public static readonly DependencyProperty PresenterContainerBuilderViewModelProperty =
            DependencyProperty.Register("PresenterContainerBuilderViewModel", typeof(PresenterContainerBuilderViewModel), typeof(PresenterAmChartSeriesProperties));

        /// <summary>
        /// The presenter container view model.
        /// </summary>
        public PresenterContainerBuilderViewModel PresenterContainerBuilderViewModel
        {
            get { return (PresenterContainerBuilderViewModel)GetValue(PresenterContainerBuilderViewModelProperty); }
            set { SetValue(PresenterContainerBuilderViewModelProperty, value); }
        }

        /// <summary>
        /// The amChart presenter being manipulated by this control.
        /// </summary>
        public static readonly DependencyProperty AmChartPresenterProperty =
            DependencyProperty.Register("AmChartPresenter", typeof(AmChartPresenter), typeof(PresenterAmChartSeriesProperties));

        /// <summary>
        /// The amChart presenter being manipulated by this control.
        /// </summary>
        public AmChartPresenter AmChartPresenter
        {
            get { return (AmChartPresenter)GetValue(AmChartPresenterProperty); }
            set { SetValue(AmChartPresenterProperty, value); }
        }

        /// <summary>
        /// Whether to show the default or xml series properties.
        /// </summary>
        public static readonly DependencyProperty DefaultSeriesModeProperty =
            DependencyProperty.Register("DefaultSeriesMode", typeof(bool), typeof(PresenterAmChartSeriesProperties), new PropertyMetadata(false));

        /// <summary>
        /// Whether to show the default or xml series properties.
        /// </summary>
        public bool DefaultSeriesMode
        {
            get { return (bool)GetValue(DefaultSeriesModeProperty); }
            set { SetValue(DefaultSeriesModeProperty, value); }
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PresenterAmChartSeriesProperties"/> class.
        /// </summary>
        public PresenterAmChartSeriesProperties(PresenterContainerBuilderViewModel presenterContainerBuilderViewModel, AmChartPresenter amChartPresenter, bool defaultSeriesMode = false)
        {
            this.InitializeComponent();

            // The chart presenter is set before the mode and the view model; bindings in the XAML
            // can see these values as soon as each is assigned.
            this.AmChartPresenter = amChartPresenter;
            
            // When true, the default series properties are shown instead of the xml series
            // properties; the default is false.
            this.DefaultSeriesMode = defaultSeriesMode;

            // The container view model is set last, after the presenter and the mode.
            this.PresenterContainerBuilderViewModel = presenterContainerBuilderViewModel;
        }

        #endregion
    }
}
