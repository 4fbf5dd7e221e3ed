/*
 * Code-behind for a WPF control that picks the value column of a LinearProgressPresenter, kept in
 * step between a query column selector and a Telerik results grid set to select individual cells,
 * several at a time. When the grid loads it highlights the presenter's current value column, and
 * when its cell selection changes the column chosen there is written back to the presenter. A new
 * query result fills the selector with translated column captions and hands the result to the
 * grid, while choosing or clearing in the selector selects or clears that column in the grid.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using LannoRio.Pellalix.Designer.ValueConverters;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.Result;

namespace LannoRio.Pellalix.Designer.UserControls
{
    public partial class LinearProgressPropertiesGeneral : UserControl
    {
        public LinearProgressPropertiesGeneral()
        {
            InitializeComponent();

            this.queryResultsGrid.TheGrid.Loaded += TheGrid_Loaded;
            this.queryResultsGrid.TheGrid.SelectedCellsChanging += TheGrid_SelectedCellsChanging;

            this.queryResultsGrid.TheGrid.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
            this.queryResultsGrid.TheGrid.SelectionUnit = GridViewSelectionUnit.Cell;
        }

        #region Logic

        /// <summary>
        /// Runs on the grid's Loaded event so the saved column is marked once the grid exists; a
        /// blank or whitespace column name is skipped.
        /// </summary>
        void TheGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is LinearProgressPresenter presenter && !string.IsNullOrWhiteSpace(presenter.ValueColumn))
            {
                PresenterTextProperties.SelectValueColumnInGrid(queryResultsGrid, presenter.ValueColumn);
            }
        }

        void TheGrid_SelectedCellsChanging(object sender, GridViewSelectedCellsChangingEventArgs e)
        {
            // A null result from SetValueColumnFromGrid leaves the presenter unchanged, as does a
            // DataContext that is not a LinearProgressPresenter.
            string valueColumn = PresenterTextProperties.SetValueColumnFromGrid(this.queryResultsGrid.TheGrid, e);
            if (valueColumn != null && this.DataContext is LinearProgressPresenter thePresenter)
            {
                thePresenter.ValueColumn = valueColumn;
            }
        }

        private void QueryResultControl_QueryResultChangedCallback(object sender, QueryResult queryResult)
        {
            var dictQC = QueryResult.BuildColumnListFromQueryResult(queryResult, true);
            var converter = new TranslateConverter();

            // Each caption is replaced by its TranslateConverter output while the column keys stay
            // the same, so the selector shows translated captions against the original keys.
            foreach (var kvp in dictQC)
            {
                dictQC[kvp.Key] = (string)converter.Convert(kvp.Value, null, null, null);
            }

            this.qcsValueColumn.QueryColumns = dictQC;
            this.queryResultsGrid.QueryResult = queryResult;
        }

        private void QueryColumnSelector_SelectedQueryColumnChangedCallback(object sender, KeyValuePair<string, string> selectedQueryColumn)
        {
            // The key of the chosen pair is the column identifier the grid selection uses.
            PresenterTextProperties.SelectValueColumnInGrid(this.queryResultsGrid, selectedQueryColumn.Key);
        }

        private void qcsValueColumn_ClearSelectedQueryColumnChangedCallback(object sender, System.EventArgs e)
        {
            PresenterTextProperties.ClearSelectedValueColumnInGrid(queryResultsGrid);
        }
        #endregion
    }
}
