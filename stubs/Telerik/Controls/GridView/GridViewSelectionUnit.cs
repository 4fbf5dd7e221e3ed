// Stand-in for Telerik UI for WPF, which no package registry serves: what a click in a
// RadGridView selects.
namespace Telerik.Windows.Controls.GridView
{
    public enum GridViewSelectionUnit
    {
        FullRow,
        Cell
    }
}
