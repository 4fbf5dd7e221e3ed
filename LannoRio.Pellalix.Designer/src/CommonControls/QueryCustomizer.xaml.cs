/*
 * Configures a WPF query-settings control for one query kind. It sets the wording of the "use this
 * for all" check box and fills the connection combo box with only those application shell
 * connections whose server type suits that kind. The setup runs once in the constructor and again
 * whenever the QueryType dependency property changes.
 */
using Pellalix.Common;
using Pellalix.Common.Olap;
using LannoRio.Pellalix.Engine.Schemas.Database;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for QueryCustomizer.xaml
    /// </summary>
    public partial class QueryCustomizer : UserControl
    {
        public QueryCustomizer()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the setup writes to the named XAML elements
            // that call creates.
            SetQueryTypeDependencies();
        }

        #region QueryType Dependency Property 
        /// <summary>
        /// The default is MDX, and the change callback fires only when the value actually changes,
        /// so the constructor call is what applies the default.
        /// </summary>
        public static readonly DependencyProperty QueryTypeProperty = DependencyProperty.Register(
                                    "QueryType",
                                    typeof(QueryType),
                                    typeof(QueryCustomizer),
                                    new PropertyMetadata(QueryType.MDX, QueryTypeChangedCallback));

        public LannoRio.Pellalix.Engine.Schemas.Database.QueryType QueryType { get => (QueryType)GetValue(QueryTypeProperty); set => SetValue(QueryTypeProperty, value); }
        private static void QueryTypeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as QueryCustomizer;
            control.SetQueryTypeDependencies();
        }
        #endregion

        #region ReadOnly Dependency Property 
        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register(
                                    "ReadOnly",
                                    typeof(System.Boolean),
                                    typeof(QueryCustomizer),
                                    new PropertyMetadata(false));

        public bool ReadOnly { get => (System.Boolean)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }
        #endregion

        /// <summary>
        /// Checks the current QueryType against each supported kind in turn. A QueryType value that
        /// matches none of the four kinds leaves the check box text and the combo box items as they
        /// were.
        /// </summary>
        private void SetQueryTypeDependencies()
        {
            if (QueryType == QueryType.MDX)
            {
                cbUseThisForAll.Content = "Use this for all MDX Queries";
                // Where is deferred, so the connection list is filtered when the combo box
                // enumerates it, not at assignment.
                cboConnections.ItemsSource = (Application.Current as App).MainShell.Connections.Where(x => x.ServerType == ServerTypes.AnalysisServices);
            }

            if (QueryType == QueryType.SQL)
            {
                cbUseThisForAll.Content = "Use this for all SQL Queries";
                cboConnections.ItemsSource = (Application.Current as App).MainShell.Connections.Where(x => x.ServerType == ServerTypes.DatabaseEngine);
            }
            if (QueryType == QueryType.AppInsight)
            {
                cbUseThisForAll.Content = "Use this for all AppInsight Queries";
                cboConnections.ItemsSource = (Application.Current as App).MainShell.Connections.Where(x => x.ServerType == ServerTypes.AppInsights);
            }
            // DAX shares the AnalysisServices filter with MDX and differs only in the check box
            // label.
            if (QueryType == QueryType.DAX)
            {
                cbUseThisForAll.Content = "Use this for all DAX Queries";
                cboConnections.ItemsSource = (Application.Current as App).MainShell.Connections.Where(x => x.ServerType == ServerTypes.AnalysisServices);
            }
        }
    }
}
