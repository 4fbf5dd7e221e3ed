using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
    /// <summary>Shows a caption in the default language: each translation key [[…]] in it is
    /// replaced by that translation's default text.</summary>
    /// <seealso cref="T:System.Windows.Data.IValueConverter"/>
    public class TranslateConverter : IValueConverter
    {
        /// <summary>Converts a value. </summary>
        /// <param name="value">      The value produced by the binding source.</param>
        /// <param name="targetType"> The type of the binding target property.</param>
        /// <param name="parameter">  The converter parameter to use.</param>
        /// <param name="culture">    The culture to use in the converter.</param>
        /// <returns>The translated caption; a key without a translation or default text, and any
        /// value that is not a string, are returned unchanged.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = value as string;
            App app = Application.Current as App;
            if (string.IsNullOrEmpty(text) || app == null || app.MainShell == null)
                return value;

            // Translation IDs keep their brackets, e.g. "[[Title]]".
            return Regex.Replace(text, @"\[\[.*?\]\]", match =>
            {
                var translation = app.MainShell.TranslationHandler.Translations.FirstOrDefault(x => x.ID == match.Value);
                return translation == null || string.IsNullOrEmpty(translation.Description) ? match.Value : translation.Description;
            });
        }

        /// <summary>Converts a value. </summary>
        /// <param name="value">      The value that is produced by the binding target.</param>
        /// <param name="targetType"> The type to convert to.</param>
        /// <param name="parameter">  The converter parameter to use.</param>
        /// <param name="culture">    The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A translated caption cannot be turned back into its key.
            throw new NotSupportedException("This method should never be called");
        }
    }
}
