using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// Shows an HTML template; the report keeps its own copy of the template.
    /// </summary>
    public class TemplatePresenter : BasePresenter
    {
        private string _borderColor = string.Empty;
        private HtmlTemplate _htmlTemplate;

        public TemplatePresenter()
        {
            Caption = "Template";
            PresenterType = PresenterType.TemplatePresenter;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.TemplatePresenter;
        }

        [XmlAttribute("BorderColor")]
        public string BorderColor
        {
            get { return _borderColor; }
            set
            {
                if (_borderColor != value)
                {
                    _borderColor = value;
                    RaisePropertyChanged("BorderColor");
                }
            }
        }

        /// <summary>
        /// The report's own copy of the HTML template.
        /// </summary>
        [XmlElement("HtmlTemplate")]
        public HtmlTemplate HtmlTemplate
        {
            get { return _htmlTemplate; }
            set
            {
                if (_htmlTemplate != value)
                {
                    _htmlTemplate = value;
                    if (_htmlTemplate != null)
                    {
                        _htmlTemplate.PropertyChanged += _htmlTemplate_PropertyChanged;
                    }
                    RaisePropertyChanged("HtmlTemplate");
                }
            }
        }

        private void _htmlTemplate_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("HtmlTemplate");
        }

        public override object Copy()
        {
            // Round-trips through XML, so only serialized members reach the copy; a new ID keeps
            // it apart from the source.
            var copy = StringFunctions.Deserialize<TemplatePresenter>(StringFunctions.Serialize<TemplatePresenter>(this, null), null);
            copy.ID = Guid.NewGuid().ToString();
            return copy;
        }
    }
}
