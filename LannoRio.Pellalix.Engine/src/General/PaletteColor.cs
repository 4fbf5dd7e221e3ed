/*
 * Stores one link between a palette and a system color as three serializable values: its own ID,
 * the palette ID and a 16-bit color ID. Each setter stores the value and raises a change
 * notification through the inherited RaisePropertyChanged, but only when the value actually
 * differs. EntityType and UpdateOrder are fixed per type.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Pellalix.Common;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;



namespace LannoRio.Pellalix.Engine.General
{
    /// <summary>
    /// One row of PaletteColors: a system color (ColorId) placed in a palette (PaletteId).
    /// </summary>
    public class PaletteColor : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        public PaletteColor()
        {
        }

        #region PublicProperties

        [XmlAttribute("PaletteColorId")]
        public string PaletteColorId
        {
            get { return _paletteColorId; }
            set
            {
                // Assigning the same value again raises nothing, so bound views and change
                // tracking see only real edits.
                if (_paletteColorId != value)
                {
                    _paletteColorId = value;
                    RaisePropertyChanged(@"PaletteColorId");
                }
            }
        }

        [XmlAttribute("PaletteId")]
        public string PaletteId
        {
            get { return _paletteId; }
            set
            {
                if (_paletteId != value)
                {
                    _paletteId = value;
                    RaisePropertyChanged(@"PaletteId");
                }
            }
        }

        /// <summary>
        /// A 16-bit value, so a color ID lies in -32768 to 32767; it is 0 until set.
        /// </summary>
        [XmlAttribute("ColorId")]
        public Int16 ColorId
        {
            get { return _colorId; }
            set
            {
                if (_colorId != value)
                {
                    _colorId = value;
                    RaisePropertyChanged(@"ColorId");
                }
            }
        }

        #endregion

        #region IPellalixBaseElement

        /// <summary>
        /// Left out of XML, JSON and BSON, because it is fixed for the type and is never stored.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType => PellalixEntityType.PaletteColor;

        /// <summary>
        /// After the palettes and the system colors it links.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder => 120;

        /// <summary>
        /// Accepts every row, including empty IDs and color 0.
        /// </summary>
        public bool Validate()
        {
            return true;
        }

        #endregion

        #region Locals

        /// <summary>
        /// Empty rather than null by default, though a setter can still store null.
        /// </summary>
        private string _paletteColorId = string.Empty;
        private string _paletteId = string.Empty;
        private Int16 _colorId;

        #endregion
    }
}
