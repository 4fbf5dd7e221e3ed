/*
 * Holds the settings of a funnel chart in a report definition. These are the data columns that
 * feed values, categories, labels, tooltips and colors, funnel shape values kept as text, the
 * palette choice and the legend options. Every property setter stores a value only when it differs
 * from the current one and then raises PropertyChanged with that property's name, so listeners
 * hear only real changes. Clone builds on the base clone and gives the copy its own click-action
 * list. Copy round-trips the presenter through serialization and assigns a new ID.
 */
using Pellalix.Common.Collections;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities.Presenters;
using System;
using System.Collections.Specialized;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    /// <summary>
    /// Beside the column bindings it carries three palette settings: an enum choice, a custom brush
    /// list and a system palette name.
    /// </summary>
    public class FunnelPresenter : BasePresenter, IPalettePresenter
    {
        /// <summary>
        /// Column bindings start as empty strings, so an unset column reads as "" rather than null.
        /// </summary>
        string valueColumn = "";
        string categoryColumn = "";
        string labelColumn = "";
        string tooltipColumn = "";
        string colorColumn = "";

        /// <summary>
        /// The defaults set here are the caption, the funnel presenter type, stretching in both
        /// directions and the copy-type tag. It also subscribes its own handler to PropertyChanged.
        /// </summary>
        public FunnelPresenter() : base()
        {
            Caption = "Funnel";
            PresenterType = PresenterType.Funnel;
            this.HorizontalAlignment = "Stretch";
            this.VerticalAlignment = "Stretch";
            CopyType = global::Pellalix.Common.CopyableObjectType.FunnelPresenter;
            this.PropertyChanged += FunnelPresenter_PropertyChanged;
        }

        [XmlAttribute("ValueColumn")]
        public string ValueColumn
        {
            get { return valueColumn; }
            set
            {
                // The comparison is by string value, so setting "Amount" twice raises
                // PropertyChanged only the first time.
                if (valueColumn != value)
                {
                    valueColumn = value;
                    RaisePropertyChanged("ValueColumn");
                }
            }
        }

        [XmlAttribute("CategoryColumn")]
        public string CategoryColumn
        {
            get { return categoryColumn; }
            set
            {
                if (categoryColumn != value)
                {
                    categoryColumn = value;
                    RaisePropertyChanged("CategoryColumn");
                }
            }
        }

        [XmlAttribute("LabelColumn")]
        public string LabelColumn
        {
            get { return labelColumn; }
            set
            {
                if (labelColumn != value)
                {
                    labelColumn = value;
                    RaisePropertyChanged("LabelColumn");
                }
            }
        }

        [XmlAttribute("TooltipColumn")]
        public string TooltipColumn
        {
            get { return tooltipColumn; }
            set
            {
                if (tooltipColumn != value)
                {
                    tooltipColumn = value;
                    RaisePropertyChanged("TooltipColumn");
                }
            }
        }

        [XmlAttribute("ColorColumn")]
        public string ColorColumn
        {
            get { return colorColumn; }
            set
            {
                if (colorColumn != value)
                {
                    colorColumn = value;
                    RaisePropertyChanged("ColorColumn");
                }
            }
        }

        private void FunnelPresenter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The shape settings are kept as raw text with an empty default; nothing in this class
        /// parses or checks them.
        /// </summary>
        string _dynamicSlope = string.Empty;
        [XmlAttribute("DynamicSlope")]
        public string DynamicSlope
        {
            get { return _dynamicSlope; }
            set
            {
                if (_dynamicSlope != value)
                {
                    _dynamicSlope = value;
                    RaisePropertyChanged("DynamicSlope");
                }
            }
        }

        string _dynamicHeight = string.Empty;
        [XmlAttribute("DynamicHeight")]
        public string DynamicHeight
        {
            get { return _dynamicHeight; }
            set
            {
                if (_dynamicHeight != value)
                {
                    _dynamicHeight = value;
                    RaisePropertyChanged("DynamicHeight");
                }
            }
        }

        string _neckRatio = string.Empty;
        [XmlAttribute("NeckRatio")]
        public string NeckRatio
        {
            get { return _neckRatio; }
            set
            {
                if (_neckRatio != value)
                {
                    _neckRatio = value;
                    RaisePropertyChanged("NeckRatio");
                }
            }
        }

        public override object Clone()
        {
            // If the base clone is not a FunnelPresenter, the cast yields null and null is
            // returned without touching click actions.
            FunnelPresenter copy = base.Clone() as FunnelPresenter;
            if (copy == null)
                return copy;

            // A fresh collection is created so that adding or removing actions on the copy leaves
            // the original's list unchanged.
            copy.ClickActions = new ObservableCollectionEx<ReportClickAction>();
            foreach (var item in this.ClickActions)
            {
                // Each action is copied through its own Clone. A result that is not a
                // ReportClickAction becomes null through the cast and is added as null.
                copy.ClickActions.Add(item.Clone() as ReportClickAction);
            }

            return copy;
        }

        public override object Copy()
        {
            // Produces an independent instance by serializing this presenter to a string and
            // deserializing it back.
            var copy = StringFunctions.Deserialize<FunnelPresenter>(StringFunctions.Serialize<FunnelPresenter>(this, null), null);
            // The copy gets a new GUID so it does not share an identity with the source presenter.
            copy.ID = Guid.NewGuid().ToString();
            return copy;
        }

        private PellalixChartPalette _chartPalette = PellalixChartPalette.Default;
        [XmlAttribute("ChartPalette")]
        public PellalixChartPalette ChartPalette
        {
            get
            {
                return _chartPalette;
            }
            set
            {
                if (_chartPalette != value)
                {
                    _chartPalette = value;
                    RaisePropertyChanged("ChartPalette");
                }
            }
        }

        private ObservableCollectionEx<PellalixSimpleGradientBrush> _customPalette;
        [XmlArray("CustomPalette")]
        public ObservableCollectionEx<PellalixSimpleGradientBrush> CustomPalette
        {
            get
            {
                // The collection is created lazily on first read, and only this lazily created
                // collection is hooked to CollectionChanged. A collection assigned through the
                // setter is not subscribed here, so edits inside it do not raise a CustomPalette
                // change from this class.
                if (_customPalette == null)
                {
                    _customPalette = new ObservableCollectionEx<PellalixSimpleGradientBrush>();
                    _customPalette.CollectionChanged += _customPalette_CollectionChanged;
                }

                return _customPalette;
            }
            set
            {
                // This is a reference comparison: assigning a different collection raises a change
                // even when its brushes are the same.
                if (_customPalette != value)
                {
                    _customPalette = value;
                    RaisePropertyChanged("CustomPalette");
                }
            }
        }

        private string _systemPalette = string.Empty;

        [System.Xml.Serialization.XmlAttribute("SystemPalette")]
        public string SystemPalette
        {
            get
            {
                return _systemPalette;
            }
            set
            {
                if (_systemPalette != value)
                {
                    _systemPalette = value;
                    RaisePropertyChanged("SystemPalette");
                }
            }
        }

        /// <summary>
        /// Turns add, remove and replace on the custom palette into a CustomPalette property
        /// change, so PropertyChanged listeners need not watch the collection itself.
        /// </summary>
        private void _customPalette_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("CustomPalette");
        }

        /// <summary>
        /// The legend is shown by default, placed on the right, with a font size stored as the text
        /// "10".
        /// </summary>
        private bool _showLegend = true;

        [XmlAttribute("ShowLegend")]
        public bool ShowLegend
        {
            get { return _showLegend; }
            set
            {
                if (_showLegend != value)
                {
                    _showLegend = value;
                    RaisePropertyChanged("ShowLegend");
                }
            }
        }

        private LegendPosition _legendPosition = LegendPosition.Right;
        [XmlAttribute("LegendPosition")]
        public LegendPosition LegendPosition
        {
            get { return _legendPosition; }
            set
            {
                if (_legendPosition != value)
                {
                    _legendPosition = value;
                    RaisePropertyChanged("LegendPosition");
                }
            }
        }

        private string _legendFontSize = "10";
        [XmlAttribute("LegendFontSize")]
        public string LegendFontSize
        {
            get { return _legendFontSize; }
            set
            {
                if (_legendFontSize != value)
                {
                    _legendFontSize = value;
                    RaisePropertyChanged("LegendFontSize");
                }
            }
        }

        /// <summary>
        /// There is no funnel-specific preparation; the call only forwards every color, margin,
        /// size and translation argument to the base presenter.
        /// </summary>
        public override void PreparePresenterForClient(Func<object, object, object, object, string> colorFunction, object colorArg1, object colorArg2, Func<object, object, string> marginFunction, Func<object, string> sizeFunction, Func<object, object, string> translationFunction, object translationArg)
        {
            base.PreparePresenterForClient(colorFunction, colorArg1, colorArg2, marginFunction, sizeFunction, translationFunction, translationArg);
        }
    }
}
