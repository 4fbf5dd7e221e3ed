/*
 * A layout panel for an InputPresenter. It fills the alignment and font combo boxes from enum
 * string lists. The auto width and auto height checkboxes set the size to "Auto" with stretched
 * alignment. A font name that is picked or typed is written to the presenter when the combo loses
 * focus. Font names not already listed, including the presenter's font when the data context
 * changes, are appended to the shared font list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;

namespace LannoRio.Pellalix.Designer.UserControls
{
  /// <summary>
  /// Interaction logic for InputPropertiesLayout.xaml
  /// </summary>
  public partial class InputPropertiesLayout : UserControl
  {
    // Fonts
    private List<string> fontFamilies = new List<string>();

    /// <summary>
    /// fontFamilies must stay the same list instance that is given to cboFontFamily, because
    /// AddItemIfNeeeded appends to the field and relies on the combo seeing that list.
    /// </summary>
    public InputPropertiesLayout()
    {
      InitializeComponent();

      this.cboHorizontalAlignment.ItemsSource = Utilities.EnumToStringList<HorizontalAlignment>();
      this.cboVerticalAlignment.ItemsSource = Utilities.EnumToStringList<VerticalAlignment>();

      // Fonts
      fontFamilies = Utilities.EnumToStringList<FontFamily>();
      this.cboFontFamily.ItemsSource = fontFamilies;
    }

    private void CheckBox_Checked_AutoWidth(object sender, RoutedEventArgs e)
    {
      if (DataContext is Pellalix.Engine.ReportDefinition.Presenters.InputPresenter)
      {
        var item = (DataContext as Pellalix.Engine.ReportDefinition.Presenters.InputPresenter);
        // Auto width is stored as the text "Auto" plus a stretched horizontal alignment. Auto
        // height below follows the same pattern on the vertical axis.
        item.Width = "Auto";
        item.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch.ToString();
      }
    }

    private void CheckBox_Checked_AutoHeight(object sender, RoutedEventArgs e)
    {
      if (DataContext is Pellalix.Engine.ReportDefinition.Presenters.InputPresenter)
      {
        var item = (DataContext as Pellalix.Engine.ReportDefinition.Presenters.InputPresenter);
        item.Height = "Auto";
        item.VerticalAlignment = System.Windows.VerticalAlignment.Stretch.ToString();
      }
    }

    /// <summary>
    /// Compares every string item with Equals, which is case-sensitive, so "arial" and "Arial"
    /// count as different. A missing value is added to fontFamilies, not to the given combo's
    /// source, and Items.Refresh is needed because a List gives no change notice.
    /// </summary>
    private void AddItemIfNeeeded(ComboBox comboBox, string value)
    {
      bool foundItem = false;
      foreach (var item in comboBox.ItemsSource)
      {
        if (item is string)
        {
          if ((item as string).Equals(value))
          {
            foundItem = true;
          }
        }
      }
      if (!foundItem)
      {
        this.fontFamilies.Add(value);
        comboBox.Items.Refresh();
      }
    }

    /// <summary>
    /// A selected string item is preferred. Otherwise the typed Text is used, so a font name
    /// missing from the list can still be entered. Blank or whitespace text returns early and
    /// leaves the presenter unchanged.
    /// </summary>
    private void cboFontFamily_LostFocus(object sender, RoutedEventArgs e)
    {
      if (!(sender is ComboBox))
      {
        return;
      }

      var text = string.Empty;
      if ((sender as ComboBox).SelectedValue != null && (sender as ComboBox).SelectedValue is string)
      {
        text = (sender as ComboBox).SelectedValue.ToString();
      }
      else
      {
        text = (sender as ComboBox).Text;
      }

      if (string.IsNullOrWhiteSpace(text))
      {
        return;
      }

      // The combo's own data context is used here, not the control's.
      if ((sender as ComboBox).DataContext is Pellalix.Engine.ReportDefinition.Presenters.InputPresenter)
      {
        ((sender as ComboBox).DataContext as Engine.ReportDefinition.Presenters.InputPresenter).FontFamily = text;
      }
      AddItemIfNeeeded((sender as ComboBox), text);
    }

    /// <summary>
    /// Adds the presenter's current font to the list, so an existing value that is not in the enum
    /// list can still be shown in the combo.
    /// </summary>
    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (this.DataContext is Pellalix.Engine.ReportDefinition.Presenters.InputPresenter)
      {
        AddItemIfNeeeded(this.cboFontFamily, (this.DataContext as Pellalix.Engine.ReportDefinition.Presenters.InputPresenter).FontFamily);
      }
    }
  }
}
