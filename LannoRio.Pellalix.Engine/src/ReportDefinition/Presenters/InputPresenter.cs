/*
 * Holds an input presenter's stored settings and the input definition it points to by ID. Only
 * InputDefinitionId is saved; the matching InputDefinition object is skipped by the XML, JSON and
 * BSON serializers. After a load or a copy that object is therefore null until it is looked up
 * again. The remaining members are layout values, each raising PropertyChanged only when it
 * actually changes.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using Pellalix.Common;
using LannoRio.Pellalix.Engine.General;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// An input field for the input definition named by InputDefinitionId.
    /// </summary>
    public class InputPresenter : BasePresenter
    {
        private string _inputDefinitionId = string.Empty;
        /// <summary>
        /// An int defaulting to 0, unlike Width and Height, which are kept as text.
        /// </summary>
        private int _captionWidth;
        private string _fontFamily = string.Empty;
        private string _width = string.Empty;
        private string _height = string.Empty;

        public InputPresenter()
        {
            Caption = "Input";
            PresenterType = PresenterType.Input;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.InputPresenter;
        }

        /// <summary>
        /// Written as an attribute, where SQLStatements.GetReportsUsingInputDefinition looks for it.
        /// </summary>
        [XmlAttribute("InputDefinitionId")]
        public string InputDefinitionId
        {
            get { return _inputDefinitionId; }
            set
            {
                // Changing the ID does not touch InputDefinition, and assigning InputDefinition
                // raises no PropertyChanged; the two can disagree until the definition is looked
                // up again for the new ID.
                if (_inputDefinitionId != value)
                {
                    _inputDefinitionId = value;
                    RaisePropertyChanged("InputDefinitionId");
                }
            }
        }

        /// <summary>
        /// The input definition named by InputDefinitionId, filled in when the report is loaded.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public InputDefinition InputDefinition { get; set; }

        [XmlAttribute("CaptionWidth")]
        public int CaptionWidth
        {
            get { return _captionWidth; }
            set
            {
                if (_captionWidth != value)
                {
                    _captionWidth = value;
                    RaisePropertyChanged("CaptionWidth");
                }
            }
        }

        [XmlAttribute("FontFamily")]
        public string FontFamily
        {
            get { return _fontFamily; }
            set
            {
                if (_fontFamily != value)
                {
                    _fontFamily = value;
                    RaisePropertyChanged("FontFamily");
                }
            }
        }

        /// <summary>
        /// Width and Height are text, start empty and are not parsed or checked here.
        /// </summary>
        [XmlAttribute("Width")]
        public string Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    RaisePropertyChanged("Width");
                }
            }
        }

        [XmlAttribute("Height")]
        public string Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    RaisePropertyChanged("Height");
                }
            }
        }
    }
}
