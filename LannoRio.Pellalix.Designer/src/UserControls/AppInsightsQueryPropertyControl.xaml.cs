using LannoRio.Pellalix.Designer.Modules.QueryBuilder;
using LannoRio.Pellalix.Engine.Providers.Database;
using Pellalix.Common;
using Pellalix.Common.Olap;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for AppInsightsQueryPropertyControl.xaml
    /// The properties of an Application Insights query: its name, connection, database, row limit,
    /// KQL expression and parameters.
    /// </summary>
    public partial class AppInsightsQueryPropertyControl : UserControl
    {
        private FrameworkDbProvider _frameworkDbProvider;

        public AppInsightsQueryPropertyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The provider the Application Insights connections are read from.
        /// </summary>
        public FrameworkDbProvider FrameworkDbProvider
        {
            get { return _frameworkDbProvider; }
            set
            {
                _frameworkDbProvider = value;
                cboConnections.ItemsSource = _frameworkDbProvider?.GetConnections(ServerTypes.AppInsights);
            }
        }

        private void cboConnections_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AppInsightsQueryBuilderViewModel viewModel = DataContext as AppInsightsQueryBuilderViewModel;
            QueryConnection connection = cboConnections.SelectedItem as QueryConnection;
            if (viewModel != null && connection != null)
            {
                viewModel.QueryDefinition.Connection = connection;
            }
        }
    }
}
