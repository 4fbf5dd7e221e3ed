/*
 * A WPF control that tracks which column and which row of a MultiReportLink is selected, driven by
 * the two spinners that set the counts. Each spinner's change handler checks that the DataContext
 * is a MultiReportLink. A rise selects that collection's last entry, and a fall clears the
 * selection. DoubleWrapper holds one settable double.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Engine;
using LannoRio.Pellalix.Engine.ReportDefinition;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
  public partial class ReportContainerMultiReportLinkProperties : UserControl
  {
    /// <summary>
    /// Registered with a null default, so no column is selected until a column spinner rises.
    /// </summary>
    public static readonly DependencyProperty SelectedColumnProperty = DependencyProperty.Register("SelectedColumn",
      typeof(ColDef), typeof(ReportContainerMultiReportLinkProperties), new PropertyMetadata(null));

    public static readonly DependencyProperty SelectedRowProperty = DependencyProperty.Register("SelectedRow",
      typeof(RowDef), typeof(ReportContainerMultiReportLinkProperties), new PropertyMetadata(null));

    public ColDef SelectedColumn
    {
      // Reads the dependency property's current value and casts it back to ColDef.
      get { return (ColDef) GetValue(SelectedColumnProperty); }
      set { SetValue(SelectedColumnProperty, value); }
    }

    public RowDef SelectedRow
    {
      get { return (RowDef) GetValue(SelectedRowProperty); }
      set { SetValue(SelectedRowProperty, value); }
    }

    public ReportContainerMultiReportLinkProperties()
    {
      InitializeComponent();
    }

    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      MultiReportLink reportLink = DataContext as MultiReportLink;
    }

    private void numUpDownCol_ValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
    {
      if (DataContext is MultiReportLink)
      {
        // When either value is null, the lifted comparison is already false, so a missing value
        // changes nothing; equal values take neither branch.
        if (e.NewValue > e.OldValue && e.NewValue != null && e.OldValue != null)
        {
          // A rise in the spinner selects the last column, taken as the one just added, so its
          // value lines show at once; with no column, none is selected.
          SelectedColumn = (DataContext as MultiReportLink).Columns.LastOrDefault();
        }
        // For example, going from 3 to 2 clears the selection instead of choosing another column.
        if (e.NewValue < e.OldValue && e.NewValue != null && e.OldValue != null)
        {
          SelectedColumn = null;
        }
      }
    }

    private void numUpDownRow_ValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
    {
      // Handles rows the same way the column handler does.
      if (DataContext is MultiReportLink)
      {
        if (e.NewValue > e.OldValue && e.NewValue != null && e.OldValue != null)
        {
          // For example, going from 1 to 2 selects the last entry in Rows, or null if Rows is
          // empty.
          SelectedRow = (DataContext as MultiReportLink).Rows.LastOrDefault();
        }
        if (e.NewValue < e.OldValue && e.NewValue != null && e.OldValue != null)
        {
          SelectedRow = null;
        }
      }
    }
  }

  public class DoubleWrapper
  {
    public double Value { get; set; }
  }
}
