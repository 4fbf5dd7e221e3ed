/*
 * Groups report regions under one layer number and caption and keeps three things in step: each
 * region's copy of the layer caption and number, the owning report's flat Regions list, and bound
 * views through change notifications. Regions added to or removed from Items are mirrored into
 * Report.Regions unless IsReorganizingOrCopying is set. Clone builds a layer holding copies of
 * every region while that flag is set, and Copy clears the flag on the result.
 */
using Pellalix.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// Layer
    /// </summary>
    public class Layer : INotifyPropertyChanged, ICopyableObject
    {
        #region Fields
        private string _caption = string.Empty;
        private int _layerNo;
        private ObservableCollection<ReportRegion> _regions;
        private bool _isExpanded;
        private bool _isVisibleInPreview = true;
        private CopyableObjectType _copyType;
        #endregion

        #region Properties
        [XmlAttribute("Caption")]
        public string Caption
        {
            get
            {
                // An empty caption is replaced by one built from LayerNo and stored, so LayerNo 3
                // yields Layer 3. Because the name is stored, a later LayerNo change does not
                // update it.
                if (string.IsNullOrEmpty(_caption))
                {
                    _caption = "Layer " + this.LayerNo;
                }
                return _caption;
            }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    // Pushes the new caption into every region so each region's own layer caption
                    // stays equal to this one; null entries are skipped.
                    foreach (ReportRegion item in this.Items)
                    {
                        if (item != null)
                        {
                            item.ResetLayerCaption(_caption);
                        }
                    }
                    RaisePropertyChanged("Caption");
                }
            }
        }

        [XmlAttribute("LayerNo")]
        public int LayerNo
        {
            get
            {
                return _layerNo;
            }
            set
            {
                if (_layerNo != value)
                {
                    _layerNo = value;
                    // Pushes the new number into every non-null region in the same way as Caption.
                    foreach (ReportRegion item in this.Items)
                    {
                        if (item != null)
                        {
                            item.ResetLayerNo(_layerNo);
                        }
                    }
                    RaisePropertyChanged("LayerNo");
                }
            }
        }

        /// <summary>
        /// The owning report, whose Regions list mirrors Items. While it is null, no mirroring
        /// happens.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public PresenterContainer Report
        {
            get;
            set;
        }

        [XmlArray("Items")]
        public ObservableCollection<ReportRegion> Items
        {
            get
            {
                // Created and subscribed on first read, so every later add or remove reaches the
                // change handler.
                if (_regions == null)
                {
                    _regions = new ObservableCollection<ReportRegion>();
                    _regions.CollectionChanged += _regions_CollectionChanged;
                }
                return _regions;
            }
            set
            {
                // The assigned collection is subscribed, but the items it already holds are not
                // added to Report.Regions, because no change event fires for them.
                _regions = value;
                _regions.CollectionChanged += _regions_CollectionChanged;
                RaisePropertyChanged("Items");
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public ObservableCollection<ReportRegion> RegionItems
        {
            get
            {
                return Items;
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// While true, changes to Items are not mirrored into Report.Regions. Clone sets it on the
        /// new layer and Copy clears it.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public bool IsReorganizingOrCopying
        {
            get;
            set;
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public bool IsVisibleInPreview
        {
            get
            {
                return _isVisibleInPreview;
            }
            set
            {
                if (_isVisibleInPreview != value)
                {
                    _isVisibleInPreview = value;
                    RaisePropertyChanged("IsVisibleInPreview");
                }
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public CopyableObjectType CopyType
        {
            get
            {
                return _copyType;
            }

            set
            {
                _copyType = value;
            }
        }
        #endregion

        #region Constructors
        public Layer()
        {
            // Every layer reports Layer as its copy type from construction on.
            CopyType = CopyableObjectType.Layer;
        }
        #endregion

        #region Events
        private void _regions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!IsReorganizingOrCopying)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (object newItem in e.NewItems)
                        {
                            // Each added region is appended to Report.Regions unless it is already
                            // there, so a region is not listed twice.
                            if (newItem is ReportRegion && this.Report != null && !this.Report.Regions.Contains((ReportRegion)newItem))
                            {
                                this.Report.Regions.Add((ReportRegion)newItem);
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // Only the first removed item is mirrored. Replace, Move and Reset actions
                        // fall to the default case and are not mirrored.
                        ReportRegion region = e.OldItems[0] as ReportRegion;
                        if (region != null && this.Report != null && this.Report.Regions.Contains(region))
                        {
                            this.Report.Regions.Remove(region);
                        }
                        break;
                    default:
                        break;
                }
            }
            // Raised even while mirroring is suspended, so views of Items refresh during copying
            // too.
            RaisePropertyChanged("Items");
        }

        /// <summary>
        /// MemberwiseClone copies the Report reference and the PropertyChanged subscribers. The
        /// flag is set before Items is replaced, so the region copies added next do not land in the
        /// shared report's Regions. Each region is duplicated through its own Copy.
        /// </summary>
        public object Clone()
        {
            Layer newLayer = MemberwiseClone() as Layer;
            if (newLayer == null)
            {
                //If the clone failed.
                return newLayer;
            }

            newLayer.IsReorganizingOrCopying = true;
            newLayer.Items = new ObservableCollection<ReportRegion>();

            foreach (var regionItem in this.Items)
            {
                newLayer.Items.Add(regionItem.Copy() as ReportRegion);
            }

            return newLayer;
        }

        public object Copy()
        {
            Layer newLayer = null;
            try
            {
                newLayer = Clone() as Layer;
                return newLayer;
            }
            finally
            {
                // Clears the flag on the finished copy so that later edits to its Items are
                // mirrored again.
                newLayer.IsReorganizingOrCopying = false;
            }
        }
        #endregion

        #region INotifyPropertyChanged Methods

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
