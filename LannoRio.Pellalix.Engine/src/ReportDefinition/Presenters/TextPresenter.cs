using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A text: a static text, a report property or a value of the query result (see
    /// CommonFunctions.ResolveTextContents), shown in a text style.
    /// </summary>
    public class TextPresenter : BasePresenter
    {
        private ReportPropertyElement _propertyElement = ReportPropertyElement.Default;
        private string _staticText = string.Empty;
        private string _textStyle = string.Empty;
        private ResultSlice _valueSection;

        public TextPresenter()
        {
            Caption = "Text";
            PresenterType = PresenterType.Text;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.TextPresenter;
        }

        [XmlAttribute("PropertyElement")]
        public ReportPropertyElement PropertyElement
        {
            get { return _propertyElement; }
            set
            {
                if (_propertyElement != value)
                {
                    _propertyElement = value;
                    RaisePropertyChanged("PropertyElement");
                }
            }
        }

        [XmlAttribute("StaticText")]
        public string StaticText
        {
            get { return _staticText; }
            set
            {
                if (_staticText != value)
                {
                    _staticText = value;
                    RaisePropertyChanged("StaticText");
                }
            }
        }

        /// <summary>
        /// The cell or member whose value the text shows when PropertyElement is Default.
        /// </summary>
        [XmlElement("ValueSection")]
        public ResultSlice ValueSection
        {
            get
            {
                if (_valueSection == null)
                {
                    _valueSection = new ResultSlice();
                    _valueSection.PropertyChanged += _valueSection_PropertyChanged;
                }
                return _valueSection;
            }
            set
            {
                if (_valueSection != value)
                {
                    _valueSection = value;
                    if (_valueSection != null)
                    {
                        _valueSection.PropertyChanged += _valueSection_PropertyChanged;
                    }
                    RaisePropertyChanged("ValueSection");
                }
            }
        }

        private void _valueSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ValueSection");
        }

        /// <summary>
        /// The ID of the text style; reports are found by it in SQLStatements.GetReportsUsingTextStyle.
        /// </summary>
        [XmlAttribute("TextStyle")]
        public string TextStyle
        {
            get { return _textStyle; }
            set
            {
                if (_textStyle != value)
                {
                    _textStyle = value;
                    RaisePropertyChanged("TextStyle");
                }
            }
        }

        /// <summary>
        /// Copies through base.Clone(), then gives the copy its own value section.
        /// </summary>
        public override object Clone()
        {
            var copy = base.Clone() as TextPresenter;
            if (copy == null)
            {
                return copy;
            }

            copy.ValueSection = ValueSection.Clone() as ResultSlice;
            return copy;
        }

        public override object Copy()
        {
            // Round-trips through XML, so only serialized members reach the copy; a new ID keeps
            // it apart from the source.
            var copy = StringFunctions.Deserialize<TextPresenter>(StringFunctions.Serialize<TextPresenter>(this, null), null);
            copy.ID = Guid.NewGuid().ToString();
            return copy;
        }
    }
}
