// Stand-in for Telerik UI for WPF, which no package registry serves: a data grid.
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A WPF data grid whose SelectionUnit and SelectionMode take Telerik's and WPF's list-box
    /// values and set the data grid's own. SelectedCellsChanging is raised after each change of
    /// the selected cells.
    /// </summary>
    public class RadGridView : DataGrid
    {
        public event EventHandler<GridViewSelectedCellsChangingEventArgs> SelectedCellsChanging;

        public new GridViewSelectionUnit SelectionUnit
        {
            get { return base.SelectionUnit == DataGridSelectionUnit.Cell ? GridViewSelectionUnit.Cell : GridViewSelectionUnit.FullRow; }
            set { base.SelectionUnit = value == GridViewSelectionUnit.Cell ? DataGridSelectionUnit.Cell : DataGridSelectionUnit.FullRow; }
        }

        public new System.Windows.Controls.SelectionMode SelectionMode
        {
            get { return base.SelectionMode == DataGridSelectionMode.Single ? System.Windows.Controls.SelectionMode.Single : System.Windows.Controls.SelectionMode.Extended; }
            set { base.SelectionMode = value == System.Windows.Controls.SelectionMode.Single ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended; }
        }

        protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
        {
            base.OnSelectedCellsChanged(e);
            SelectedCellsChanging?.Invoke(this, new GridViewSelectedCellsChangingEventArgs(e.AddedCells));
        }
    }
}
