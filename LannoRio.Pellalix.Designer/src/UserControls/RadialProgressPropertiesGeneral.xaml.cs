/*
 * Backs the general settings panel for a RadialProgressPresenter, keeping its ValueColumn in step
 * with a query-results grid and a column selector. When a query result arrives, the selector
 * receives translated column names and the grid receives the raw result. Choosing a column in the
 * selector highlights it in the grid, and clearing the selector clears that highlight. Selecting
 * cells in the grid writes the chosen column back to ValueColumn, and once the grid has loaded,
 * any saved ValueColumn is selected in it again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.Result;
using LannoRio.Pellalix.Designer.ValueConverters;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.UserControls;
using Telerik.Windows.Controls.GridView;

namespace LannoRio.Pellalix.Designer.UserControls;

/// <summary>
/// Interaction logic for RadialProgressPropertiesGeneral.xaml
/// </summary>
public partial class RadialProgressPropertiesGeneral : UserControl
{
    public RadialProgressPropertiesGeneral()
    {
        InitializeComponent();

        // The empty string is the first choice, alongside "percent" and "absolute".
        cbValueType.ItemsSource =
            new List<string> { "", "percent", "absolute" };

        cboFontFamily.ItemsSource =
            Utilities.EnumToStringList<FontFamily>();

        // These handlers are attached in the constructor, before the grid loads, so the saved
        // column can be restored on its first load.
        queryResultsGrid.TheGrid.Loaded += this.TheGrid_Loaded;
        queryResultsGrid.TheGrid.SelectedCellsChanging += TheGrid_SelectedCellsChanging;
        // Extended selection with cell units lets the user pick cells, which the
        // selection-changing handler maps to a value column.
        queryResultsGrid.TheGrid.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
        queryResultsGrid.TheGrid.SelectionUnit = GridViewSelectionUnit.Cell;
    }

    private void TheGrid_Loaded(object sender, RoutedEventArgs e)
    {
        // Nothing is preselected when the presenter has no ValueColumn or only whitespace.
        if (this.DataContext is RadialProgressPresenter chartPresenter && !string.IsNullOrWhiteSpace(chartPresenter.ValueColumn))
        {
            PresenterTextProperties.SelectValueColumnInGrid(queryResultsGrid, chartPresenter.ValueColumn);
        }
    }

    private void TheGrid_SelectedCellsChanging(object? sender, GridViewSelectedCellsChangingEventArgs e)
    {
        // A null result means there is no column to store, so ValueColumn is left unchanged.
        var setColumn = PresenterTextProperties.SetValueColumnFromGrid(queryResultsGrid.TheGrid, e);
        if (setColumn != null && this.DataContext is RadialProgressPresenter chartPresenter)
        {
            chartPresenter.ValueColumn = setColumn;
        }
    }

    private void QueryResultControl_QueryResultChangedCallback(object sender, QueryResult queryResult)
    {
        var results = QueryResult.BuildColumnListFromQueryResult(queryResult, false, false, false);

        var translateIt = new TranslateConverter();
        foreach (var key in results.Keys)
        {
            results[key] = (string)translateIt.Convert(results[key], null, null, null);
        }

        // The selector gets the translated labels, while the grid gets the untranslated query
        // result.
        qcsValueColumn.QueryColumns = results;
        queryResultsGrid.QueryResult = queryResult;
    }

    private void QueryColumnSelector_SelectedQueryColumnChangedCallback(object sender, KeyValuePair<string, string> selectedQueryColumn)
    {
        // Only the key, the column identifier, is passed to the grid.
        PresenterTextProperties.SelectValueColumnInGrid(queryResultsGrid, selectedQueryColumn.Key);
    }

    private void qcsValueColumn_ClearSelectedQueryColumnChangedCallback(object sender, EventArgs e)
    {
        PresenterTextProperties.ClearSelectedValueColumnInGrid(queryResultsGrid);
    }
}
