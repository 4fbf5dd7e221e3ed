/*
 * Scales a fraction to a percentage for display and back, so 0.25 shows as 25 and 25 converts back
 * to 0.25.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
  public class DoublePercentageConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Null or any non-double value gives false in both directions.
      if (value == null || false == value is double)
        return false;
      return ((double)value) * 100;
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null || false == value is double)
        return false;
      return ((double)value) / 100;
    }
  }
}
