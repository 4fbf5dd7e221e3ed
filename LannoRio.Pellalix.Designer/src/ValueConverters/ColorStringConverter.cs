using System;
using System.Linq;
using System.Windows.Data;
using LannoRio.Pellalix.Engine;
using LannoRio.Pellalix.Engine.General;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
    /// <summary>A color string converter.</summary>
    /// <seealso cref="T:System.Windows.Data.IValueConverter"/>
    public class ColorStringConverter : IValueConverter
    {
        /// <summary>Converts a value. </summary>
        /// <param name="value">      The value produced by the binding source.</param>
        /// <param name="targetType"> The type of the binding target property.</param>
        /// <param name="parameter">  The converter parameter to use.</param>
        /// <param name="culture">    The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-string input gives null rather than passing the value through, unlike the
            // fallback at the end.
            if (value == null || !(value is string))
                return null;

            string color = value as string;

            // A system-colour reference has the form "[[id]]", for example "[[12]]" refers to the
            // system colour with ColorID 12.
            if (color.StartsWith("[["))
            {
                // Get systemcolors
                System.Collections.Generic.List<SystemColor> systemColors = (System.Windows.Application.Current as App).MainShell.SystemColors.ToList();

                if (systemColors != null)
                {
                    short colorId;
                    // Both bracket pairs are stripped wherever they occur, and the remainder must
                    // fit a short; non-numeric or out-of-range ids fall through and the raw string
                    // is returned.
                    if (short.TryParse(color.Replace("[[", "").Replace("]]", ""), out colorId))
                    {
                        // If several system colours share an id, the first in list order wins; no
                        // match leaves the raw string.
                        SystemColor c = systemColors.Where(p => p.ColorID == colorId).FirstOrDefault();

                        if (c != null)
                        {
                            SystemColor sysColor = c;
                            if (sysColor != null)
                            { 
                                return sysColor.Description;
                            }
                        }
                    }
                }
            }

            // Plain colour strings, and references that cannot be resolved, are shown unchanged.
            return value;
        }

        /// <summary>Converts a value. </summary>
        /// <param name="value">      The value that is produced by the binding target.</param>
        /// <param name="targetType"> The type to convert to.</param>
        /// <param name="parameter">  The converter parameter to use.</param>
        /// <param name="culture">    The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the description is displayed, so the conversion is one-way.
            throw new NotSupportedException("This method should never be called");
        }
    }
}
