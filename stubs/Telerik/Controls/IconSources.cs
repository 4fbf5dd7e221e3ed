// Stand-in for Telerik UI for WPF, which no package registry serves: the choice of the icon set
// Telerik's own controls draw.
namespace Telerik.Windows.Controls
{
    public enum IconsSet
    {
        NoAnimationSVGMaterial
    }

    public static class IconSources
    {
        /// <summary>
        /// The stand-in's controls draw no icons of their own, so there is no set to change.
        /// </summary>
        public static void ChangeIconsSet(IconsSet iconsSet)
        {
        }
    }
}
