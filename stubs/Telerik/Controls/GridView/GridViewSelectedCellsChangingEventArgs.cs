// Stand-in for Telerik UI for WPF, which no package registry serves: the arguments of
// RadGridView.SelectedCellsChanging.
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewSelectedCellsChangingEventArgs : EventArgs
    {
        public GridViewSelectedCellsChangingEventArgs(IList<DataGridCellInfo> addedCells)
        {
            AddedCells = addedCells;
        }

        /// <summary>
        /// The cells the change selected.
        /// </summary>
        public IList<DataGridCellInfo> AddedCells { get; private set; }
    }
}
