/*
 * Models a report page whose three observable lists pass their changes up as PropertyChanged
 * raised under the list's own name: the loose report links, the groups and the filter
 * associations. Each list is created on first read and wired there to two handlers. One handles
 * any add, remove or reset, and the other handles the list's own PropertyChanged, skipping names
 * found in GlobalConstants.PropertyIgnore. Only lists made by the getters are wired; a list given
 * to a setter is stored as it is. The colours, image and multi-report link are plain properties,
 * and AllReportLinks flattens the loose and grouped links into one list.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.Containers
{
    using global::Pellalix.Common;
    using global::Pellalix.Common.Collections;
    using MongoDB.Bson.Serialization.Attributes;
    using Newtonsoft.Json;
    using LannoRio.Pellalix.Engine.General;
    using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
    using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// A page of reports: links to reports, loose or in groups (tabs), the filters offered on
    /// the page and its background. Changes inside the lists are raised under the list's name.
    /// </summary>
    public class ReportContainer : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        public ReportContainer()
        {
        }

        /// <summary>
        /// The list fields stay null until their getter first runs, and the getters are the only
        /// place the change handlers are attached, so code in this class reads the lists through
        /// the properties.
        /// </summary>
        private ObservableCollectionEx<ReportGroup> _reportGroups = null;
        private ObservableCollectionEx<ReportLink> _reportLinks = null;
        private ObservableCollectionEx<FilterAssociation> _filterAssociations = null;
        private ObservableCollection<MenuGroup> _menus = null;
        private string _backgroundColor = String.Empty;
        private string _loadingOverlayColor = String.Empty;
        /// <summary>
        /// These two are not created lazily: they stay null until assigned, so a container without
        /// a background image or multi-report area keeps null here.
        /// </summary>
        private ReportGraphic _backgroundImage = null;
        private MultiReportLink _multiReportLink = null;

        #region XmlIgnore
        /// <summary>
        /// A constant, so it is left out of XML, JSON and BSON alike.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType { get { return PellalixEntityType.ReportContainer; } }

        /// <summary>
        /// After the reports it links to.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder { get { return 700; } }

        /// <summary>
        /// The loose report links followed by those of every group; built on each read.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public List<ReportLink> AllReportLinks
        {
            get
            {
                // Going through the properties creates any missing list. Links keep their order,
                // loose ones first and then group by group: 2 loose links and groups of 1 and 3
                // give 6 entries, and a link held in two places appears twice. Editing the
                // returned list does not change the container.
                return ReportLinks.Concat(ReportGroups.SelectMany(x => x.ReportLinks)).ToList();
            }
        }

        /// <summary>
        /// The menu groups that open this container, filled by the loader.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<MenuGroup> Menus
        {
            // Only XML skips it; unlike the members above it has no JsonIgnore or BsonIgnore.
            get
            {
                if (_menus == null)
                {
                    _menus = new ObservableCollection<MenuGroup>();
                }
                return _menus;
            }
            set
            {
                if (_menus != value)
                {
                    _menus = value;
                    RaisePropertyChanged("Menus");
                }
            }
        }
        #endregion

        #region Xml
        [XmlArray("ReportGroups")]
        public ObservableCollectionEx<ReportGroup> ReportGroups
        {
            get
            {
                if (_reportGroups == null)
                {
                    // Created and wired once here, so every later read returns the same wired
                    // list.
                    _reportGroups = new ObservableCollectionEx<ReportGroup>();
                    _reportGroups.CollectionChanged += _reportGroups_CollectionChanged;
                    _reportGroups.PropertyChanged += ReportGroups_PropertyChanged;
                }
                return _reportGroups;
            }
            set
            {
                if (_reportGroups != value)
                {
                    // The new list is stored without handlers, so changes inside it are not raised
                    // as ReportGroups; the replaced list keeps its handlers.
                    _reportGroups = value;
                    RaisePropertyChanged("ReportGroups");
                }
            }
        }

        [XmlArray("ReportLinks")]
        public ObservableCollectionEx<ReportLink> ReportLinks
        {
            get
            {
                if (_reportLinks == null)
                {
                    _reportLinks = new ObservableCollectionEx<ReportLink>();
                    _reportLinks.CollectionChanged += _reportLinks_CollectionChanged;
                    _reportLinks.PropertyChanged += ReportLinks_PropertyChanged;
                }
                return _reportLinks;
            }
            set
            {
                if (_reportLinks != value)
                {
                    // As with ReportGroups, a list set here gets no handlers.
                    _reportLinks = value;
                    RaisePropertyChanged("ReportLinks");
                }
            }
        }

        [XmlArray("FilterAssociations")]
        public ObservableCollectionEx<FilterAssociation> FilterAssociations
        {
            get
            {
                if (_filterAssociations == null)
                {
                    _filterAssociations = new ObservableCollectionEx<FilterAssociation>();
                    _filterAssociations.CollectionChanged += _filterAssociations_CollectionChanged;
                    _filterAssociations.PropertyChanged += FilterAssociations_PropertyChanged;
                }
                return _filterAssociations;
            }
            set
            {
                if (_filterAssociations != value)
                {
                    _filterAssociations = value;
                    RaisePropertyChanged("FilterAssociations");
                }
            }
        }

        [XmlAttribute("BackgroundColor")]
        public string BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;
                    RaisePropertyChanged("BackgroundColor");
                }
            }
        }

        [XmlAttribute("LoadingOverlayColor")]
        public string LoadingOverlayColor
        {
            get
            {
                return _loadingOverlayColor;
            }
            set
            {
                if (_loadingOverlayColor != value)
                {
                    _loadingOverlayColor = value;
                    RaisePropertyChanged("LoadingOverlayColor");
                }
            }
        }

        [XmlElement("BackgroundImage")]
        public ReportGraphic BackgroundImage
        {
            get
            {
                return _backgroundImage;
            }
            set
            {
                // Compared by reference, so a new ReportGraphic object raises the event even if
                // its content matches.
                if (_backgroundImage != value)
                {
                    _backgroundImage = value;
                    RaisePropertyChanged("BackgroundImage");
                }
            }
        }

        /// <summary>
        /// Reports shown together in one place of the container, on a grid of rows and columns;
        /// null when the container has none.
        /// </summary>
        [XmlElement("MultiReportLink")]
        public MultiReportLink MultiReportLink
        {
            get
            {
                return _multiReportLink;
            }
            set
            {
                // Compared by reference, so assigning a different MultiReportLink with equal rows
                // and columns still raises the event.
                if (_multiReportLink != value)
                {
                    _multiReportLink = value;
                    RaisePropertyChanged("MultiReportLink");
                }
            }
        }
        #endregion

        /// <summary>
        /// Always true.
        /// </summary>
        public bool Validate()
        {
            return true;
        }

        private void _reportGroups_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Raised for every kind of collection change, including a clear, without saying which
            // item changed.
            RaisePropertyChanged("ReportGroups");
        }

        private void ReportGroups_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names listed in GlobalConstants.PropertyIgnore are not passed up; any other name
            // from the list is raised as ReportGroups, and the original name is lost.
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("ReportGroups");
            }
        }

        private void _reportLinks_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("ReportLinks");
        }

        private void ReportLinks_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This uses the same filter as for the groups, and the original property name is
            // replaced by ReportLinks.
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("ReportLinks");
            }
        }

        private void _filterAssociations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("FilterAssociations");
        }

        private void FilterAssociations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Same filter; a change that passes is raised as FilterAssociations.
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("FilterAssociations");
            }
        }
    }
}
