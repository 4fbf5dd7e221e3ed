// Stand-in for Telerik UI for WPF, which no package registry serves: the fonts registered for the
// document layout. The stand-in's editor uses WPF's fonts, so registering only records the family.
using System.Windows.Media;

namespace Telerik.Windows.Documents.Layout
{
    public static class FontManager
    {
        private static readonly HashSet<string> registeredFamilies = new HashSet<string>();

        public static bool HasRegisteredFontFamily(FontFamily fontFamily)
        {
            return registeredFamilies.Contains(fontFamily.Source);
        }

        public static void RegisterFont(FontFamily fontFamily)
        {
            registeredFamilies.Add(fontFamily.Source);
        }
    }
}
