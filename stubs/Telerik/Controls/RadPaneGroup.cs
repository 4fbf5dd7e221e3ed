// Stand-in for Telerik UI for WPF, which no package registry serves: a group of docking panes,
// here a tab control whose tabs are the panes.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Holds RadPanes as its items; the selected tab is the selected pane. Hiding or showing all
    /// panes hides or shows the whole group.
    /// </summary>
    public class RadPaneGroup : TabControl
    {
        public RadPane SelectedPane
        {
            get { return SelectedItem as RadPane; }
        }

        /// <summary>
        /// Raised when the group's own selected pane changes. The tab control's SelectionChanged
        /// is a bubbling routed event, which every ComboBox, list or tab inside a pane raises too.
        /// </summary>
        public new event SelectionChangedEventHandler SelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectionChanged?.Invoke(this, e);
        }

        public void RemovePane(RadPane pane)
        {
            Items.Remove(pane);
        }

        public void HideAllPanes()
        {
            Visibility = Visibility.Collapsed;
        }

        public void ShowAllPanes()
        {
            Visibility = Visibility.Visible;
        }
    }
}
