/*
 * Provides the editing panel for a TablePresenter bound as the DataContext, covering alignment,
 * fonts, grid lines, selection, colors and column dialogs. Three linked dependency properties
 * drive the layout: setting MasterSettingsMode updates NotMasterSettingsMode and
 * GlobalValuesAreVisible, and the last of these widens or collapses SettingGrid and
 * SettingGridColors. The font family combo box is filled from an enum name list and grows with the
 * presenter's own font or any name the user types. Buttons and text boxes open modal dialogs owned
 * by the application's main shell that work on the same presenter. In master settings mode, a
 * cleared setting resets the matching presenter property to a fixed default.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using Pellalix.Designer.Modules.ReportBuilder.General;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder.General;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;

namespace LannoRio.Pellalix.Designer.UserControls;

/// <summary>
/// Interaction logic for PresenterTableProperties.xaml
/// </summary>
public partial class PresenterTableProperties : UserControl
{
    /// <summary>
    /// Defaults to false, and its change callback keeps NotMasterSettingsMode and
    /// GlobalValuesAreVisible consistent with it.
    /// </summary>
    public static readonly DependencyProperty MasterSettingsModeProperty =
        DependencyProperty.Register(nameof(MasterSettingsMode), typeof(bool),
            typeof(PresenterTableProperties), new PropertyMetadata(false, propertyChangedCallback));

    /// <summary>
    /// Defaults to true to mirror the false default of MasterSettingsMode; it has no callback, so
    /// only propertyChangedCallback and the constructor keep it the inverse.
    /// </summary>
    public static readonly DependencyProperty NotMasterSettingsModeProperty =
        DependencyProperty.Register(nameof(NotMasterSettingsMode), typeof(bool),
            typeof(PresenterTableProperties), new PropertyMetadata(true));

    /// <summary>
    /// Defaults to false; the callback turns each change into a column width change.
    /// </summary>
    public static readonly DependencyProperty GlobalValuesAreVisibleProperty =
        DependencyProperty.Register(nameof(GlobalValuesAreVisible), typeof(bool),
            typeof(PresenterTableProperties), new PropertyMetadata(false, propertyChangedCallbackGlobalValuesAreVisibles));

    public bool MasterSettingsMode
    {
        get => (bool)GetValue(MasterSettingsModeProperty);
        set => SetValue(MasterSettingsModeProperty, value);
    }

    /// <summary>
    /// WPF calls this only when the value actually changes; setting MasterSettingsMode to true
    /// gives NotMasterSettingsMode false and GlobalValuesAreVisible true, which in turn runs the
    /// width callback and expands both sections.
    /// </summary>
    private static void propertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is PresenterTableProperties tableProperties)
        {
            tableProperties.NotMasterSettingsMode = !tableProperties.MasterSettingsMode;
            tableProperties.GlobalValuesAreVisible = tableProperties.MasterSettingsMode;
        }
    }

    public bool NotMasterSettingsMode
    {
        get => (bool)GetValue(NotMasterSettingsModeProperty);
        set => SetValue(NotMasterSettingsModeProperty, value);
    }

    public bool GlobalValuesAreVisible
    {
        get => (bool)GetValue(GlobalValuesAreVisibleProperty);
        set => SetValue(GlobalValuesAreVisibleProperty, value);
    }

    /// <summary>
    /// A width of one star lets the section share the remaining space, and zero hides it; because
    /// the callback does not run for the initial default, the constructor applies the collapsed
    /// state itself.
    /// </summary>
    private static void propertyChangedCallbackGlobalValuesAreVisibles(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is PresenterTableProperties tableProperties)
        {
            if ((bool)e.NewValue)
            {
                tableProperties.SettingGrid.Width = new GridLength(1, GridUnitType.Star);
                tableProperties.SettingGridColors.Width = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                tableProperties.SettingGrid.Width = new GridLength(0);
                tableProperties.SettingGridColors.Width = new GridLength(0);
            }
        }
    }

    /// <summary>
    /// Registered under the literal name "Dirty"; nothing in this class reads or writes it.
    /// </summary>
    public static readonly DependencyProperty DirtyProperty =
            DependencyProperty.Register("Dirty", typeof(bool),
            typeof(PresenterTableProperties), new PropertyMetadata(false));

    public bool Dirty
    {
        get => (bool)GetValue(DirtyProperty);
        set => SetValue(DirtyProperty, value);
    }

    /// <summary>
    /// The field is named UsagesProperty, but the property is registered as "Usage" to match the
    /// CLR wrapper, with Viewer as the default.
    /// </summary>
    public static readonly DependencyProperty UsagesProperty =
        DependencyProperty.Register("Usage", typeof(UsageType),
        typeof(PresenterTableProperties), new PropertyMetadata(UsageType.Viewer));

    public UsageType Usage
    {
        get => (UsageType)GetValue(UsagesProperty);
        set => SetValue(UsagesProperty, value);
    }

    /// <summary>
    /// The same list instance becomes cboFontFamily.ItemsSource, so appending to it and calling
    /// Items.Refresh shows new names; assigning a new list later would leave the combo box on the
    /// old one.
    /// </summary>
    List<string> fontFamilies = new List<string>();

    public PresenterTableProperties()
    {
        // Must run first so the named controls exist before their sources are set.
        InitializeComponent();
        cboHorizontalAlignment.ItemsSource = Utilities.EnumToStringList<HorizontalAlignment>();
        cboVerticalAlignment.ItemsSource = Utilities.EnumToStringList<VerticalAlignment>();
        fontFamilies = Utilities.EnumToStringList<FontFamily>();
        cboFontFamily.ItemsSource = fontFamilies;
        cboGridLinesVisibility.ItemsSource = Utilities.EnumToList<PellalixGridLinesVisibility>();
        cboSelectionMode.ItemsSource = Utilities.EnumToList<PellalixGridSelectionMode>();
        AlternativeAxesModeControl.ItemsSource = Utilities.EnumToList<AlternativeAxesMode>();
        // The constructor sets this explicitly because NotMasterSettingsMode's default is not
        // derived from MasterSettingsMode; if master mode is turned on later, the callback chain
        // re-expands the columns.
        NotMasterSettingsMode = !MasterSettingsMode;
        if (NotMasterSettingsMode)
        {
            SettingGrid.Width = new GridLength(0);
            SettingGridColors.Width = new GridLength(0);
        }
    }

    /// <summary>
    /// Passes the DataContext as a TablePresenter, which is null for any other type, together with
    /// the current mode, and blocks until the dialog closes.
    /// </summary>
    private void btnPdfProperties_Click(object sender, RoutedEventArgs e)
    {
        App app = Application.Current as App;
        PresenterTablePdfPropertiesWindow window = new PresenterTablePdfPropertiesWindow(this.DataContext as TablePresenter) {
            Owner = app.MainShell,
            MasterSettingsMode = MasterSettingsMode
        };
        window.ShowDialog();
    }

    /// <summary>
    /// When a new TablePresenter is bound, its FontFamily is added to the list if absent so a name
    /// outside the enum can still display as the selection.
    /// </summary>
    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (DataContext is TablePresenter)
        {
            AddItemIfNeeeded(cboFontFamily, (DataContext as TablePresenter).FontFamily);
        }
    }

    /// <summary>
    /// Scans every item with a case-sensitive string comparison; on a miss the value goes into
    /// fontFamilies no matter which combo box was passed, so it only works for cboFontFamily, which
    /// both callers use.
    /// </summary>
    private void AddItemIfNeeeded(ComboBox comboBox, string value)
    {
        bool found = false;
        foreach (var item in comboBox.ItemsSource)
        {
            if (item is string &&  (item as string).Equals(value))
            {
                found = true;
            }
        }
        if (!found)
        {
            fontFamilies.Add(value);
            comboBox.Items.Refresh();
        }
    }


    /// <summary>
    /// Commits the font when the editable combo box loses focus, taking the selected string if
    /// there is one and the typed text otherwise.
    /// </summary>
    private void cboFontFamily_LostFocus(object sender, RoutedEventArgs e)
    {
        if (!(sender is ComboBox))
        {
            return;
        }

        string value = string.Empty;
        if ((sender as ComboBox).SelectedValue != null && (sender as ComboBox).SelectedValue is string)
        {
            value = ((sender as ComboBox).SelectedValue).ToString();
        }
        else
        {
            value = (sender as ComboBox).Text;
        }

        // Blank or whitespace input is ignored, so the presenter keeps its previous font.
        if (string.IsNullOrWhiteSpace(value))
        {
            return;
        }

        // Writes the font to the presenter before listing it, so a newly typed name such as a
        // custom family both takes effect and becomes selectable later.
        if ((sender as ComboBox).DataContext is TablePresenter)
        {
            ((sender as ComboBox).DataContext as TablePresenter).FontFamily = value;
        }

        AddItemIfNeeeded(sender as ComboBox, value);
    }

    /// <summary>
    /// The dialog receives this control's DataContext, so its edits act directly on the same
    /// presenter object.
    /// </summary>
    private void TbExpand_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        var app = (Application.Current as App);
        ColumnDefinitionsWindow window = new ColumnDefinitionsWindow();
        window.DataContext = this.DataContext;
        window.Owner = app.MainShell;
        window.ShowDialog();
    }

    private void tbQuery_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        OpenColumnDefinitionsWithQueryWindow();
    }

    /// <summary>
    /// Same pattern as the column definitions dialog, with the query-based window.
    /// </summary>
    private void OpenColumnDefinitionsWithQueryWindow()
    {
        var app = (Application.Current as App);
        ColumnDefinitionsWithQueryWindow window = new ColumnDefinitionsWithQueryWindow();
        window.Owner = app.MainShell;
        window.DataContext = this.DataContext;
        window.ShowDialog();
    }

    /// <summary>
    /// SelectionChanged bubbles up from nested selectors, so the OriginalSource check limits the
    /// busy indicator to real tab switches onto the columns tab while a presenter is bound.
    /// </summary>
    private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (e.OriginalSource == tabControl && tabItemColumns.IsSelected && DataContext != null)
        {
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is TabItem)
            {
                UIServices.SetBusyState();
            }
        }
    }

    /// <summary>
    /// Both collapse handlers and both expand handlers set the same property, so the settings and
    /// colors sections always open and close together.
    /// </summary>
    private void CollapseImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        GlobalValuesAreVisible = false;
    }

    private void ExpandImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        GlobalValuesAreVisible = true;
    }

    private void CollapseImage_MouseLeftButtonUpColors(object sender, MouseButtonEventArgs e)
    {
        GlobalValuesAreVisible = false;
    }

    private void ExpandImage_MouseLeftButtonUpColors(object sender, MouseButtonEventArgs e)
    {
        GlobalValuesAreVisible = true;
    }

    /// <summary>
    /// Handles a reset request whose argument names a presenter property; it acts only in master
    /// settings mode and only on a TablePresenter, and names without a matching case are ignored.
    /// </summary>
    private void SettingControl_SettingClearedCallback(object sender, string e)
    {
        if (MasterSettingsMode)
        {
            if (!(DataContext is TablePresenter presenter))
            {
                return;
            }

            switch (e)
            {
                // Brush and color settings are cleared to an empty string rather than to a color
                // value.
                case "GridLinesBrush":
                    presenter.GridLinesBrush = string.Empty;
                    break;
                case "BorderBrush":
                    presenter.BorderBrush = string.Empty;
                    break;
                case "RowBackground":
                    presenter.RowBackground = string.Empty;
                    break;
                case "AlternatingRowBackground":
                    presenter.AlternatingRowBackground = string.Empty;
                    break;
                case "RowHeaderBackground":
                    presenter.RowHeaderBackground = string.Empty;
                    break;
                case "RowHeaderSelectedBackground":
                    presenter.RowHeaderSelectedBackground = string.Empty;
                    break;
                case "SelectionBackground":
                    presenter.SelectionBackground = string.Empty;
                    break;
                case "TopLeftCellBackground":
                    presenter.TopLeftCellBackground = string.Empty;
                    break;
                case "BottomRightCellBackground":
                    presenter.BottomRightCellBackground = string.Empty;
                    break;
                case "CursorBackground":
                    presenter.CursorBackground = string.Empty;
                    break;
                case "ColumnHeaderBackground":
                    presenter.ColumnHeaderBackground = string.Empty;
                    break;
                case "ColumnHeaderSelectedBackground":
                    presenter.ColumnHeaderSelectedBackground = string.Empty;
                    break;
                case "HeaderGridLinesBrush":
                    presenter.HeaderGridLinesBrush = string.Empty;
                    break;
                case "CellForeground":
                    presenter.CellForeground = string.Empty;
                    break;
                case "HeaderForeground":
                    presenter.HeaderForeground = string.Empty;
                    break;
                // Boolean flags return to fixed values, true for headers, sorting, drilldown and
                // the click action icon, and false for the rest.
                case "ShowColumnHeaders":
                    presenter.ShowColumnHeaders = true;
                    break;
                case "ShowRowHeaders":
                    presenter.ShowRowHeaders = true;
                    break;
                case "SortEnabled":
                    presenter.SortEnabled = true;
                    break;
                case "DrilldownEnabled":
                    presenter.DrilldownEnabled = true;
                    break;
                case "PreventIndent":
                    presenter.PreventIndent = false;
                    break;
                case "AutoHeightRows":
                    presenter.AutoHeightRows = false;
                    break;
                case "ClickActionIconEnabled":
                    presenter.ClickActionIconEnabled = true;
                    break;
                // The key carries a Control suffix that the property name lacks, so the sender
                // must pass exactly this string.
                case "EnableClickActionAnywhereOnRowControl":
                    presenter.EnableClickActionAnywhereOnRow = false;
                    break;
                case "ShowRowCounter":
                    presenter.ShowRowCounter = false;
                    break;
                // PrintWidth and CellPadding are string-typed and cleared to empty, while
                // BorderThickness is reset to the string "1".
                case "PrintWidth":
                    presenter.PrintWidth = string.Empty;
                    break;
                case "CellPadding":
                    presenter.CellPadding = string.Empty;
                    break;
                case "BorderThickness":
                    presenter.BorderThickness = "1";
                    break;
                // All three font sizes return to 11, independently of one another.
                case "FontSize":
                    presenter.FontSize = 11;
                    break;
                case "RowHeaderFontSize":
                    presenter.RowHeaderFontSize = 11;
                    break;
                case "ColumnHeaderFontSize":
                    presenter.ColumnHeaderFontSize = 11;
                    break;
                // The row height and header level count reset to 0 and null, and the enum settings
                // go to Extended selection, all grid lines and the PopUp axes mode.
                case "FixedRowHeight":
                    presenter.FixedRowHeight = 0;
                    break;
                case "SelectionMode":
                    presenter.SelectionMode = PellalixGridSelectionMode.Extended;
                    break;
                case "GridLinesVisibility":
                    presenter.GridLinesVisibility = PellalixGridLinesVisibility.All;
                    break;
                case "NumberOfVisibleColumnHeaderLevels":
                    presenter.NumberOfVisibleColumnHeaderLevels = null;
                    break;
                case "DisableRowSpan":
                    presenter.DisableRowSpan = false;
                    break;
                case "EnableRowGrouping":
                    presenter.EnableRowGrouping = false;
                    break;
                case "EnableColumnMenus":
                    presenter.EnableColumnMenus = false;
                    break;
                case "EnableColumnFilters":
                    presenter.EnableColumnFilters = false;
                    break;
                case "AlternativeAxesMode":
                    presenter.AlternativeAxesMode = AlternativeAxesMode.PopUp;
                    break;
            }
        }
    }
}
