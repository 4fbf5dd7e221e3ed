/*
 * Lets the user pick a stored filter for a click action's column filter or row filter. Both button
 * handlers open the same selection dialog through SelectFilter and, on success, copy the chosen
 * filter's ID and name into the action. Nothing changes if the DataContext is not a
 * ReportClickAction or if no filter is chosen.
 */
namespace LannoRio.Pellalix.Designer.UserControls;

using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Engine.Query.Definition;

/// <summary>
/// Interaction logic for ClickActionFilters.xaml
/// </summary>
public partial class ClickActionFilters : UserControl
{
    public ClickActionFilters()
    {
        InitializeComponent();
    }

    private void ColumnFilter_Button_Click(object sender, RoutedEventArgs e)
    {
        var clickAction = DataContext as ReportClickAction;
        if (clickAction is null)
        {
            return;
        }

        // The current ColumnFilterId is passed so the dialog can open with it preselected. ID and
        // name are updated together only when a Filter is returned.
        if (SelectFilter(clickAction.ColumnFilterId, out Filter filter))
        {
            clickAction.ColumnFilterId = filter.ID;
            clickAction.ColumnFilterName = filter.Name;
        }
    }

    private void RowFilter_Button_Click(object sender, RoutedEventArgs e)
    {
        var clickAction = DataContext as ReportClickAction;
        if (clickAction is null)
        {
            return;
        }

        // Same flow as the column filter, but reads and writes the row filter fields.
        if (SelectFilter(clickAction.RowFilterId, out Filter filter))
        {
            clickAction.RowFilterId = filter.ID;
            clickAction.RowFilterName = filter.Name;
        }
    }

    /// <summary>
    /// Returns true only when the dialog was not cancelled and its selection is a Filter. On every
    /// false return, filter is null.
    /// </summary>
    private static bool SelectFilter(string? filterId, out Filter? filter)
    {
        filter = null;
        App app = Application.Current as App;
        // The constructor taking an id is used only when an id already exists; otherwise the
        // dialog opens with no preselection.
        SelectObjectFromList objectList = filterId is not null
            ? new SelectObjectFromList(app.MainShell.CurrentProvider, filterId)
            : new SelectObjectFromList(app.MainShell.CurrentProvider);

        UIServices.SetBusyState();

        objectList.Type = SelectObjectTypes.Filter;
        objectList.Height = 600;

        objectList.Owner = app.MainShell;
        // ShowDialog returns a nullable bool, so only an explicit false counts as cancel here; a
        // null result still goes on to the selected-object check.
        if (objectList.ShowDialog() == false)
        {
            return false;
        }

        filter = objectList.SelectedObject as Filter;
        if (filter is null)
        {
            return false;
        }

        return true;
    }
}
