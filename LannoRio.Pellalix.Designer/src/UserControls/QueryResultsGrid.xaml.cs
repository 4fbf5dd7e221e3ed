using LannoRio.Export;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Result;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LannoRio.Pellalix.UserControls
{
    /// <summary>
    /// Interaction logic for QueryResultsGrid.xaml. Shows a query result as a grid: a column for
    /// each row hierarchy with the member captions, then a column for each result column with the
    /// formatted cell values.
    /// </summary>
    public partial class QueryResultsGrid : UserControl
    {
        public static readonly DependencyProperty QueryResultProperty = DependencyProperty.Register("QueryResult", typeof(QueryResult), typeof(QueryResultsGrid), new PropertyMetadata(null, OnQueryResultChanged));

        public QueryResultsGrid()
        {
            InitializeComponent();
        }

        public QueryResult QueryResult
        {
            get { return (QueryResult)GetValue(QueryResultProperty); }
            set { SetValue(QueryResultProperty, value); }
        }

        /// <summary>
        /// The table presenter whose result the grid shows, when it is the grid's DataContext;
        /// otherwise null.
        /// </summary>
        public TablePresenter GetTablePresenter()
        {
            return DataContext as TablePresenter;
        }

        /// <summary>
        /// Writes the result to an Excel workbook at path, laid out by the report, or by the grid's
        /// table presenter (a plain table when it has none) when no report is given. False when the
        /// workbook could not be written.
        /// </summary>
        public bool ToExcel(string path, Report report)
        {
            if (report == null)
            {
                report = new Report();
                report.Regions.Add(new ReportRegion { Presenter = GetTablePresenter() ?? new TablePresenter() });
            }

            PellalixExcelContainer container = new PellalixExcelContainer(new ReportContainer())
            {
                ReportDefinition = report,
                ReportQueryResult = QueryResult
            };
            container.Create();
            return container.Save(path);
        }

        private static void OnQueryResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            QueryResultsGrid grid = (QueryResultsGrid)d;
            QueryResult result = e.NewValue as QueryResult;

            grid.TheGrid.Columns.Clear();
            grid.TheGrid.ItemsSource = null;
            if (result == null)
            {
                return;
            }

            for (int i = 0; i < result.RowHierarchies.Count; i++)
            {
                grid.TheGrid.Columns.Add(new DataGridTextColumn { Header = result.RowHierarchies[i].Caption, Binding = new Binding("[r" + i + "]") });
            }
            for (int i = 0; i < result.Columns.Count; i++)
            {
                grid.TheGrid.Columns.Add(new DataGridTextColumn { Header = result.Columns[i].Caption, Binding = new Binding("[c" + i + "]") });
            }
            grid.TheGrid.ItemsSource = result.ToDynamicObjects();
        }
    }
}
