/*
 * Stores whether a forced sub-cube is on, the hierarchy it restricts, and two set expressions: one
 * for queries with a value filter and one for queries without. Each setter raises PropertyChanged
 * only on a real change. The flag and the hierarchy are written as XML attributes and the two
 * expressions as child elements.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// Saved settings of a report's forced sub-cube: when enabled, the MDX FROM clause selects the
    /// given set on the hierarchy instead of the plain cube (see Query.State.ForcedSubCube).
    /// </summary>
    public class ForcedSubCubeProperties : INotifyPropertyChanged
    {
        /// <summary>
        /// Off by default, and the strings start empty rather than null, so XML that lacks these
        /// values loads with the feature disabled and empty expressions.
        /// </summary>
        private bool _enabled;
        private string _hierarchy = string.Empty;
        private string _setExpressionWithValueFilter = string.Empty;
        private string _setExpressionWithoutValueFilter = string.Empty;

        public ForcedSubCubeProperties()
        {
        }

        [XmlAttribute("Enabled")]
        public bool Enabled
        {
            get { return _enabled; }
            set { if (_enabled != value) { _enabled = value; RaisePropertyChanged("Enabled"); } }
        }

        [XmlAttribute("Hierarchy")]
        public string Hierarchy
        {
            get { return _hierarchy; }
            set { if (_hierarchy != value) { _hierarchy = value; RaisePropertyChanged("Hierarchy"); } }
        }

        /// <summary>
        /// The set used when a value (measure) filter is applied.
        /// </summary>
        [XmlElement("SetExpressionWithValueFilter")]
        public string SetExpressionWithValueFilter
        {
            get { return _setExpressionWithValueFilter; }
            set { if (_setExpressionWithValueFilter != value) { _setExpressionWithValueFilter = value; RaisePropertyChanged("SetExpressionWithValueFilter"); } }
        }

        /// <summary>
        /// Neither expression is checked or chosen here; both are stored as given.
        /// </summary>
        [XmlElement("SetExpressionWithoutValueFilter")]
        public string SetExpressionWithoutValueFilter
        {
            get { return _setExpressionWithoutValueFilter; }
            set { if (_setExpressionWithoutValueFilter != value) { _setExpressionWithoutValueFilter = value; RaisePropertyChanged("SetExpressionWithoutValueFilter"); } }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                // Invoke is called only when a handler is attached.
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
