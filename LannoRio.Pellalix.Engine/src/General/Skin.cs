namespace LannoRio.Pellalix.Engine.General
{
    #region Using directives.
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using global::Pellalix.Common;
    using Newtonsoft.Json;
    using MongoDB.Bson.Serialization.Attributes;
    #endregion

    /// <summary>
    /// Skins
    /// </summary>
    public class Skin : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        #region Class variables.

        /// <summary>
        /// Unlike the other strings, this starts as null until assigned.
        /// </summary>
        string skinID;

        string skinName = String.Empty;

        string skinDescription = String.Empty;

        string skinCss = String.Empty;

        bool enabled;

        int order;

        #endregion

        #region Construction.

        /// <summary>
        /// Constructor.
        /// </summary>
        public Skin()
        {

        }

        #endregion

        #region Public properties.

        #region For Multiple Version Control Interfaces

        /// <summary>
        /// The ID of the Skin.
        /// </summary>
        [XmlAttribute("SkinID")]
        public String SkinID
        {
            get { return skinID; }
            set
            {
                skinID = value;
                // "ID" is raised as well, so anything bound under that name also refreshes.
                this.RaisePropertyChanged("ID");
                this.RaisePropertyChanged("SkinID");
            }
        }

        /// <summary>
        /// The caption
        /// </summary>
        [XmlAttribute("SkinName")]
        public String SkinName
        {
            get { return skinName; }
            set
            {
                // Caption reads this value, but only the SkinName change is raised here.
                skinName = value;
                this.RaisePropertyChanged("SkinName");
            }
        }

        /// <summary>
        /// The description
        /// </summary>
        [XmlAttribute("SkinDescription")]
        public String SkinDescription
        {
            get { return skinDescription; }
            set
            {
                skinDescription = value;
                this.RaisePropertyChanged("SkinDescription");
            }
        }

        /// <summary>
        /// Specifies skinCss
        /// </summary>
        [XmlAttribute("SkinCss")]
        public String SkinCss
        {
            get { return skinCss; }
            set
            {
                skinCss = value;
                this.RaisePropertyChanged("SkinCss");
            }
        }
        #endregion

        #region Version Control

        /// <summary>
        /// The name to be used in previews and such, maps to SkinName
        /// </summary>
        [XmlAttribute("Caption")]
        public override string Caption { get => SkinName; set { } }

        /// <summary>
        /// The description to be used in previews and such, maps to SkinDescription
        /// </summary>
        [XmlAttribute("Description")]
        public override string Description { get => SkinDescription; set { } }

        #endregion

        #region IPellalixBaseElement

        /// <summary>
        /// Indicates if the object is enabled or not
        /// </summary>
        [XmlIgnore]
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // XmlIgnore drops this only from XML. Newtonsoft.Json and BSON still include it.
                enabled = value;
                this.RaisePropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// The order of the object relative to the other objects.
        /// </summary>
        [XmlIgnore]
        public int Order
        {
            get { return order; }
            set
            {
                order = value;
                this.RaisePropertyChanged("Order");
            }
        }
        /// <summary>
        /// Indicates the element type
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType
        {
            get
            {
                // Computed and constant, so all three serializers skip it.
                return PellalixEntityType.Skin;
            }

        }
        /// <summary>
        /// Indicates the update order.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder 
        {
            get { return 100; }
        }

                #endregion        

        #endregion

        #region IPellalixBaseElement

        /// <summary>
        /// Called from the storage provider to determine if a loaded object is valid.
        /// </summary>
        /// <returns>Always true</returns>
        public bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Copies itself into a new object by cloning.
        /// </summary>
        public Object Copy()
        {
            // The copy is memberwise. Its string fields can be changed independently, but fields
            // of reference type, including inherited ones, are shared with the original.
            Skin skin = this.Clone() as Skin;         
            if (skin == null)
            {
                return null!;
            }
            return skin;
        }

        #endregion

        #region ICloneable
        /// <summary>
        /// Makes a memberwise clone of itself.
        /// </summary>
        /// <returns>A copy of itself</returns>
        public Object Clone()
        {
            Skin clone = this.MemberwiseClone() as Skin;
            if (clone == null)
            {
                return null!;
            }
            return clone;
        }
        #endregion
    }
}
