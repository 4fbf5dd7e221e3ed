/*
 * Holds an image presenter's graphic, creating an empty one on first read so callers never get
 * null, and re-raises edits inside the graphic as a Graphic change. Clone assigns a cloned graphic
 * through the setter; Copy round-trips through XML with a new ID.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// An image.
    /// </summary>
    public class ImagePresenter : BasePresenter
    {
        private ReportGraphic _graphic;

        public ImagePresenter()
        {
            Caption = "Image";
            PresenterType = PresenterType.Image;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.ImagePresenter;
        }

        [XmlElement("Graphic")]
        public ReportGraphic Graphic
        {
            get
            {
                // Lazily built and hooked here, so even after Graphic is set to null the next read
                // yields a fresh empty graphic, never null.
                if (_graphic == null)
                {
                    _graphic = new ReportGraphic();
                    _graphic.PropertyChanged += _graphic_PropertyChanged;
                }
                return _graphic;
            }
            set
            {
                if (_graphic != value)
                {
                    _graphic = value;
                    if (_graphic != null)
                    {
                        // A null value is stored as is; the getter replaces it on the next read.
                        _graphic.PropertyChanged += _graphic_PropertyChanged;
                    }
                    RaisePropertyChanged("Graphic");
                }
            }
        }

        private void _graphic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Graphic");
        }

        /// <summary>
        /// Copies through base.Clone(), then gives the copy its own graphic.
        /// </summary>
        public override object Clone()
        {
            var copy = base.Clone() as ImagePresenter;
            if (copy == null)
            {
                return copy;
            }

            // No null check is needed here: reading Graphic creates a graphic when none is held,
            // so the copy always receives a clone.
            copy.Graphic = Graphic.Clone() as ReportGraphic;
            return copy;
        }

        public override object Copy()
        {
            // Round-trips through XML, so only serialized members reach the copy; a new ID keeps
            // it apart from the source.
            var copy = StringFunctions.Deserialize<ImagePresenter>(StringFunctions.Serialize<ImagePresenter>(this, null), null);
            copy.ID = Guid.NewGuid().ToString();
            return copy;
        }
    }
}
