// Stand-in for Telerik UI for WPF, which no package registry serves: an item of a RadMenu or a
// RadContextMenu.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadMenuItem : MenuItem
    {
    }
}
