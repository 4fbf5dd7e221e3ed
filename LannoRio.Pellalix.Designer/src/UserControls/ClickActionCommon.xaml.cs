/*
 * Hosts the editor for one report click action, taken from the DataContext, and offers a context
 * menu that inserts column macros from the current query result into the action's argument. The
 * query result reaches the control through the embedded QueryResultControl's callback. Setting it
 * fires the property callback, which rebuilds the "insert macro" submenu from the result's
 * columns. Clicking a generated item splices its tag into the URL text box at the caret. The
 * builder view model is forwarded to the embedded query control. Type changes made by the user
 * reset or keep the action's argument depending on which types are involved.
 */
namespace LannoRio.Pellalix.Designer.UserControls;

using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Engine.Query;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Result;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for ClickActionCommon.xaml
/// </summary>
public partial class ClickActionCommon : UserControl
{
    #region Dependency Properties
    /// <summary>
    /// Whenever this value changes, the callback regenerates the column submenu, so the menu always
    /// reflects the latest result.
    /// </summary>
    public static readonly DependencyProperty QueryResultProperty =
        DependencyProperty.Register(nameof(QueryResult), typeof(QueryResult), typeof(ClickActionCommon), new PropertyMetadata(null, QueryResultPropertyChangedCallback));
    public QueryResult QueryResult
    {
        get => (QueryResult)GetValue(QueryResultProperty);
        set => SetValue(QueryResultProperty, value);
    }
    private static void QueryResultPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ClickActionCommon control)
        {
            control.BuildMenuForColumns(control.QueryResult);
        }
    }

    /// <summary>
    /// Only passed through to QueryResultControl; this control itself uses it just to record a
    /// dirty reason in UserControl_DataContextChanged.
    /// </summary>
    public static readonly DependencyProperty PresenterContainerBuilderViewModelProperty =
        DependencyProperty.Register(nameof(PresenterContainerBuilderViewModel), typeof(PresenterContainerBuilderViewModel), typeof(ClickActionCommon), new PropertyMetadata(null, PresenterContainerBuilderViewModelPropertyChangedCallback));
    public PresenterContainerBuilderViewModel PresenterContainerBuilderViewModel
    {
        get => (PresenterContainerBuilderViewModel)GetValue(PresenterContainerBuilderViewModelProperty);
        set => SetValue(PresenterContainerBuilderViewModelProperty, value);
    }
    private static void PresenterContainerBuilderViewModelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ClickActionCommon control)
        {
            control.QueryResultControl.PresenterContainerBuilderViewModel = control.PresenterContainerBuilderViewModel;
        }
    }
    #endregion

    public ClickActionCommon()
    {
        InitializeComponent();

        // Give the ContextMenu all the namescope so the databound resources can be found
        NameScope.SetNameScope(menu, NameScope.GetNameScope(this));

        // The combo box only offers the types ReportClickAction reports as valid, which is the
        // same list UserControl_DataContextChanged checks against.
        cboClickActionTypes.ItemsSource = ReportClickAction.GetValidClickActionTypes();
    }

    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is ReportClickAction clickAction)
        {
            var validTypes = ReportClickAction.GetValidClickActionTypes();
            // An action whose stored type is not in the valid list could not be shown in the combo
            // box, so it is reset to None. When the builder is a ReportBuilderViewModel, a
            // DirtyReason is also recorded for the forced change.
            if (!validTypes.Any(x => x.Equals(clickAction.ActionType)))
            {
                // Selected invalid (maybe obsolete) type. Force to "None"
                clickAction.ActionType = ReportClickActionType.None;
                if (PresenterContainerBuilderViewModel is ReportBuilderViewModel reportBuilderViewModel)
                {
                    reportBuilderViewModel.DirtyReason = "Forced ActionType from an invalid (maybe obsolete) type to \"None\"";
                }
            }
        }
    }

    private void cboClickActionTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Reacts only while the user is working the combo box (drop-down open or keyboard focus),
        // so selection changes caused by loading or binding a DataContext leave the stored
        // argument untouched.
        if (cboClickActionTypes.IsDropDownOpen || cboClickActionTypes.IsKeyboardFocused)
        {
            // Switching directly between Query and ExternalUrl, in either direction, keeps the
            // existing argument and name. Any other change, for example ExternalUrl to None, falls
            // through to the reset below.
            if (e.AddedItems.Count == 1 && e.AddedItems[0] is ReportClickActionType && (ReportClickActionType)e.AddedItems[0] == ReportClickActionType.Query &&
                e.RemovedItems.Count == 1 && e.RemovedItems[0] is ReportClickActionType && (ReportClickActionType)e.RemovedItems[0] == ReportClickActionType.ExternalUrl ||
                e.AddedItems.Count == 1 && e.AddedItems[0] is ReportClickActionType && (ReportClickActionType)e.AddedItems[0] == ReportClickActionType.ExternalUrl &&
                e.RemovedItems.Count == 1 && e.RemovedItems[0] is ReportClickActionType && (ReportClickActionType)e.RemovedItems[0] == ReportClickActionType.Query)
            {
                // No need to override the content parameter values.
                return;
            }

            if (DataContext is ReportClickAction ctrl)
            {
                // OPERATIONS keeps a non-null argument and defaults a null one to SubmitForm.
                // Every other type clears both the argument and its display name.
                if (ctrl.ActionType == ReportClickActionType.OPERATIONS)
                {
                    if (ctrl.ActionArgument == null)
                    {
                        ctrl.ActionArgument = OperationsPopupContent.SubmitForm;
                    }
                }
                else
                {
                    ctrl.ActionArgument = null; //Empty control action values when action type is changed.
                    ctrl.ActionArgumentName = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Assigning the dependency property here triggers QueryResultPropertyChangedCallback, which
    /// rebuilds the macro menu.
    /// </summary>
    private void QueryResultControl_QueryResultChangedCallback(object sender, QueryResult queryResult)
    {
        QueryResult = queryResult;
    }

    /// <summary>
    /// Existing items are replaced. ContextMenu_Closed rebuilds them.
    /// </summary>
    private void BuildMenuForColumns(QueryResult queryResult)
    {
        // Clearing first prevents a repeated call from appending duplicate column entries.
        miInsertMacroFromQuery.Items.Clear();
        foreach (var queryColumn in queryResult.Columns)
        {
            BuildMenuForColumn(miInsertMacroFromQuery, Menu_Click, queryColumn);
        }
    }

    //MenuItem HeaderedItems are required to store those items in MenuItem.
    private static void BuildMenuForColumn(MenuItem menuItem, Action<object, RoutedEventArgs> valueMenu_Click, QueryColumn item)
    {
        // Each column gets a submenu captioned with the column caption and two leaf items. For a
        // column with Index 3, the leaves are tagged "{C3F}" (formatted value) and "{C3V}" (raw
        // value). The doubled braces in the interpolated strings produce literal braces.
        MenuItem columnMenu = new MenuItem
        {
            Header = item.Caption
        };

        MenuItem formattedValueColumnMenu = new MenuItem
        {
            Header = $"Formatted Value (C{item.Index}F)",
            Tag = $"{{C{item.Index}F}}"
        };
        formattedValueColumnMenu.Click += new RoutedEventHandler(valueMenu_Click);

        MenuItem valueColumnMenu = new MenuItem
        {
            Header = $"Value (C{item.Index}V)",
            Tag = $"{{C{item.Index}V}}"
        };
        valueColumnMenu.Click += new RoutedEventHandler(valueMenu_Click);

        columnMenu.Items.Add(formattedValueColumnMenu);
        columnMenu.Items.Add(valueColumnMenu);

        menuItem.Items.Add(columnMenu);
    }

    private void Menu_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuItem menuItem)
        {
            return;
        }

        if (DataContext is not ReportClickAction clickAction)
        {
            return;
        }

        // The macro is inserted at the caret. For example, with text "page?id=" and the caret at
        // 8, choosing Value on column 3 gives "page?id={C3V}". The result is written to
        // ActionArgument, not directly back to the text box.
        string macroQuery = tbUrl.Text;

        //Get current cursor position
        int currentPosition = tbUrl.SelectionStart;

        //Add the tag of the clicked menu item at the current cursor position.
        macroQuery = macroQuery.Insert(currentPosition, (string)menuItem.Tag);

        clickAction.ActionArgument = macroQuery;
    }

    /// <summary>
    /// Clears the generated column entries once the menu closes and rebuilds them from the current query result.
    /// </summary>
    private void ContextMenu_Closed(object sender, RoutedEventArgs e)
    {
        miInsertMacroFromQuery.Items.Clear();
        // Unlike the property callback path, this rebuild is skipped when no query result has been
        // set yet.
        if (QueryResult != null)
        {
            BuildMenuForColumns(QueryResult);
        }
    }
}
