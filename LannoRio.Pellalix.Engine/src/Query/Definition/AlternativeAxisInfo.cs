/*
 * Holds the ID, name and caption of an alternative axis, plus a disabled flag, as an object that
 * UI bindings can observe. The three string setters store the value and raise PropertyChanged with
 * the property's own name, but only when the new value differs from the stored one, so assigning
 * the same value again notifies no one.
 */
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.Query.Definition {
    public class AlternativeAxisInfo : INotifyPropertyChanged {
        private string axisID;
        private string axisName;
        private string axisCaption;
        private bool disabled = false;

        public string AxisID {
            get { return axisID; }
            set {
                // String != compares by value, and null differs from the empty string, so changing
                // null to "" still raises a notification.
                if (axisID != value) {
                    axisID = value;
                    this.RaisePropertyChanged("AxisID");
                }
            }
        }

        public string AxisName {
            get { return axisName; }
            set {
                if (axisName != value) {
                    axisName = value;
                    this.RaisePropertyChanged("AxisName");
                }
            }
        }
        public string AxisCaption {
            get { return axisCaption; }
            set {
                if (axisCaption != value) {
                    axisCaption = value;
                    this.RaisePropertyChanged("AxisCaption");
                }
            }
        }

        public bool Disabled {
            get { return disabled; }
            set {
                if (disabled != value) {
                    disabled = value;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            // With no subscribers the event field is null, and invoking it then would throw a
            // NullReferenceException.
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
