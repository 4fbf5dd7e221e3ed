using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace Pellalix.Common
{
    /// <summary>
    /// General helpers shared by the engine, the export and the designer.
    /// </summary>
    public static class Functions
    {
        /// <summary>
        /// Copies the sequence into a new list, which the caller may extend.
        /// </summary>
        public static List<T> ToListEx<T>(this IEnumerable<T> source)
        {
            return new List<T>(source);
        }

        /// <summary>
        /// Copies the sequence into a new ObservableCollection.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        /// <summary>
        /// The exception's message followed by the messages of its inner exceptions.
        /// </summary>
        public static string GetExceptionMessage(this Exception ex)
        {
            StringBuilder message = new StringBuilder(ex.Message);
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                message.Append(Environment.NewLine).Append(inner.Message);
            return message.ToString();
        }

        /// <summary>
        /// Rewinds the stream and reads all of it as text.
        /// </summary>
        public static string GetStringFromMemoryStream(Stream stream)
        {
            stream.Position = 0;
            StreamReader reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }

        /// <summary>
        /// Turns a colour with red in the low byte, then green and blue (as Analysis Services gives
        /// FORE_COLOR and BACK_COLOR), into an opaque ARGB hex string: 255 gives "FFFF0000".
        /// </summary>
        public static string ConvertLongToRGBColorString(long value)
        {
            byte r = (byte)(value % 256);
            byte g = (byte)((value / 256) % 256);
            byte b = (byte)((value / 256 / 256) % 256);
            return "FF" + BitConverter.ToString(new[] { r, g, b }).Replace("-", string.Empty);
        }
    }
}
