/*
 * Turns an icon class string such as "fas fa-house" into the character value and font family used
 * to draw it. NameToUnicodeString strips the style prefix through
 * StripPrefixAndAddUnderscoreForSpecialNames, turns the rest into identifier form, and looks it up
 * by reflection among the public fields of AllIcons_V5, then AllIcons_V6. NameToFontFamily maps
 * the same prefixes to a font file reference. Both public methods catch every exception and return
 * an empty string when nothing matches.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Pellalix.Common.Utilities
{
    public partial class FontawesomeHelper
    {
        #region variables

        /// <summary>
        /// Style prefixes in short and long form. Both forms of a style pick the same font in
        /// NameToFontFamily.
        /// </summary>
        private const string PrefixSolidV5 = "fas";

        private const string PrefixRegularV5 = "far";

        private const string PrefixLightV5 = "fal";

        private const string PrefixBrandsV5 = "fab";

        private const string PrefixSolidV6 = "fa-solid";

        private const string PrefixRegularV6 = "fa-regular";

        private const string PrefixLightV6 = "fa-light";

        private const string PrefixBrandsV6 = "fa-brands";

        #endregion

        #region statics

        public static string NameToUnicodeString(string name)
        {
            try
            {
                var nameWithoutPrefix = StripPrefixAndAddUnderscoreForSpecialNames(name);
                // Null means no known prefix matched.
                if (nameWithoutPrefix == null)
                    return string.Empty;

                // 1.1. Format ("-" to "_"). Compatible with FA v5
                nameWithoutPrefix = nameWithoutPrefix.Replace("-", "_");

                var TI = new CultureInfo("en-US", false).TextInfo;

                FieldInfo[] fieldInfos = null;

                // 2. Search in Font Awesome FIVE
                fieldInfos = typeof(AllIcons_V5).GetFields();
                if (fieldInfos == null)
                    return string.Empty;

                // A field name must equal the converted name exactly. For example, "fas
                // fa-arrow-up" becomes "arrow_up".
                FieldInfo result = fieldInfos.SingleOrDefault(x => x.Name == nameWithoutPrefix);
                if (result != default)
                {
                    // The null target reads a static or constant field.
                    return result.GetValue(null).ToString();
                }

                // 3. Search in Font Awesome SIX
                fieldInfos = typeof(AllIcons_V6).GetFields();
                if (fieldInfos == null)
                    return string.Empty;

                result = fieldInfos.SingleOrDefault(x => x.Name == nameWithoutPrefix.ToString());
                if (result != default)
                {
                    return result.GetValue(null).ToString();
                }
            }
            catch (Exception)
            {

            }

            // Reached on no match or on any exception, such as a null name or a name that is only
            // a prefix.
            return string.Empty;
        }

        public static string NameToFontFamily(string name)
        {
            try
            {
                // Prefixes are tested in the order solid, regular, light, brands. Each result is a
                // font file path followed by '#' and the family name. A null name throws here and
                // ends up at the empty result.
                if (name.StartsWith(PrefixSolidV5) || name.StartsWith(PrefixSolidV6))
                {
                    return "/Fonts/Font Awesome 6 Pro-Solid-900.otf#Font Awesome 6 Pro Solid";
                }
                else if (name.StartsWith(PrefixRegularV5) || name.StartsWith(PrefixRegularV6))
                {
                    return "/Fonts/Font Awesome 6 Pro-Regular-400.otf#Font Awesome 6 Pro Regular";
                }
                else if (name.StartsWith(PrefixLightV5) || name.StartsWith(PrefixLightV6))
                {
                    return "/Fonts/Font Awesome 6 Pro-Light-300.otf#Font Awesome 6 Pro Light";
                }
                else if (name.StartsWith(PrefixBrandsV5) || name.StartsWith(PrefixBrandsV6))
                {
                    return "/Fonts/Font Awesome 6 Brands-Regular-400.otf#Font Awesome 6 Brands Regular";
                }
            }
            catch (Exception)
            {

            }

            // Returned when no prefix matches.
            return string.Empty;
        }

        private static string StripPrefixAndAddUnderscoreForSpecialNames(string name)
        {
            string nameWithoutPrefix = null;
            // The extra 4 skips a space and "fa-". "fas fa-house" has 7 characters before "house"
            // (3 + 4), and "fa-solid fa-house" has 12 (8 + 4). A name with a prefix but fewer
            // characters than that throws ArgumentOutOfRangeException, which NameToUnicodeString
            // catches.
            if (name.StartsWith(PrefixSolidV5))
            {
                nameWithoutPrefix = name.Substring(PrefixSolidV5.Length + 4);
            }
            else if (name.StartsWith(PrefixRegularV5))
            {
                nameWithoutPrefix = name.Substring(PrefixRegularV5.Length + 4);
            }
            else if (name.StartsWith(PrefixLightV5))
            {
                nameWithoutPrefix = name.Substring(PrefixLightV5.Length + 4);
            }
            else if (name.StartsWith(PrefixBrandsV5))
            {
                nameWithoutPrefix = name.Substring(PrefixBrandsV5.Length + 4);
            }
            else if (name.StartsWith(PrefixSolidV6))
            {
                nameWithoutPrefix = name.Substring(PrefixSolidV6.Length + 4);
            }
            else if (name.StartsWith(PrefixRegularV6))
            {
                nameWithoutPrefix = name.Substring(PrefixRegularV6.Length + 4);
            }
            else if (name.StartsWith(PrefixLightV6))
            {
                nameWithoutPrefix = name.Substring(PrefixLightV6.Length + 4);
            }
            else if (name.StartsWith(PrefixBrandsV6))
            {
                nameWithoutPrefix = name.Substring(PrefixBrandsV6.Length + 4);
            }

            // Null when no prefix matched, or empty when nothing follows the prefix.
            if (string.IsNullOrEmpty(nameWithoutPrefix))
                return nameWithoutPrefix;

            // 1 add prefix "_" if it starts with number or is a reserved keyword
            if (char.IsDigit(nameWithoutPrefix[0]) || nameWithoutPrefix == "lock")
            {
                // C# identifiers cannot begin with a digit and lock is a keyword, so these names
                // are matched with a leading underscore. For example, "fas fa-1" gives "_1".
                return "_" + nameWithoutPrefix;
            }

            return nameWithoutPrefix;
        }

        #endregion
    }
}
