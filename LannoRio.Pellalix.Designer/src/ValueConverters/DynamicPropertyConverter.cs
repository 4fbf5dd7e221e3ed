/*
 * Picks from an ObservableCollectionEx of DynamicProperty the one whose Name equals the string
 * parameter, and gives null when the value is another type, the parameter is blank or nothing
 * matches.
 */
using System;
using System.Windows.Data;
using LannoRio.Pellalix.Engine.General;
using Pellalix.Common.Collections;
using System.Linq;
using System.Globalization;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
  public class DynamicPropertyConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (false == value is ObservableCollectionEx<DynamicProperty>)
        return null;
      if (string.IsNullOrWhiteSpace(parameter as string))
        return null;
      // SingleOrDefault throws if two properties share that name.
      return (value as ObservableCollectionEx<DynamicProperty>).SingleOrDefault(x => x.Name == parameter as string);
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException("This method should never be called");
    }
  }
}
