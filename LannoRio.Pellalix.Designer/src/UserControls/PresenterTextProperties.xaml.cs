using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.Result;
using LannoRio.Pellalix.UserControls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// The text presenter that is its DataContext: its static text, text style and the slice of
    /// the result it shows. The statics let the presenter editors pick a value column by
    /// selecting cells in a result grid.
    /// </summary>
    public partial class PresenterTextProperties : UserControl
    {
        public PresenterTextProperties()
        {
            InitializeComponent();
        }

        private void imgTextStyleUsage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            new TextStyleUsageWindow((this.DataContext as TextPresenter)?.TextStyle) { Owner = Window.GetWindow(this) }.Show();
        }

        /// <summary>
        /// Selects every cell of the result column with this unique name; a name the result
        /// lacks clears the selection.
        /// </summary>
        public static void SelectValueColumnInGrid(QueryResultsGrid queryResultsGrid, string valueColumn)
        {
            ClearSelectedValueColumnInGrid(queryResultsGrid);
            QueryResult result = queryResultsGrid.QueryResult;
            if (result == null || string.IsNullOrEmpty(valueColumn))
            {
                return;
            }
            QueryColumn column = result.Columns.FirstOrDefault(x => x.UniqueName == valueColumn);
            if (column == null)
            {
                return;
            }
            DataGridColumn gridColumn = queryResultsGrid.TheGrid.Columns[result.RowHierarchies.Count + result.Columns.IndexOf(column)];
            foreach (object item in queryResultsGrid.TheGrid.Items)
            {
                queryResultsGrid.TheGrid.SelectedCells.Add(new DataGridCellInfo(item, gridColumn));
            }
        }

        /// <summary>
        /// The unique name of the result column of the first newly selected cell; null when no
        /// cell of a result column was selected (e.g. a row header cell).
        /// </summary>
        public static string SetValueColumnFromGrid(RadGridView grid, GridViewSelectedCellsChangingEventArgs e)
        {
            if (e.AddedCells == null || e.AddedCells.Count == 0)
            {
                return null;
            }
            QueryResultsGrid queryResultsGrid = Functions.FindVisualParent<QueryResultsGrid>(grid);
            DataGridBoundColumn gridColumn = e.AddedCells[0].Column as DataGridBoundColumn;
            string path = (gridColumn?.Binding as Binding)?.Path?.Path;
            int index;
            if (queryResultsGrid?.QueryResult == null || path == null || !path.StartsWith("[c") || !int.TryParse(path.Trim('[', ']', 'c'), out index))
            {
                return null;
            }
            return index < queryResultsGrid.QueryResult.Columns.Count ? queryResultsGrid.QueryResult.Columns[index].UniqueName : null;
        }

        public static void ClearSelectedValueColumnInGrid(QueryResultsGrid queryResultsGrid)
        {
            queryResultsGrid.TheGrid.SelectedCells.Clear();
        }
    }
}
