/*
 * Code-behind for a WPF panel that edits a report-engine DatePickerProperties object held in
 * DataContext. It builds one check box per DateFormat value except NotApplicable. Checking or
 * unchecking a box adds or removes that format in ValidDateFormats and keeps InitialFormat
 * consistent with the list. The _inRefreshMode flag mutes those handlers while the boxes are
 * re-synced from the model, which happens on every DataContext change and whenever the model
 * reports a ValidDateFormats change. Turning on cbUseDP with no format chosen checks two default
 * formats.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using Serilog;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

namespace LannoRio.Pellalix.Designer.UserControls;

public partial class DatePickerProperties
{
    /// <summary>
    /// calledFromReportContainer is true if the properties are shown in an FilterTemplate of a ReportArea.
    /// </summary>
    public bool CalledFromReportContainer
    {
        get => (bool)GetValue(CalledFromReportContainerProperty);
        set => SetValue(CalledFromReportContainerProperty, value);
    }

    /// <summary>
    /// calledFromReportContainer is true if the properties are shown in an FilterTemplate of a ReportArea.
    /// </summary>
    public static readonly DependencyProperty CalledFromReportContainerProperty = DependencyProperty.Register(
        "CalledFromReportContainer", typeof(bool), typeof(DatePickerProperties), new PropertyMetadata(false));

    public DatePickerProperties()
    {
        InitializeComponent();
        cboDefaultDateLevel.ItemsSource = Utilities.EnumToList<DateLevel>();
        cboDatePickerLayoutMode.ItemsSource = Utilities.EnumToList<DatePickerLayoutMode>();
        // The grid must exist before the DataContextChanged subscription, since the refresh that
        // handler runs walks the grid's children.
        BuildGrid();
        DataContextChanged += DatePickerProperties_DataContextChanged;
    }

    private void BuildGrid()
    {
        // The index counts only the boxes actually added, so skipping NotApplicable leaves no gap;
        // row is index / 2 and column is index % 2, so the fifth box (index 4) lands in row 2,
        // column 0.
        int index = 0;
        grdValidDateFormats.Children.Clear();

        foreach (DateFormat enumDateFormat in Enum.GetValues(typeof(DateFormat)))
        {
            if (enumDateFormat != DateFormat.NotApplicable)
            {
                // Tag carries the enum value that the click handlers and RefreshValidDateFormats
                // read back.
                CheckBox cb = new CheckBox { Tag = enumDateFormat, Content = enumDateFormat.ToString() };
                cb.Margin = new Thickness(2, 2, 5, 2);
                cb.SetValue(Grid.RowProperty, index / 2);
                cb.SetValue(Grid.ColumnProperty, index % 2);
                cb.Checked += cb_Checked;
                cb.Unchecked += cb_Unchecked;
                grdValidDateFormats.Children.Add(cb);
                index++;
            }
        }
    }

    private void cb_Unchecked(object sender, RoutedEventArgs e)
    {
        // Without this guard, the IsChecked changes made during a refresh would be written back
        // into the model.
        if (_inRefreshMode)
            return;

        if (sender is not CheckBox cb)
            return;

        if (DataContext is not Engine.ReportDefinition.ReportEntities.DatePickerProperties dp)
            return;


        DateFormat df = (DateFormat)cb.Tag;

        if (dp.ValidDateFormats.Contains(df))
            dp.ValidDateFormats.Remove(df);

        // If the removed format was the initial one, InitialFormat moves to the first remaining
        // format, or to NotApplicable when the list is now empty.
        if (dp.InitialFormat == df)
        {
            if (dp.ValidDateFormats.Count > 0)
                dp.InitialFormat = dp.ValidDateFormats[0];

            else if (dp.ValidDateFormats.Count == 0)
                dp.InitialFormat = DateFormat.NotApplicable;
        }

        // If exactly one format remains, it is forced to be the initial format.
        SetDefaultDateFormatSource();


        // Clearing the last format also clears cbUseDP.
        if (!IsAnyDateFormatSet())
            cbUseDP.IsChecked = false;
    }

    private void cb_Checked(object sender, RoutedEventArgs e)
    {
        if (_inRefreshMode)
            return;

        if (sender is not CheckBox cb)
            return;

        if (DataContext is not Engine.ReportDefinition.ReportEntities.DatePickerProperties dp)
            return;

        DateFormat df = (DateFormat)cb.Tag;
        if (!dp.ValidDateFormats.Contains(df))
            dp.ValidDateFormats.Add(df);

        SetDefaultDateFormatSource();
    }

    /// <summary>
    /// True only inside RefreshValidDateFormats, and reset in its finally block.
    /// </summary>
    private bool _inRefreshMode = false;

    private void DatePickerProperties_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is Engine.ReportDefinition.ReportEntities.DatePickerProperties dp)
            dp.PropertyChanged += dp_PropertyChanged;

        RefreshValidDateFormats();
        SetDefaultDateFormatSource();

        // For a Report DataContext, the type check in RefreshValidDateFormats fails, so no boxes
        // are synced; only the layout-mode combo is disabled.
        if (DataContext is Report)
            cboDatePickerLayoutMode.IsEnabled = false;
    }

    private void dp_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "ValidDateFormats")
            RefreshValidDateFormats();
    }

    private void SetDefaultDateFormatSource()
    {
        if (DataContext is not Engine.ReportDefinition.ReportEntities.DatePickerProperties dp)
            return;

        // One valid format forces InitialFormat; an empty list resets it to NotApplicable; with
        // two or more formats it is left as is.
        if (dp.ValidDateFormats.Count == 1)
        {
            dp.InitialFormat = dp.ValidDateFormats[0];
        }

        else if (dp.ValidDateFormats.Count == 0 && dp.InitialFormat != DateFormat.NotApplicable)
        {
            dp.InitialFormat = DateFormat.NotApplicable;
        }


    }

    /// <summary>
    /// Refresh the check boxes.
    /// </summary>
    public void RefreshValidDateFormats()
    {
        try
        {
            // This is set before the type check so that the finally block clears it even on the
            // early return.
            _inRefreshMode = true;

            if (DataContext is not Engine.ReportDefinition.ReportEntities.DatePickerProperties dp)
                return;

            foreach (CheckBox cb in grdValidDateFormats.Children)
            {
                if (cb == null)
                    return;

                // Each box is cleared and then re-checked only if its Tag is in the list; with
                // [YYYY_MM_DD], only that box stays checked.
                cb.IsChecked = false;

                foreach (DateFormat df in dp.ValidDateFormats)
                {
                    if (df == (DateFormat)cb.Tag)
                    {
                        cb.IsChecked = true;
                        break;
                    }
                }
            }
        }
        finally
        {
            _inRefreshMode = false;
        }
    }

    /// <summary>
    /// Checking these two boxes raises cb_Checked, which adds DD_MM_YYYY and YYYY_MM_DD to the
    /// model's ValidDateFormats.
    /// </summary>
    private void cbUseDP_Checked(object sender, RoutedEventArgs e)
    {
        if ((sender as CheckBox).IsChecked != null && ((CheckBox)sender).IsChecked.Value)
        {
            if (!IsAnyDateFormatSet())
            {
                foreach (object o in grdValidDateFormats.Children)
                {
                    if (((o as CheckBox).Tag as DateFormat?) == DateFormat.DD_MM_YYYY ||
                        ((o as CheckBox).Tag as DateFormat?) == DateFormat.YYYY_MM_DD)
                    {
                        (o as CheckBox).IsChecked = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the check boxes' state, not the model's list.
    /// </summary>
    private bool IsAnyDateFormatSet()
    {
        foreach (object o in grdValidDateFormats.Children)
        {
            if ((o as CheckBox).IsChecked != null)
            {
                if ((o as CheckBox).IsChecked.Value)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
