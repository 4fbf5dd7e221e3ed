/*
 * Reports as a bool whether an ObservableCollectionEx of DynamicProperty holds a property named by
 * the string parameter; a value of another type or a blank parameter gives false.
 */
using System;
using System.Windows.Data;
using LannoRio.Pellalix.Engine.General;
using Pellalix.Common.Collections;
using System.Linq;
using System.Globalization;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
  public class DynamicPropertyExistsConverter : IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture)
    {
      if( false == value is ObservableCollectionEx<DynamicProperty>)
        return false;
      if(string.IsNullOrWhiteSpace( parameter as string))
        return false;
      // The name match is exact and case-sensitive, and two matching properties make
      // SingleOrDefault throw instead of returning true.
      return (value as ObservableCollectionEx<LannoRio.Pellalix.Engine.General.DynamicProperty>).SingleOrDefault( x => x.Name == parameter as string) != null;
    }
    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException( "This method should never be called");
    }
  }
}
