/*
 * Builds a sentence naming every filter association whose comma-separated DependentFilterID
 * contains the given filter ID, such as "This Filter is a Dependent filter for A, B and C". Bad
 * input returns Visibility.Collapsed instead of text.
 */
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
  public class FilterAssociationsToDependentFilterParentConverter : IMultiValueConverter
  {
    private const string InitialText = "This Filter is a Dependent filter for ";

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if (values.Length != 2)
        return Visibility.Collapsed;
      var filterAssociationItems = values[0] as global::Pellalix.Common.Collections.ObservableCollectionEx<FilterAssociation>;
      if (filterAssociationItems == null)
        return Visibility.Collapsed;

      var filteredId = values[1] as string;
      if (string.IsNullOrWhiteSpace(filteredId))
        return Visibility.Collapsed;

      // Matches are collected first so the joining loop knows the total count and can place " and
      // " before the last name.
      List<FilterAssociation> filterAssociations = new List<FilterAssociation>();
      foreach (var filterAssociation in filterAssociationItems.Where(x => !string.IsNullOrWhiteSpace(x.DependentFilterID)))
      {
        var associations = filterAssociation.DependentFilterID.Split(",").Select(x => x.Trim()).ToList();
        if (associations.Contains(filteredId))
        {
          filterAssociations.Add(filterAssociation);
        }
      }

      StringBuilder text = new StringBuilder(InitialText);
      var index = 0;
      foreach (var filterAssociation in filterAssociations)
      {
        // Traced for the names A, B and C: A gets no separator because nothing follows the prefix
        // yet, B at index 1 gets ", ", and C at the last index gets " and ".
        if (text.Length > InitialText.Length)
        {
          if (index == filterAssociations.Count() - 1)
            text.Append(" and ");
          else
            text.Append(", ");
        }
        text.Append(filterAssociation.Name);
        index++;
      }

      // With no matches only the prefix text is returned.
      return text.ToString();
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException("This method should never be called");
    }
  }
}
