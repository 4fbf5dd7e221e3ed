using System;
using System.Windows;
using System.Windows.Data;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>Gives FalseValue for false; for true the target keeps its own value.</summary>
    /// <seealso cref="T:System.Windows.Data.IValueConverter"/>
    public class BoolToObjectConverter : IValueConverter
    {
        public object FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is true ? DependencyProperty.UnsetValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way: the target value does not tell which bool it came from.
            throw new NotSupportedException("This method should never be called");
        }
    }
}
