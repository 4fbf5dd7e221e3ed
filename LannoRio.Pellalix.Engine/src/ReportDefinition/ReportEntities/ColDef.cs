using Pellalix.Common.Collections;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// One column of a presenter container's layout grid: a caption and a width.
    /// </summary>
    public class ColDef : INotifyPropertyChanged
    {
        private string _caption = string.Empty;
        private LayoutSize _size = new LayoutSize();
        private bool _isSelected;
        private ObservableCollectionEx<ValueLine> _valueLines;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public ColDef()
        {
        }

        [XmlAttribute("Caption")]
        public string Caption
        {
            get { return _caption; }
            set { if (_caption != value) { _caption = value; RaisePropertyChanged("Caption"); } }
        }

        [XmlElement("Size")]
        public LayoutSize Size
        {
            get { return _size; }
            set { if (_size != value) { _size = value; RaisePropertyChanged("Size"); } }
        }

        /// <summary>
        /// The value lines of the column in a multi-report link; null, and left out of the XML,
        /// until a list is set.
        /// </summary>
        [XmlArray("ValueLines")]
        public ObservableCollectionEx<ValueLine> ValueLines
        {
            get { return _valueLines; }
            set { if (_valueLines != value) { _valueLines = value; RaisePropertyChanged("ValueLines"); } }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { if (_isSelected != value) { _isSelected = value; RaisePropertyChanged("IsSelected"); } }
        }

        /// <summary>
        /// The copy gets its own Size, so resizing it leaves this column as it is.
        /// </summary>
        public object Clone()
        {
            ColDef newColDef = MemberwiseClone() as ColDef;
            if (_size != null)
            {
                newColDef.Size = new LayoutSize() { Type = _size.Type, Size = _size.Size };
            }
            return newColDef;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
