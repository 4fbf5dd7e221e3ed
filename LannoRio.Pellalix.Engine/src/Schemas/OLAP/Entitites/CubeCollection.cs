using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites
{
    /// <summary>
    /// Group node under a Cube (measures, KPIs, a dimension). Subclasses give its Members from
    /// Parent once expanded.
    /// </summary>
    public class CubeCollection : INotifyPropertyChanged
    {
        private bool _isExpanded;

        private string _imageKey;

        public Cube Parent { get; set; }

        public string Caption { get; set; }

        public virtual bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                    // Only expanding raises Members, so bindings re-read it and replace the
                    // placeholder with real children.
                    if (_isExpanded)
                    {
                        RaisePropertyChanged("Members");
                    }
                }
            }
        }

        public string ImageKey
        {
            get
            {
                if (_imageKey == null)
                {
                    // Defaults to the runtime type name, e.g. "KpiCollection".
                    _imageKey = GetType().Name;
                }
                return _imageKey;
            }
            set
            {
                if (_imageKey != value)
                {
                    _imageKey = value;
                }
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
