// Stand-in for Telerik UI for WPF, which no package registry serves: a combo box that can also
// tick several items.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A WPF combo box. With AllowMultipleSelection a click on an item ticks it, or unticks it if
    /// it was ticked, instead of selecting it; the box then shows the ticked items separated by
    /// ", ". SelectedItems holds the ticked items, and each change to it raises SelectionChanged.
    /// </summary>
    public class RadComboBox : ComboBox
    {
        private readonly ObservableCollection<object> selectedItems = new ObservableCollection<object>();
        private object[] ticked = new object[0];
        private bool allowMultipleSelection;

        public RadComboBox()
        {
            selectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        }

        public bool AllowMultipleSelection
        {
            get { return allowMultipleSelection; }
            set
            {
                allowMultipleSelection = value;
                // The box shows the ticked items as read-only text.
                IsEditable = value;
                IsReadOnly = value;
                IsTextSearchEnabled = !value;
            }
        }

        public IList SelectedItems
        {
            get { return selectedItems; }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (AllowMultipleSelection && ContainerFromElement((System.Windows.DependencyObject)e.OriginalSource) is ComboBoxItem container)
            {
                object item = ItemContainerGenerator.ItemFromContainer(container);
                if (!selectedItems.Remove(item))
                {
                    selectedItems.Add(item);
                }

                // Handled, so the item is not selected and the drop-down stays open.
                e.Handled = true;
            }

            base.OnPreviewMouseLeftButtonUp(e);
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            object[] now = selectedItems.ToArray();
            var removed = ticked.Except(now).ToList();
            var added = now.Except(ticked).ToList();
            ticked = now;

            if (AllowMultipleSelection)
            {
                Text = string.Join(", ", now);
            }

            RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
        }
    }
}
