/*
 * Holds the chart-wide settings shared by chart presenters: series type, palette choice, legend
 * visibility, layout and text, table-selection highlighting and zoom. Each setter stores a value
 * only when it differs and then raises PropertyChanged, and the custom palette collection reports
 * its own edits as a CustomPalette change. The scalar settings are written as XML attributes and
 * CustomPalette as an XML array. Before the presenter is sent to a client,
 * PreparePresenterForClient runs the base preparation and then rewrites each custom palette start
 * color through the caller's color function.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Pellalix.Common.Collections;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities.Presenters;
using System.Collections.Specialized;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    public class BaseChartPresenter : BasePresenter, IPalettePresenter
    {
        /// <summary>
        /// No initializer, so SeriesType starts at the enum's zero value until a report sets it.
        /// </summary>
        private PellalixChartSeriesType _seriesType;
        [XmlAttribute("SeriesType")]
        public PellalixChartSeriesType SeriesType
        {
            get { return _seriesType; }
            set
            {
                if (_seriesType != value)
                {
                    _seriesType = value;
                    RaisePropertyChanged("SeriesType");
                    // SeriesTypeSectionMismatch is announced as well, so bindings to it re-read
                    // whenever the series type changes.
                    RaisePropertyChanged("SeriesTypeSectionMismatch");
                }
            }
        }

        /// <summary>
        /// The setter changes only this choice; it does not clear SystemPalette or CustomPalette.
        /// </summary>
        private PellalixChartPalette _chartPalette = PellalixChartPalette.Default;
        [XmlAttribute("ChartPalette")]
        public PellalixChartPalette ChartPalette
        {
            get { return _chartPalette; }
            set
            {
                if (_chartPalette != value)
                {
                    _chartPalette = value;
                    RaisePropertyChanged("ChartPalette");
                }
            }
        }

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

        /// <summary>
        /// Kept as free text with a default of "0", and the setter does not check its format.
        /// </summary>
        private string _legendMargin = "0";
        /// <summary>
        /// Chart: "margin-left" - Value
        /// Maps: "chart-padding" - margin-left,margin-right,margin-top,margin-bottom ; left,right,top,bottom;
        /// </summary>
        [XmlAttribute("LegendMargin")]
        public string LegendMargin
        {
            get { return _legendMargin; }
            set
            {
                if (_legendMargin != value)
                {
                    _legendMargin = value;
                    RaisePropertyChanged("LegendMargin");
                }
            }
        }

        private LegendOrientation _legendOrientation = LegendOrientation.Vertical;
        /// <summary>
        /// AmChart only.
        /// </summary>
        [XmlAttribute("LegendOrientation")]
        public LegendOrientation LegendOrientation
        {
            get { return _legendOrientation; }
            set
            {
                if (_legendOrientation != value)
                {
                    _legendOrientation = value;
                    RaisePropertyChanged("LegendOrientation");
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

        /// <summary>
        /// Also kept as text, with a default of "10", and not validated here.
        /// </summary>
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

        private string _legendTitle = string.Empty;
        [XmlAttribute("LegendTitle")]
        public string LegendTitle
        {
            get { return _legendTitle; }
            set
            {
                if (_legendTitle != value)
                {
                    _legendTitle = value;
                    RaisePropertyChanged("LegendTitle");
                }
            }
        }

        private LegendMarkerSizeType legendMarkerSize = LegendMarkerSizeType.Normal;
        /// <summary>
        /// AmChart only.
        /// </summary>
        [XmlAttribute("LegendMarkerSize")]
        public LegendMarkerSizeType LegendMarkerSize
        {
            get { return legendMarkerSize; }
            set
            {
                if (legendMarkerSize != value)
                {
                    legendMarkerSize = value;
                    RaisePropertyChanged("LegendMarkerSize");
                }
            }
        }

        /// <summary>
        /// Created on first read with handlers that raise CustomPalette on any add, remove or
        /// collection property change, so reading the property never returns null.
        /// </summary>
        private ObservableCollectionEx<PellalixSimpleGradientBrush> _customPalette;
        [XmlArray("CustomPalette")]
        public ObservableCollectionEx<PellalixSimpleGradientBrush> CustomPalette
        {
            get
            {
                if (_customPalette == null)
                {
                    _customPalette = new ObservableCollectionEx<PellalixSimpleGradientBrush>();
                    _customPalette.CollectionChanged += _customPalette_CollectionChanged;
                    _customPalette.PropertyChanged += BaseChartPresenter_PropertyChanged;
                }
                return _customPalette;
            }
            set
            {
                if (_customPalette != value)
                {
                    _customPalette = value;
                    RaisePropertyChanged("CustomPalette");
                }
            }
        }

        /// <summary>
        /// Subscribed only to the custom palette collection, in the CustomPalette getter; it
        /// re-raises CustomPalette so bound palette editors refresh.
        /// </summary>
        void BaseChartPresenter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("CustomPalette");
        }

        /// <summary>
        /// Free text, empty by default; nothing here checks it against ChartPalette or
        /// CustomPalette.
        /// </summary>
        private string _systemPalette = string.Empty;
        [XmlAttribute("SystemPalette")]
        public string SystemPalette
        {
            get { return _systemPalette; }
            set
            {
                if (_systemPalette != value)
                {
                    _systemPalette = value;
                    RaisePropertyChanged("SystemPalette");
                }
            }
        }

        void _customPalette_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("CustomPalette");
        }

        /// <summary>
        /// This and EnableZoom both start false, because bool fields default to false.
        /// </summary>
        private bool _highlightTableSelection;
        [XmlAttribute("HighlightTableSelection")]
        public bool HighlightTableSelection
        {
            get { return _highlightTableSelection; }
            set
            {
                if (_highlightTableSelection != value)
                {
                    _highlightTableSelection = value;
                    RaisePropertyChanged("HighlightTableSelection");
                }
            }
        }

        private bool _enableZoom;
        [XmlAttribute("EnableZoom")]
        public bool EnableZoom
        {
            get { return _enableZoom; }
            set
            {
                if (_enableZoom != value)
                {
                    _enableZoom = value;
                    RaisePropertyChanged("EnableZoom");
                }
            }
        }

        /// <summary>
        /// Sets the base Caption; a derived constructor runs after this one and can replace it.
        /// </summary>
        public BaseChartPresenter()
        {
            Caption = "BaseChartPresenter";
        }

        /// <summary>
        /// Calls the base preparation first with the same arguments, then changes only the custom
        /// palette start colors; this method alters no other brush field.
        /// </summary>
        public override void PreparePresenterForClient(Func<object, object, object, object, string> colorFunction, object colorArg1, object colorArg2, Func<object, object, string> marginFunction, Func<object, string> sizeFunction, Func<object, object, string> translationFunction, object translationArg)
        {
            base.PreparePresenterForClient(colorFunction, colorArg1, colorArg2, marginFunction, sizeFunction, translationFunction, translationArg);

            // Reading CustomPalette creates an empty collection when none exists, so a presenter
            // without a custom palette ends up with an empty one and the loop does nothing.
            if (CustomPalette != null)
            {
                foreach (PellalixSimpleGradientBrush grad in CustomPalette)
                {
                    // A non-empty color X becomes colorFunction(X, colorArg1, colorArg2, null),
                    // while a null or empty color becomes string.Empty without calling the
                    // function. Calling this method twice passes already converted colors through
                    // the function again.
                    grad.StartColor = !string.IsNullOrEmpty(grad.StartColor) ? colorFunction(grad.StartColor, colorArg1, colorArg2, null) : string.Empty;
                }
            }
        }
    }
}
