/*
 * Decides whether a filter is listed as a dependent filter of any association: Visible when its ID
 * appears in some association's comma-separated DependentFilterID, otherwise Collapsed.
 */
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
  public class FilterAssociationsToDependentFilterConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Expects exactly two values, the association collection and the filter ID string; anything
      // else gives Collapsed.
      if (values.Length != 2)
        return Visibility.Collapsed;
      var filterAssociationItems = values[0] as global::Pellalix.Common.Collections.ObservableCollectionEx<FilterAssociation>;
      if (filterAssociationItems == null)
        return Visibility.Collapsed;

      var filteredId = values[1] as string;
      if (string.IsNullOrWhiteSpace(filteredId))
        return Visibility.Collapsed;

      foreach (var filterAssociation in filterAssociationItems.Where(x => !string.IsNullOrWhiteSpace(x.DependentFilterID)))
      {
        // Entries are trimmed and compared exactly, so "A, B" matches the ID "B" but not "b", and
        // the first hit returns Visible.
        var associations = filterAssociation.DependentFilterID.Split(",").Select(x => x.Trim()).ToList();
        if (associations.Contains(filteredId))
          return Visibility.Visible;
      }
      return Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException("This method should never be called");
    }
  }
}
