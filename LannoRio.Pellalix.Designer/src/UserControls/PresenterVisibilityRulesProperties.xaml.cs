/*
 * Backs the editor panel for a ReportRegion's visibility rules: the constructor fills the
 * orientation and comparer lists, and a query-result callback feeds translated column names to the
 * visibility column selector. Each optional limit (width above or below, height above or below,
 * orientation) has a checkbox, and unchecking one sets that nullable rule on the region back to
 * null. When the data context changes, boxes are ticked for the limits the new region already
 * holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Result;
using LannoRio.Pellalix.Designer.ValueConverters;
using Pellalix.Common;
using Pellalix.Common.Utilities;

namespace LannoRio.Pellalix.Designer.UserControls;

/// <summary>
/// Interaction logic for PresenterVisibilityRulesProperties.xaml
/// </summary>
public partial class PresenterVisibilityRulesProperties : UserControl
{
	public PresenterVisibilityRulesProperties()
	{
		InitializeComponent();
		cboOrientation.ItemsSource =
			Utilities.EnumToList<ReportOrientation>();
		// The comparer choices are a fixed set of three strings rather than an enum list.
		cboComparer.ItemsSource = new List<string> { "<=", "=>", "==" };
		cboComparerTileRule.ItemsSource = Utilities.EnumToList<ComparerType>();
	}

    private void QueryResultControl_QueryResultChangedCallback(object sender, QueryResult queryResult)
    {
        var results = QueryResult.BuildColumnListFromQueryResult(queryResult, false, false, false);

        var translateIt = new TranslateConverter();
        // The keys are copied into a list first, so the loop walks a fixed snapshot while each
        // value is reassigned.
        foreach (var key in results.Keys.ToList())
        {
            // Only the values, the display labels, are translated; the keys stay as the column
            // identifiers the selector reports back.
            results[key] = (string)translateIt.Convert(results[key], null, null, null);
        }

        qcsVisibilityColumn.QueryColumns = results;
    }

    private void cbWidthAbove_Unchecked(object sender, RoutedEventArgs e)
    {
        // Every uncheck handler does nothing unless the panel is bound to a ReportRegion.
        if (this.DataContext is ReportRegion region)
        {
            // Null means the rule is not set.
            region.VisibilityRules.FromWidth = null;
        }
    }

    private void cbWidthBelow_Unchecked(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is ReportRegion region)
        {
            region.VisibilityRules.ToWidth = null;
        }
    }

    private void cbHeightAbove_Unchecked(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is ReportRegion region)
        {
            region.VisibilityRules.FromHeight = null;
        }
    }

    private void cbHeightBelow_Unchecked(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is ReportRegion region)
        {
            region.VisibilityRules.ToHeight = null;
        }
    }

    private void cbOrientation_Unchecked(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is ReportRegion region)
        {
            region.VisibilityRules.Orientation = null;
        }
    }

    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (this.DataContext is ReportRegion region)
        {
            // Boxes are only ever set to true here, so a box left checked from an earlier region
            // stays checked even when the new region has no value for it.
            if (region.VisibilityRules.FromWidth.HasValue) cbWidthAbove.IsChecked = true;
            if (region.VisibilityRules.ToWidth.HasValue) cbWidthBelow.IsChecked = true;
            if (region.VisibilityRules.FromHeight.HasValue) cbHeightAbove.IsChecked = true;
            if (region.VisibilityRules.ToHeight.HasValue) cbHeightBelow.IsChecked = true;
            if (region.VisibilityRules.Orientation.HasValue) cbOrientation.IsChecked = true;
        }
    }
}
