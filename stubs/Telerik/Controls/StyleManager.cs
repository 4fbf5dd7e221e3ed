// Stand-in for Telerik UI for WPF, which no package registry serves: the attached theme of a
// control. The stand-in has no themes, so the theme is kept and nothing else.
using System.Windows;

namespace Telerik.Windows.Controls
{
    public static class StyleManager
    {
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.RegisterAttached(
            "Theme", typeof(string), typeof(StyleManager), new PropertyMetadata(null));

        public static string GetTheme(DependencyObject element)
        {
            return (string)element.GetValue(ThemeProperty);
        }

        public static void SetTheme(DependencyObject element, string value)
        {
            element.SetValue(ThemeProperty, value);
        }
    }
}
