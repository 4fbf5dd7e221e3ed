/*
 * A chart palette element. Its ID, description and standard flag are serialized as XML data and
 * its colors as an XML array. Each setter raises PropertyChanged only when the value changes.
 * Caption and Description mirror the ID and the description and drop any write, so renaming goes
 * through PaletteID. As a base element it reports the Palette entity type and an update order of
 * 110, and its validation always passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Pellalix.Common;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;



namespace LannoRio.Pellalix.Engine.General
{
    /// <summary>
    /// A named, ordered set of system colors that charts can use as their series colors.
    /// </summary>
    public class Palette : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        public Palette()
        {
        }

        #region PublicProperties

        [XmlAttribute("PaletteID")]
        public string PaletteID
        {
            get { return _paletteID; }
            set
            {
                if (_paletteID != value)
                {
                    _paletteID = value;
                    RaisePropertyChanged(@"PaletteID");
                }
            }
        }

        [XmlAttribute("PaletteDescription")]
        public string PaletteDescription
        {
            get { return _paletteDescription; }
            set
            {
                if (_paletteDescription != value)
                {
                    _paletteDescription = value;
                    RaisePropertyChanged(@"PaletteDescription");
                }
            }
        }

        /// <summary>
        /// Null when the stored value is missing.
        /// </summary>
        [XmlElement("IsStandardPalette")]
        public bool? IsStandardPalette
        {
            get { return _isStandardPalette; }
            set
            {
                // Nullable comparison: null to false counts as a change and raises the event,
                // while null to null does not.
                if (_isStandardPalette != value)
                {
                    _isStandardPalette = value;
                    RaisePropertyChanged(@"IsStandardPalette");
                }
            }
        }

        /// <summary>
        /// The colors in palette order. Adding or removing raises nothing.
        /// </summary>
        [XmlArray("Colors")]
        public List<SystemColor> Colors
        {
            get { return _colors; }
            set
            {
                // Lists are compared by reference, so assigning a different list with the same
                // colors still raises Colors.
                if (_colors != value)
                {
                    _colors = value;
                    RaisePropertyChanged(@"Colors");
                }
            }
        }

        #endregion

        #region IDisplayNameAndDescription

        [XmlAttribute("Caption")]
        public override string Caption
        {
            // The caption is the palette ID and the setter ignores its value.
            get { return PaletteID; }
            // Writes are dropped, including a Caption attribute read back from XML, so the caption
            // always comes from PaletteID.
            set { return; }
        }

        [XmlAttribute("Description")]
        public override string Description
        {
            get { return PaletteDescription; }
            set { return; }
        }

        #endregion

        #region IPellalixBaseElement

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType => PellalixEntityType.Palette;

        /// <summary>
        /// After the system colors it lists.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder => 110;

        public bool Validate()
        {
            // No rule is checked, so a palette with no colors or an empty ID still counts as
            // valid.
            return true;
        }

        #endregion

        #region Locals

        /// <summary>
        /// With these empty defaults, a new palette's Caption and Description are empty strings,
        /// not null.
        /// </summary>
        private string _paletteID = string.Empty;
        private string _paletteDescription = string.Empty;
        private bool? _isStandardPalette;
        /// <summary>
        /// The list starts empty rather than null, so callers can add colors straight away.
        /// </summary>
        private List<SystemColor> _colors = new List<SystemColor>();

        #endregion
    }
}
