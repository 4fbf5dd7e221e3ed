using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A tile built from a tile template; MasterTileTemplateId names the stored template it
    /// follows.
    /// </summary>
    public class TilePresenter : BasePresenter
    {
        private string _masterTileTemplateId = string.Empty;
        private TileTemplate _tileTemplate;

        public TilePresenter()
        {
            Caption = "Tile";
            PresenterType = PresenterType.Tile;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.TilePresenter;
        }

        [XmlAttribute("MasterTileTemplateId")]
        public string MasterTileTemplateId
        {
            get { return _masterTileTemplateId; }
            set
            {
                if (_masterTileTemplateId != value)
                {
                    _masterTileTemplateId = value;
                    RaisePropertyChanged("MasterTileTemplateId");
                }
            }
        }

        /// <summary>
        /// The tile template embedded in the report; the tile template list reads its ID to show
        /// where a template is used.
        /// </summary>
        [XmlElement("TileTemplate")]
        public TileTemplate TileTemplate
        {
            get { return _tileTemplate; }
            set
            {
                if (_tileTemplate != value)
                {
                    _tileTemplate = value;
                    if (_tileTemplate != null)
                    {
                        _tileTemplate.PropertyChanged += _tileTemplate_PropertyChanged;
                    }
                    RaisePropertyChanged("TileTemplate");
                }
            }
        }

        private void _tileTemplate_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("TileTemplate");
        }

        public override object Copy()
        {
            // Round-trips through XML, so only serialized members reach the copy; a new ID keeps
            // it apart from the source.
            var copy = StringFunctions.Deserialize<TilePresenter>(StringFunctions.Serialize<TilePresenter>(this, null), null);
            copy.ID = Guid.NewGuid().ToString();
            return copy;
        }
    }
}
