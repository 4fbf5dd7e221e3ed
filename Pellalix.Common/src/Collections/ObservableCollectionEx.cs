/*
 * Extends the observable collection so that a property change on any contained item is raised
 * again as the collection's own PropertyChanged, which is made public. Every add, remove, replace
 * or move passes through OnCollectionChanged, which detaches the handler from outgoing items and
 * attaches it to incoming ones before notifying listeners. Clear goes through ClearItems instead,
 * which detaches from every current item first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Pellalix.Common.Collections
{
    [Serializable()]
    public class ObservableCollectionEx<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        /// <summary>
        /// ObservableCollection keeps PropertyChanged protected; this makes it public so callers can
        /// subscribe from outside. Handlers go to the same event the base raises.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged { add => base.PropertyChanged += value; remove => base.PropertyChanged -= value; }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {            
            // Unsubscribe runs before Subscribe so that a Move, whose old and new item lists hold
            // the same item, leaves that item with exactly one handler rather than none.
            Unsubscribe(e.OldItems);
            Subscribe(e.NewItems);
            base.OnCollectionChanged(e);
        }
        protected override void ClearItems()
        {
            // The Reset raised by Clear carries no old items, so handlers must be removed here
            // while the items are still in the collection; otherwise cleared items would keep
            // raising events through this collection.
            foreach (T item in this)
            {
                if (item != null)
                {
                    item.PropertyChanged -= ContainedElementChanged;
                }
            }
            base.ClearItems();
        }

        private void Subscribe(System.Collections.IList iList)
        {
            if (iList != null)
            {
                foreach (T item in iList)
                {
                    if (item != null)
                    {
                        item.PropertyChanged += new PropertyChangedEventHandler(ContainedElementChanged);
                    }
                }
            }
        }
        private void Unsubscribe(System.Collections.IList iList)
        {
            if (iList != null)
            {
                foreach (T item in iList)
                {
                    if (item != null)
                    {
                        item.PropertyChanged -= ContainedElementChanged;
                    }
                }
            }
        }

        private void ContainedElementChanged(object sender, PropertyChangedEventArgs e)
        {
            // The item's event args are passed on unchanged, so listeners see the item's property
            // name but not which item raised it.
            OnPropertyChanged(e);
        }
    }
}
