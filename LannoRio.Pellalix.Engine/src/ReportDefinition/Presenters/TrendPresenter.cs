/*
 * Holds a trend indicator's three gradient brushes and its trend graphic, each saved as an XML
 * element. Every setter raises PropertyChanged under its own name and subscribes to the new
 * object's PropertyChanged. As a result, an edit inside a brush or the graphic reaches the
 * presenter's listeners under the same name as a replacement would. Clone goes through the base
 * class and then assigns fresh clones of the brushes and graphic. Copy rebuilds the presenter from
 * XML and gives it a new ID.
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
    /// A trend indicator: a low, medium and high brush and a trend graphic.
    /// </summary>
    public class TrendPresenter : BasePresenter
    {
        /// <summary>
        /// The brushes start null and stay so until set; only TrendGraphic is created on demand.
        /// </summary>
        private PellalixSimpleGradientBrush _lowBrush;
        private PellalixSimpleGradientBrush _mediumBrush;
        private PellalixSimpleGradientBrush _highBrush;
        private ReportGraphic _trendGraphic;

        public TrendPresenter()
        {
            Caption = "Trend";
            PresenterType = PresenterType.Trend;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.TrendPresenter;
        }

        [XmlElement("LowBrush")]
        public PellalixSimpleGradientBrush LowBrush
        {
            get { return _lowBrush; }
            set
            {
                if (_lowBrush != value)
                {
                    _lowBrush = value;
                    // A null brush is stored and announced but gets no subscription.
                    if (_lowBrush != null)
                    {
                        // Edits inside the brush are reported as LowBrush, so a listener on the
                        // presenter reacts to a changed brush, not only to a new one.
                        _lowBrush.PropertyChanged += _lowBrush_PropertyChanged;
                    }
                    RaisePropertyChanged("LowBrush");
                }
            }
        }

        private void _lowBrush_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("LowBrush");
        }

        [XmlElement("MediumBrush")]
        public PellalixSimpleGradientBrush MediumBrush
        {
            get { return _mediumBrush; }
            set
            {
                if (_mediumBrush != value)
                {
                    _mediumBrush = value;
                    if (_mediumBrush != null)
                    {
                        _mediumBrush.PropertyChanged += _mediumBrush_PropertyChanged;
                    }
                    RaisePropertyChanged("MediumBrush");
                }
            }
        }

        private void _mediumBrush_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("MediumBrush");
        }

        [XmlElement("HighBrush")]
        public PellalixSimpleGradientBrush HighBrush
        {
            get { return _highBrush; }
            set
            {
                if (_highBrush != value)
                {
                    _highBrush = value;
                    if (_highBrush != null)
                    {
                        _highBrush.PropertyChanged += _highBrush_PropertyChanged;
                    }
                    RaisePropertyChanged("HighBrush");
                }
            }
        }

        private void _highBrush_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("HighBrush");
        }

        [XmlElement("TrendGraphic")]
        public ReportGraphic TrendGraphic
        {
            get
            {
                // Created on first read, so the getter never returns null. XML serialization reads
                // it too, so a saved or copied presenter carries a TrendGraphic element, empty if
                // none was set. Creating it raises no PropertyChanged.
                if (_trendGraphic == null)
                {
                    _trendGraphic = new ReportGraphic();
                    _trendGraphic.PropertyChanged += _trendGraphic_PropertyChanged;
                }
                return _trendGraphic;
            }
            set
            {
                if (_trendGraphic != value)
                {
                    _trendGraphic = value;
                    // Null may be stored, but the next read replaces it with a new empty graphic.
                    if (_trendGraphic != null)
                    {
                        _trendGraphic.PropertyChanged += _trendGraphic_PropertyChanged;
                    }
                    RaisePropertyChanged("TrendGraphic");
                }
            }
        }

        private void _trendGraphic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("TrendGraphic");
        }

        /// <summary>
        /// Copies through base.Clone(), then gives the copy its own brushes and graphic.
        /// </summary>
        public override object Clone()
        {
            var copy = base.Clone() as TrendPresenter;
            // If base.Clone() yields something other than a TrendPresenter, null is returned
            // before any member is touched.
            if (copy == null)
            {
                return copy;
            }

            // Null brushes stay null through ?. ; going through the setters subscribes the copy to
            // its own cloned brushes, so its events follow them rather than the originals.
            copy.LowBrush = LowBrush?.Clone() as PellalixSimpleGradientBrush;
            copy.MediumBrush = MediumBrush?.Clone() as PellalixSimpleGradientBrush;
            copy.HighBrush = HighBrush?.Clone() as PellalixSimpleGradientBrush;
            // No null check is needed here, because the getter supplies an empty graphic when none
            // is set.
            copy.TrendGraphic = TrendGraphic.Clone() as ReportGraphic;
            return copy;
        }

        public override object Copy()
        {
            // Round-trips through XML, so only serialized members reach the copy; a new ID keeps
            // it apart from the source.
            var copy = StringFunctions.Deserialize<TrendPresenter>(StringFunctions.Serialize<TrendPresenter>(this, null), null);
            // The new GUID string replaces the ID that the XML carried over from this presenter.
            copy.ID = Guid.NewGuid().ToString();
            return copy;
        }
    }
}
