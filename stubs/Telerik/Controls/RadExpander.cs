// Stand-in for Telerik UI for WPF, which no package registry serves: an expander.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadExpander : Expander
    {
    }
}
