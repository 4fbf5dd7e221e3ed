/*
 * Holds the layout state that presenter containers share: three observable lists for regions, rows
 * and columns, plus background color, border color, background image and a plain description.
 * Every setter raises PropertyChanged only when the new value differs. The list and image handlers
 * turn changes inside them into a change of the owning property, so one subscriber on the
 * container sees edits anywhere in its layout.
 */
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Pellalix.Common;
using Pellalix.Common.Collections;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// Base of a saved element that lays out presenters: its regions on a grid of rows and
    /// columns, with a background. Changes inside the lists are raised under the list's name.
    /// XmlInclude lets XmlSerializer accept the query definition types where a derived class
    /// (Report.Query) declares their base type.
    /// </summary>
    [XmlInclude(typeof(DatabaseQueryDefinition))]
    [XmlInclude(typeof(QueryDefinition))]
    [XmlInclude(typeof(DaxQueryDefinition))]
    [XmlInclude(typeof(AppInsightsQueryDefinition))]
    public class PresenterContainer : VersionControlElement
    {
        /// <summary>
        /// Left null until the matching getter first runs; the getter then creates the list and
        /// attaches the collection and item handlers to it.
        /// </summary>
        private ObservableCollectionEx<ReportRegion> _regions = null;
        private ObservableCollectionEx<RowDef> _rows = null;
        private ObservableCollectionEx<ColDef> _columns = null;

        /// <summary>
        /// The empty start value of _backgroundColor matches DefaultBackgroundColor, so a fresh
        /// container counts as having no chosen background.
        /// </summary>
        private string _backgroundColor = String.Empty;
        private string _borderColor = String.Empty;
        /// <summary>
        /// Null means no image; the setter keeps the change handler on whichever graphic is
        /// current.
        /// </summary>
        private ReportGraphic _backgroundImage = null;
        private string _simpleDescription = String.Empty;

        public PresenterContainer()
        {
        }

        /// <summary>
        /// A short plain-text description, kept next to the rich Description.
        /// </summary>
        [XmlAttribute("SimpleDescription")]
        public string SimpleDescription
        {
            get { return _simpleDescription; }
            set
            {
                // String comparison is by value, so assigning the same text again raises nothing.
                if (_simpleDescription != value)
                {
                    _simpleDescription = value;
                    RaisePropertyChanged("SimpleDescription");
                }
            }
        }

        [XmlArray("Regions")]
        public ObservableCollectionEx<ReportRegion> Regions
        {
            get
            {
                // Created on first read, so this getter never returns null, and its handlers are
                // attached to the list made here.
                if (_regions == null)
                {
                    _regions = new ObservableCollectionEx<ReportRegion>();
                    _regions.CollectionChanged += _regions_CollectionChanged;
                    _regions.PropertyChanged += Regions_PropertyChanged;
                }
                return _regions;
            }
            set
            {
                // A list given here is stored as it is; the getter attaches handlers only to a
                // list it creates itself, and the swap is raised once under Regions.
                if (_regions != value)
                {
                    _regions = value;
                    RaisePropertyChanged("Regions");
                }
            }
        }

        [XmlArray("Rows")]
        public ObservableCollectionEx<RowDef> Rows
        {
            get
            {
                if (_rows == null)
                {
                    _rows = new ObservableCollectionEx<RowDef>();
                    _rows.CollectionChanged += _rows_CollectionChanged;
                    _rows.PropertyChanged += Rows_PropertyChanged;
                }
                return _rows;
            }
            set
            {
                if (_rows != value)
                {
                    _rows = value;
                    RaisePropertyChanged("Rows");
                }
            }
        }

        [XmlArray("Columns")]
        public ObservableCollectionEx<ColDef> Columns
        {
            get
            {
                // Same lazy pattern as Regions: the list is made and wired on first read.
                if (_columns == null)
                {
                    _columns = new ObservableCollectionEx<ColDef>();
                    _columns.CollectionChanged += _columns_CollectionChanged;
                    _columns.PropertyChanged += Columns_PropertyChanged;
                }
                return _columns;
            }
            set
            {
                if (_columns != value)
                {
                    _columns = value;
                    RaisePropertyChanged("Columns");
                }
            }
        }

        [XmlAttribute("BackgroundColor")]
        public string BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;
                    RaisePropertyChanged("BackgroundColor");
                }
            }
        }

        /// <summary>
        /// The value BackgroundColor has when nothing was chosen; the settings engine compares
        /// against it.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string DefaultBackgroundColor
        {
            // Always empty, the same value a new container starts with in BackgroundColor.
            get { return String.Empty; }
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

        [XmlElement("BackgroundImage")]
        public ReportGraphic BackgroundImage
        {
            get { return _backgroundImage; }
            set
            {
                if (_backgroundImage != value)
                {
                    // Unhook the old graphic before the swap, so later edits to it no longer raise
                    // BackgroundImage here; the new graphic is hooked so its own edits do.
                    if (_backgroundImage != null)
                        _backgroundImage.PropertyChanged -= _backgroundImage_PropertyChanged;
                    _backgroundImage = value;
                    if (_backgroundImage != null)
                        _backgroundImage.PropertyChanged += _backgroundImage_PropertyChanged;
                    RaisePropertyChanged("BackgroundImage");
                }
            }
        }

        /// <summary>
        /// Marks the container new. Subclasses set their own placeholder caption and name after
        /// calling this.
        /// </summary>
        public virtual void InitializeNewPresenterContainer()
        {
            // Only the flag is set here; lists and colors keep whatever values they already have.
            IsNew = true;
        }

        /// <summary>
        /// Any property change on the graphic, with no filtering, is reported as a change of
        /// BackgroundImage itself.
        /// </summary>
        private void _backgroundImage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("BackgroundImage");
        }

        /// <summary>
        /// Adds, removes, moves and resets all count as a change of Regions, with no filtering.
        /// </summary>
        private void _regions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Regions");
        }

        /// <summary>
        /// Item property changes are forwarded unless their name is in
        /// GlobalConstants.PropertyIgnore, so a name listed there can change on a region without
        /// the container raising Regions.
        /// </summary>
        private void Regions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("Regions");
            }
        }

        private void _rows_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Rows");
        }

        /// <summary>
        /// Same filter as for regions, applied to row changes such as a new Size or Caption.
        /// </summary>
        private void Rows_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("Rows");
            }
        }

        private void _columns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Columns");
        }

        /// <summary>
        /// Column item changes pass the same PropertyIgnore filter before they are raised as
        /// Columns.
        /// </summary>
        private void Columns_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("Columns");
            }
        }
    }
}
