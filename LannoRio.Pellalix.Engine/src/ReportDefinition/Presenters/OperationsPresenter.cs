/*
 * Defines an operations presenter whose selection is held as two comma-joined strings; the
 * constructor fills the base presenter's defaults and each string setter raises a property-changed
 * notification only on a real change.
 */
using System.Xml.Serialization;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// Operations content, chosen by tags and template types.
    /// </summary>
    public class OperationsPresenter : BasePresenter
    {
        private string _tags = string.Empty;
        private string _templateTypes = string.Empty;

        /// <summary>
        /// XmlSerializer runs this parameterless constructor before applying stored attributes, so
        /// these values are only defaults that a loaded report overrides.
        /// </summary>
        public OperationsPresenter()
        {
            Caption = "Operations";
            PresenterType = PresenterType.Operations;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.OperationsPresenter;
        }

        /// <summary>
        /// The selected tags, separated by ", ".
        /// </summary>
        [XmlAttribute("Tags")]
        public string Tags
        {
            get { return _tags; }
            set
            {
                // The comparison is on the whole string, so reordering the same tags, e.g. "a, b"
                // to "b, a", still counts as a change and notifies.
                if (_tags != value)
                {
                    _tags = value;
                    RaisePropertyChanged("Tags");
                }
            }
        }

        /// <summary>
        /// The selected OperationsTemplateType values as numbers, separated by ", ".
        /// </summary>
        [XmlAttribute("TemplateTypes")]
        public string TemplateTypes
        {
            get { return _templateTypes; }
            set
            {
                if (_templateTypes != value)
                {
                    _templateTypes = value;
                    RaisePropertyChanged("TemplateTypes");
                }
            }
        }
    }
}
