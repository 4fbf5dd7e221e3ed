/*
 * Holds a border presenter's three brushes. Edits made inside any brush are forwarded as a change
 * of the matching presenter property, so a listener on the presenter alone sees them. Each setter
 * subscribes to the incoming brush and then raises the property's own name. Clone takes the base
 * copy and assigns cloned brushes through the same setters, so the copy listens to its own
 * brushes. Copy instead goes through XML serialization and gives the copy a new ID.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Pellalix.Common;
using Pellalix.Common.Utilities;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// A border drawn with a background, border and shadow brush.
    /// </summary>
    public class BorderPresenter : BasePresenter
    {
        private PellalixSimpleGradientBrush _backgroundBrush;
        private PellalixSimpleGradientBrush _borderBrush;
        private PellalixSimpleGradientBrush _shadowColor;

        /// <summary>
        /// Presets the caption, the presenter type, stretch alignment on both axes and the copy
        /// type; the three brushes start null until they are set.
        /// </summary>
        public BorderPresenter()
        {
            Caption = "Border";
            PresenterType = PresenterType.Border;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.BorderPresenter;
        }

        [XmlElement("BackgroundBrush")]
        public PellalixSimpleGradientBrush BackgroundBrush
        {
            get { return _backgroundBrush; }
            set
            {
                // Assigning the brush already held raises nothing and adds no second subscription.
                if (_backgroundBrush != value)
                {
                    _backgroundBrush = value;
                    if (_backgroundBrush != null)
                    {
                        // Edits inside the brush are re-raised as BackgroundBrush by the handler
                        // below; the border and shadow brushes are wired the same way.
                        _backgroundBrush.PropertyChanged += _backgroundBrush_PropertyChanged;
                    }
                    RaisePropertyChanged("BackgroundBrush");
                }
            }
        }

        private void _backgroundBrush_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("BackgroundBrush");
        }

        [XmlElement("BorderBrush")]
        public PellalixSimpleGradientBrush BorderBrush
        {
            get { return _borderBrush; }
            set
            {
                if (_borderBrush != value)
                {
                    _borderBrush = value;
                    if (_borderBrush != null)
                    {
                        _borderBrush.PropertyChanged += _borderBrush_PropertyChanged;
                    }
                    RaisePropertyChanged("BorderBrush");
                }
            }
        }

        private void _borderBrush_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("BorderBrush");
        }

        [XmlElement("ShadowColor")]
        public PellalixSimpleGradientBrush ShadowColor
        {
            get { return _shadowColor; }
            set
            {
                if (_shadowColor != value)
                {
                    _shadowColor = value;
                    if (_shadowColor != null)
                    {
                        _shadowColor.PropertyChanged += _shadowColor_PropertyChanged;
                    }
                    RaisePropertyChanged("ShadowColor");
                }
            }
        }

        private void _shadowColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ShadowColor");
        }

        /// <summary>
        /// Copies through base.Clone(), then gives the copy its own brushes.
        /// </summary>
        public override object Clone()
        {
            var copy = base.Clone() as BorderPresenter;
            // A base copy that is not a BorderPresenter makes the cast yield null, and that null
            // is returned as is.
            if (copy == null)
            {
                return copy;
            }

            // A null source brush gives a null brush on the copy through ?.; otherwise the cloned
            // brush goes through the setter, which subscribes the copy to it when it differs from
            // what the copy already holds.
            copy.BackgroundBrush = BackgroundBrush?.Clone() as PellalixSimpleGradientBrush;
            copy.BorderBrush = BorderBrush?.Clone() as PellalixSimpleGradientBrush;
            copy.ShadowColor = ShadowColor?.Clone() as PellalixSimpleGradientBrush;
            return copy;
        }

        public override object Copy()
        {
            // Round-trips through XML, so only serialized members reach the copy; a new ID keeps
            // it apart from the source.
            var copy = StringFunctions.Deserialize<BorderPresenter>(StringFunctions.Serialize<BorderPresenter>(this, null), null);
            copy.ID = Guid.NewGuid().ToString();
            return copy;
        }
    }
}
