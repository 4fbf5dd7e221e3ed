/*
 * Joins the ValidationError entries of a read-only collection, such as a binding's error list,
 * into one message with each error's content on its own line.
 */
using System;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Text;
using System.Linq;
using System.Globalization;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
  public class ErrorsToMessageConverter : IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Other values give an empty string, errors without content are skipped, and each line ends
      // with a newline, the last one included.
      StringBuilder lines = new StringBuilder();
      var errors = value as ReadOnlyCollection<ValidationError>;
      if( errors != null)
        foreach(var error in errors.Where( e => e.ErrorContent != null))
          lines.AppendLine( error.ErrorContent.ToString());
      return lines.ToString();
    }
    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException( "This method should never be called");
    }
  }
}
