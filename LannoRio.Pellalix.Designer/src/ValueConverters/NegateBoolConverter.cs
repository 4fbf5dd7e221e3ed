using System;
using System.Windows.Data;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
    /// <summary>Negates a bool, both ways, e.g. to bind the "fixed" radio button to a "dynamic" flag.</summary>
    /// <seealso cref="T:System.Windows.Data.IValueConverter"/>
    public class NegateBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
