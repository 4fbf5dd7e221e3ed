/*
 * Carries an observable collection of applied filter items and a ServiceError slot; the collection
 * starts null.
 */
using System;
using System.Collections.ObjectModel;

namespace LannoRio.Engine.ServiceEventArgs
{
    public class ResolveSqlKeysEventArgs : EventArgs
    {
        public ObservableCollection<LannoRio.Pellalix.Engine.Query.State.AppliedFilterItem> AppliedFilterItems { get; set; }

        public ServiceError ServiceError { get; set; }
    }
}
