// Stand-in for Telerik UI for WPF, which no package registry serves: a docking pane, here a tab
// of its RadPaneGroup.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A pane of a RadPaneGroup. A tab never floats and is never unpinned, so CanFloat and
    /// IsPinned only keep what they are given.
    /// </summary>
    public class RadPane : TabItem
    {
        public bool CanFloat { get; set; }
        public bool IsPinned { get; set; }
    }
}
