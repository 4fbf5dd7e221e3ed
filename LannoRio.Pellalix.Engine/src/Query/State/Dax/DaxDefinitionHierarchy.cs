/*
 * Describes a hierarchy in the model as a base element with a collection of levels. The Levels
 * collection is created lazily on first read. It forwards both its property changes and its
 * collection changes as a Levels notification, so listeners on the hierarchy hear about level
 * edits without subscribing to the collection. Members exposes the same collection and is not
 * serialized a second time.
 */
using Pellalix.Common.Collections;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    [Serializable]
    public class DaxDefinitionHierarchy : DaxDefinitionBaseElement
    {
        private ObservableCollectionEx<DaxDefinitionLevel> levels;

        #region IDaxDefinitionElement Members

        [XmlIgnore]
        public override DefinitionObjectType DefinitionType
        {
            get { return DefinitionObjectType.Hierarchy; }
        }

        #endregion

        [XmlIgnore]
        public ObservableCollectionEx<DaxDefinitionLevel> Members
        {
            get { return Levels; }
        }

        /// <summary>
        /// Serialized under the Levels element. The forwarding handlers are attached only in the
        /// getter, when it creates the collection.
        /// </summary>
        [XmlArray("Levels")]
        public ObservableCollectionEx<DaxDefinitionLevel> Levels
        {
            get
            {
                if (levels == null)
                {
                    levels = new ObservableCollectionEx<DaxDefinitionLevel>();
                    levels.PropertyChanged += new PropertyChangedEventHandler(Levels_PropertyChanged);
                    levels.CollectionChanged += new NotifyCollectionChangedEventHandler(Levels_CollectionChanged);
                }
                return levels;
            }
            set
            {
                if (levels != value)
                {
                    levels = value;
                    RaisePropertyChanged("Levels");
                }
            }
        }

        private void Levels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Levels");
        }

        private void Levels_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Levels");
        }

        [XmlIgnore]
        public string UniqueName
        {
            // Built from DimensionName and Name; for example, Sales and Region give
            // [Sales].[Region]. Brackets inside the names are not escaped.
            get { return "[" + DimensionName + "].[" + Name + "]"; }
        }

        [XmlIgnore]
        public string ImageKey
        {
            get { return "hierarchy"; }
        }

        public DaxDefinitionHierarchy()
        {
        }
    }
}
