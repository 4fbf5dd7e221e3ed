using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Pellalix.Common;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;



namespace LannoRio.Pellalix.Engine.General
{
    /// <summary>
    /// A stored piece of a report, such as a layer, kept as XML so it can be reused.
    /// </summary>
    public class ReportingElement : VersionControlElement, INotifyPropertyChanged
    {
        public ReportingElement()
        {
        }

        [XmlAttribute("ElementType")]
        public ReportingElementType ElementType
        {
            get { return _elementType; }
            set
            {
                if (_elementType != value)
                {
                    _elementType = value;
                    RaisePropertyChanged(@"ElementType");
                }
            }
        }

        /// <summary>
        /// The element as XML; SetElement replaces it.
        /// </summary>
        [XmlIgnore]
        public string ElementXML
        {
            get { return _elementXML; }
        }

        public void SetElement(string elementXML)
        {
            if (_elementXML != elementXML)
            {
                _elementXML = elementXML;
                RaisePropertyChanged(@"ElementXML");
            }
        }

        private ReportingElementType _elementType = ReportingElementType.None;
        private string _elementXML = string.Empty;
    }
}
