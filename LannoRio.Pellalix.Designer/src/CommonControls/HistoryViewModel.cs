using LannoRio.Pellalix.Engine.General;
using Pellalix.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// The stored revisions of one element, for HistoryControl. Cleanup and its candidates come from
    /// the current provider's history cleanup for the element type.
    /// </summary>
    public class HistoryViewModel
    {
        public HistoryViewModel(List<History> history)
        {
            Items = new ObservableCollection<History>(history);
        }

        public ObservableCollection<History> Items { get; private set; }

        /// <summary>
        /// Deletes the revisions the provider's cleanup rule selects for this element type.
        /// </summary>
        public void CleanupHistory(PellalixEntityType elementType)
        {
            (Application.Current as App).MainShell.CurrentProvider.CleanupHistoryForElement(elementType);
        }

        /// <summary>
        /// Marks the listed revisions that a cleanup would delete.
        /// </summary>
        public void SetDeleteCandidates(PellalixEntityType elementType)
        {
            var candidates = (Application.Current as App).MainShell.CurrentProvider.GetCleanupCandidates(elementType);
            foreach (var item in Items)
            {
                item.DeleteCandidate = candidates.Any(x => x.Item1 == item.Id && x.Item2 == item.RevisionDate);
            }
        }

        public void ResetDeleteCandidates()
        {
            foreach (var item in Items)
            {
                item.DeleteCandidate = false;
            }
        }
    }
}
