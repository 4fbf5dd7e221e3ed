using System.ComponentModel;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using Pellalix.Common;
using Pellalix.Common.Collections;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// What chart and AmChart series share: a caption, the result section the series takes its
    /// values from, and click actions. Subclasses set CopyType and implement Copy and Clone.
    /// </summary>
    public class BaseChartSeries : INotifyPropertyChanged
    {
        private string _caption = string.Empty;
        private ResultSection _section;
        private ObservableCollectionEx<ReportClickAction> _clickActions;

        public BaseChartSeries()
        {
        }

        [XmlAttribute("Caption")]
        public string Caption
        {
            get { return _caption; }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }

        [XmlElement("Section")]
        public ResultSection Section
        {
            get
            {
                // Created on first read, so a new series always has a section.
                if (_section == null)
                {
                    _section = new ResultSection();
                    _section.PropertyChanged += _section_PropertyChanged;
                }
                return _section;
            }
            set
            {
                if (_section != value)
                {
                    _section = value;
                    if (_section != null)
                    {
                        // Changes inside the section are reported as a change of Section.
                        _section.PropertyChanged += _section_PropertyChanged;
                    }
                    RaisePropertyChanged("Section");
                }
            }
        }

        private void _section_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Section");
        }

        [XmlArray("ClickActions")]
        public ObservableCollectionEx<ReportClickAction> ClickActions
        {
            get
            {
                if (_clickActions == null)
                {
                    _clickActions = new ObservableCollectionEx<ReportClickAction>();
                    _clickActions.CollectionChanged += _clickActions_CollectionChanged;
                    _clickActions.PropertyChanged += _clickActions_PropertyChanged;
                }
                return _clickActions;
            }
            set
            {
                if (_clickActions != value)
                {
                    _clickActions = value;
                    _clickActions.CollectionChanged += _clickActions_CollectionChanged;
                    _clickActions.PropertyChanged += _clickActions_PropertyChanged;
                    RaisePropertyChanged("ClickActions");
                }
            }
        }

        private void _clickActions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ClickActions");
        }

        private void _clickActions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("ClickActions");
        }

        /// <summary>
        /// Not serialized; each series type sets it in its constructor.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public CopyableObjectType CopyType { get; set; }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A memberwise copy also copies the PropertyChanged subscribers; Clone calls this on the
        /// copy, so the source's listeners do not hear the copy's changes.
        /// </summary>
        protected void ClearPropertyChangedSubscribers()
        {
            PropertyChanged = null;
        }
    }
}
