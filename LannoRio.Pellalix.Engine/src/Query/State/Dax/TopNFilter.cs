using System;
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    /// <summary>
    /// Keeps only the top (or bottom) TopN members of a row column, ranked by a value; BuildTopNFilter
    /// writes it as TOPN(...).
    /// </summary>
    [Serializable()]
    public class TopNFilter : INotifyPropertyChanged
    {
        private TopNFilterType filterType = TopNFilterType.TOP;

        public TopNFilterType FilterType
        {
            get { return filterType; }
            set
            {
                if (filterType != value)
                {
                    filterType = value;
                    RaisePropertyChanged("FilterType");
                }
            }
        }

        private int topN;

        public int TopN
        {
            get { return topN; }
            set
            {
                if (topN != value)
                {
                    topN = value;
                    RaisePropertyChanged("TopN");
                }
            }
        }

        private string basedOnValue;

        /// <summary>
        /// The DAX expression the members are ranked by, e.g. a measure's DaxName.
        /// </summary>
        public string BasedOnValue
        {
            get { return basedOnValue; }
            set
            {
                if (basedOnValue != value)
                {
                    basedOnValue = value;
                    RaisePropertyChanged("BasedOnValue");
                }
            }
        }

        private bool useLastSortedBy;

        /// <summary>
        /// Ranks by the value the result is currently ordered by, when there is one, instead of
        /// BasedOnValue.
        /// </summary>
        public bool UseLastSortedBy
        {
            get { return useLastSortedBy; }
            set
            {
                if (useLastSortedBy != value)
                {
                    useLastSortedBy = value;
                    RaisePropertyChanged("UseLastSortedBy");
                }
            }
        }

        public TopNFilter()
        {
        }

        /// <summary>
        /// Shallow copy: subscribed handlers are copied along with the values.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone() as TopNFilter;
        }

        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
