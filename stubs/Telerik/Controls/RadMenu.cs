// Stand-in for Telerik UI for WPF, which no package registry serves: a menu bar.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadMenu : Menu
    {
    }
}
