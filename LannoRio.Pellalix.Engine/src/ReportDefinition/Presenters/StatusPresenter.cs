/*
 * Defines a three-level status presenter holding a gradient brush and a graphic for each of low,
 * medium and high. Each setter stores a new value only when it differs, subscribes to the new
 * object's PropertyChanged and re-raises nested edits under the property's own name. Brushes may
 * stay null, but the graphic getters create a ReportGraphic on first read, so they never return
 * null. Clone builds on base.Clone and then replaces all six nested objects with copies, while
 * Copy produces an independent instance by an XML round trip with a fresh ID.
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
    /// A status light: a low, medium and high brush and graphic.
    /// </summary>
    public class StatusPresenter : BasePresenter
    {
        /// <summary>
        /// Brushes have no lazy default: a presenter without one keeps null here and Clone carries
        /// that null through.
        /// </summary>
        private PellalixSimpleGradientBrush _lowBrush;
        private PellalixSimpleGradientBrush _mediumBrush;
        private PellalixSimpleGradientBrush _highBrush;
        private ReportGraphic _lowGraphic;
        private ReportGraphic _mediumGraphic;
        private ReportGraphic _highGraphic;

        /// <summary>
        /// These defaults are set before XmlSerializer applies stored values, so a loaded report's
        /// caption and alignment replace them.
        /// </summary>
        public StatusPresenter()
        {
            Caption = "Status";
            PresenterType = PresenterType.Status;
            HorizontalAlignment = "Stretch";
            VerticalAlignment = "Stretch";
            CopyType = CopyableObjectType.StatusPresenter;
        }

        [XmlElement("LowBrush")]
        public PellalixSimpleGradientBrush LowBrush
        {
            get { return _lowBrush; }
            set
            {
                // When a new brush is assigned, it is subscribed below so edits to its colours
                // surface as a LowBrush change on this presenter.
                if (_lowBrush != value)
                {
                    _lowBrush = value;
                    if (_lowBrush != null)
                    {
                        _lowBrush.PropertyChanged += _lowBrush_PropertyChanged;
                    }
                    RaisePropertyChanged("LowBrush");
                }
            }
        }

        /// <summary>
        /// Fires for either colour of the low brush; the colour name is dropped and the whole brush
        /// is reported.
        /// </summary>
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

        [XmlElement("LowGraphic")]
        public ReportGraphic LowGraphic
        {
            get
            {
                // Created on first read and subscribed at once, so an edit to the default graphic
                // reaches listeners like an assigned one. Because this never returns null,
                // serializing always writes a LowGraphic element, even for a presenter that never
                // set one.
                if (_lowGraphic == null)
                {
                    _lowGraphic = new ReportGraphic();
                    _lowGraphic.PropertyChanged += _lowGraphic_PropertyChanged;
                }
                return _lowGraphic;
            }
            set
            {
                if (_lowGraphic != value)
                {
                    _lowGraphic = value;
                    // An assigned null is stored, but the next read replaces it with a fresh
                    // default graphic.
                    if (_lowGraphic != null)
                    {
                        _lowGraphic.PropertyChanged += _lowGraphic_PropertyChanged;
                    }
                    RaisePropertyChanged("LowGraphic");
                }
            }
        }

        private void _lowGraphic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("LowGraphic");
        }

        [XmlElement("MediumGraphic")]
        public ReportGraphic MediumGraphic
        {
            get
            {
                // Same lazy default as LowGraphic: a read never returns null.
                if (_mediumGraphic == null)
                {
                    _mediumGraphic = new ReportGraphic();
                    _mediumGraphic.PropertyChanged += _mediumGraphic_PropertyChanged;
                }
                return _mediumGraphic;
            }
            set
            {
                if (_mediumGraphic != value)
                {
                    _mediumGraphic = value;
                    if (_mediumGraphic != null)
                    {
                        _mediumGraphic.PropertyChanged += _mediumGraphic_PropertyChanged;
                    }
                    RaisePropertyChanged("MediumGraphic");
                }
            }
        }

        private void _mediumGraphic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("MediumGraphic");
        }

        [XmlElement("HighGraphic")]
        public ReportGraphic HighGraphic
        {
            get
            {
                if (_highGraphic == null)
                {
                    _highGraphic = new ReportGraphic();
                    _highGraphic.PropertyChanged += _highGraphic_PropertyChanged;
                }
                return _highGraphic;
            }
            set
            {
                if (_highGraphic != value)
                {
                    _highGraphic = value;
                    if (_highGraphic != null)
                    {
                        _highGraphic.PropertyChanged += _highGraphic_PropertyChanged;
                    }
                    RaisePropertyChanged("HighGraphic");
                }
            }
        }

        private void _highGraphic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("HighGraphic");
        }

        /// <summary>
        /// Copies through base.Clone(), then gives the copy its own brushes and graphics.
        /// </summary>
        public override object Clone()
        {
            // base.Clone is cast to this type; if it yields something other than a
            // StatusPresenter, the cast gives null and that null is returned unchanged.
            var copy = base.Clone() as StatusPresenter;
            if (copy == null)
            {
                return copy;
            }

            // Brushes are cloned with ?. so a null brush stays null in the copy; each non-null one
            // becomes a new memberwise copy, and assigning it through the setter subscribes the
            // copy, not this presenter, to its changes.
            copy.LowBrush = LowBrush?.Clone() as PellalixSimpleGradientBrush;
            copy.MediumBrush = MediumBrush?.Clone() as PellalixSimpleGradientBrush;
            copy.HighBrush = HighBrush?.Clone() as PellalixSimpleGradientBrush;
            // The graphics are read through their getters, so cloning first creates any missing
            // graphic on this presenter and the copy always receives three graphics.
            copy.LowGraphic = LowGraphic.Clone() as ReportGraphic;
            copy.MediumGraphic = MediumGraphic.Clone() as ReportGraphic;
            copy.HighGraphic = HighGraphic.Clone() as ReportGraphic;
            return copy;
        }

        public override object Copy()
        {
            // Round-trips through XML, so only serialized members reach the copy; a new ID keeps
            // it apart from the source.
            var copy = StringFunctions.Deserialize<StatusPresenter>(StringFunctions.Serialize<StatusPresenter>(this, null), null);
            copy.ID = Guid.NewGuid().ToString();
            return copy;
        }
    }
}
