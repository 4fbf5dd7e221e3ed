/*
 * Returns true unless the value is a string equal to the date picker filter ID constant, so null
 * and non-string values count as not a date picker.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
  public class FilterIsNotDatePicker : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
	    string contents;
	    try
	    {
		    // A non-string value throws InvalidCastException here, which is caught and turned into
		    // true.
		    contents = (string)value;
	    }
	    catch (NullReferenceException)
	    {
		    return true;
	    }
	    catch (InvalidCastException)
	    {
		    return true;
	    }

	    if (contents == null)
		    return true;
	    return (false == contents.Equals(global::Pellalix.Common.GlobalConstants.DATE_PICKER_FILTER_ID));
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException("This method should never be called");
    }
  }
}
