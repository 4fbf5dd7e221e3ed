using System.ComponentModel;
namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
	using global::Pellalix.Common;

	using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;

	using System;

	/// <summary>
	/// To ease the copy, paste and restore, the serie definition is held in this class that is copyable
	/// </summary>
	public class ChartSeries : BaseChartSeries, INotifyPropertyChanged, ICopyableObject
	{
		/// <summary>
		/// Every setter below raises a change only when the new value differs from the stored one,
		/// so assigning the same value again notifies nobody. Strings compare by value, and null
		/// and empty count as different.
		/// </summary>
		private PellalixChartType _chartType;
		private string _gap = string.Empty;
		/// <summary>
		/// The series gap starts at 1, not 0, so a fresh series is not laid out as if no gap were
		/// set.
		/// </summary>
		private double _seriesGap = 1;
		private double _seriesSpacing;
		private string _interpolate = string.Empty;
		private string _zero = string.Empty;
		/// <summary>
		/// A new series shows its series label in the legend until this is changed.
		/// </summary>
		private string _legendDisplayMode = "SeriesLabel";
		private PellalixPointLabelType _pointLabelType;
		private string _pointLabelFormat = string.Empty;
		private string _pointLabelTemplate = string.Empty;
		private string _pointTooltipFormat = string.Empty;
		private bool _pointTooltipUseTemplate;
		private string _pointTooltipTemplate = string.Empty;
		private string _pointTooltipDefaultExcludedColumns = string.Empty;
		private string _pointLabelAlignment = string.Empty;
		private string _lineColor = string.Empty;
		private string _lineFillColor = string.Empty;
		private bool _hideLine;
		private string _symbolMarker = string.Empty;
		/// <summary>
		/// Unlike the other string settings, this one and the next start as null, so XmlSerializer
		/// leaves their attributes out until a value is set.
		/// </summary>
		private string _symbolSize;
		private string _symbolThickness;
		private string _symbolFillColor = string.Empty;
		private string _symbolLineColor = string.Empty;
		private bool _useOverlay;
		/// <summary>
		/// High/low points, point tooltips and markers start switched on. The other flags start
		/// off.
		/// </summary>
		private bool _showHighLow = true;
		private bool _showLabels;
		private bool _showPointTooltips = true;
		private bool _showMarkers = true;
		private ResultSection _serieColorSection;
		private bool _dynamicSlope;
		private bool _dynamicHeight;
		/// <summary>
		/// The neck ratio is kept as the text "0", not as a number, like the other size settings
		/// held as strings.
		/// </summary>
		private string _neckRatio = "0";
	    private bool useAllColumnsAfter;

	    /// <summary>
		/// Default constructor, Initialize CopyType
		/// </summary>
		public ChartSeries()
		{
			// Marks the object for the copy and paste logic, so a pasted object can be recognised
			// as a chart series.
			CopyType = CopyableObjectType.ChartSeries;
		}

		/// <summary>
		/// Gets or sets the type of the chart.
		/// </summary>
		/// <value>
		/// The type of the chart.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("ChartType")]
		public PellalixChartType ChartType
		{
			get { return _chartType; }
			set
			{
				if (_chartType != value)
				{
					_chartType = value;
					RaisePropertyChanged("ChartType");
				}
			}
		}

		/// <summary>
		/// Gets or sets the gap.
		/// </summary>
		/// <value>
		/// The gap.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("Gap")]
		public string Gap
		{
			get { return _gap; }
			set
			{
				if (_gap != value)
				{
					_gap = value;
					RaisePropertyChanged("Gap");
				}
			}
		}

		/// <summary>
		/// Gets or sets the series gap.
		/// </summary>
		/// <value>
		/// The series gap.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("SeriesGap")]
		public double SeriesGap
		{
			get { return _seriesGap; }
			set
			{
				// Double comparison uses !=, so NaN never equals itself. Assigning NaN therefore
				// raises a change every time, even when NaN is already stored.
				if (_seriesGap != value)
				{
					_seriesGap = value;
					RaisePropertyChanged("SeriesGap");
				}
			}
		}

		/// <summary>
		/// Gets or sets the series spacing.
		/// </summary>
		/// <value>
		/// The series spacing.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("SeriesSpacing")]
		public double SeriesSpacing
		{
			get { return _seriesSpacing; }
			set
			{
				if (_seriesSpacing != value)
				{
					_seriesSpacing = value;
					RaisePropertyChanged("SeriesSpacing");
				}
			}
		}

		/// <summary>
		/// Gets or sets the interpolate.
		/// </summary>
		/// <value>
		/// The interpolate.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("Interpolate")]
		public string Interpolate
		{
			get { return _interpolate; }
			set
			{
				if (_interpolate != value)
				{
					_interpolate = value;
					RaisePropertyChanged("Interpolate");
				}
			}
		}

		/// <summary>
		/// Gets or sets the zero.
		/// </summary>
		/// <value>
		/// The zero.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("Zero")]
		public string Zero
		{
			get { return _zero; }
			set
			{
				if (_zero != value)
				{
					_zero = value;
					RaisePropertyChanged("Zero");
				}
			}
		}

		/// <summary>
		/// Gets or sets the legend display mode.
		/// </summary>
		/// <value>
		/// The legend display mode.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("LegendDisplayMode")]
		public string LegendDisplayMode
		{
			get { return _legendDisplayMode; }
			set
			{
				if (_legendDisplayMode != value)
				{
					_legendDisplayMode = value;
					RaisePropertyChanged("LegendDisplayMode");
				}
			}
		}

		/// <summary>
		/// Gets or sets the type of the point label.
		/// </summary>
		/// <value>
		/// The type of the point label.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("PointLabelType")]
		public PellalixPointLabelType PointLabelType
		{
			get { return _pointLabelType; }
			set
			{
				if (_pointLabelType != value)
				{
					_pointLabelType = value;
					RaisePropertyChanged("PointLabelType");
				}
			}
		}

		/// <summary>
		/// Gets or sets the point label format.
		/// </summary>
		/// <value>
		/// The point label format.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("PointLabelFormat")]
		public string PointLabelFormat
		{
			get { return _pointLabelFormat; }
			set
			{
				if (_pointLabelFormat != value)
				{
					_pointLabelFormat = value;
					RaisePropertyChanged("PointLabelFormat");
				}
			}
		}

		/// <summary>
		/// Gets or sets the point label template.
		/// </summary>
		/// <value>
		/// The point label template.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("PointLabelTemplate")]
		public string PointLabelTemplate
		{
			get { return _pointLabelTemplate; }
			set
			{
				if (_pointLabelTemplate != value)
				{
					_pointLabelTemplate = value;
					RaisePropertyChanged("PointLabelTemplate");
				}
			}
		}

		/// <summary>
		/// Gets or sets the point tooltip format.
		/// </summary>
		/// <value>
		/// The point tooltip format.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("PointTooltipFormat")]
		public string PointTooltipFormat
		{
			get { return _pointTooltipFormat; }
			set
			{
				if (_pointTooltipFormat != value)
				{
					_pointTooltipFormat = value;
					RaisePropertyChanged("PointTooltipFormat");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [point tooltip use template].
		/// </summary>
		/// <value>
		/// <b>true</b> if [point tooltip use template]; otherwise, <b>false</b>.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("PointTooltipUseTemplate")]
		public bool PointTooltipUseTemplate
		{
			get { return _pointTooltipUseTemplate; }
			set
			{
				if (_pointTooltipUseTemplate != value)
				{
					_pointTooltipUseTemplate = value;
					RaisePropertyChanged("PointTooltipUseTemplate");
				}
			}
		}

		/// <summary>
		/// Gets or sets the point tooltip template.
		/// </summary>
		/// <value>
		/// The point tooltip template.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("PointTooltipTemplate")]
		public string PointTooltipTemplate
		{
			get { return _pointTooltipTemplate; }
			set
			{
				if (_pointTooltipTemplate != value)
				{
					_pointTooltipTemplate = value;
					RaisePropertyChanged("PointTooltipTemplate");
				}
			}
		}

		/// <summary>
		/// Gets or sets the PointTooltipDefaultExcludedColumns.
		/// </summary>
		/// <value>
		/// The <remarks>PointTooltipDefaultExcludedColumns</remarks>.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("PointTooltipDefaultExcludedColumns")]
		public string PointTooltipDefaultExcludedColumns
		{
			get
			{
				return this._pointTooltipDefaultExcludedColumns;
			}
			set
			{
				if (_pointTooltipDefaultExcludedColumns != value)
				{
					_pointTooltipDefaultExcludedColumns = value;
					RaisePropertyChanged("PointTooltipDefaultExcludedColumns");
				}
			}
		}

		/// <summary>
		/// Gets or sets the point label alignment.
		/// </summary>
		/// <value>
		/// The point label alignment.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("PointLabelAlignment")]
		public string PointLabelAlignment
		{
			get { return _pointLabelAlignment; }
			set
			{
				if (_pointLabelAlignment != value)
				{
					_pointLabelAlignment = value;
					RaisePropertyChanged("PointLabelAlignment");
				}
			}
		}

		/// <summary>
		/// Gets or sets the color/fill color of the line. Use only one of them, not both!
		/// </summary>
		/// <value>
		/// The color of the line.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("LineColor")]
		public string LineColor
		{
			get { return _lineColor; }
			set
			{
				if (_lineColor != value)
				{
					_lineColor = value;
					RaisePropertyChanged("LineColor");
				}
			}
		}

		/// <summary>
		/// Gets or sets the color/fill color of the line. Use only one of them, not both!
		/// </summary>
		/// <value>
		/// The color of the line.
		/// </value>
		[Obsolete("No longer supported. Use LineColor instead")]
		[System.Xml.Serialization.XmlAttribute("LineFillColor")]
		public string LineFillColor
		{
			get { return _lineFillColor; }
			set
			{
				if (_lineFillColor != value)
				{
					_lineFillColor = value;
					RaisePropertyChanged("LineFillColor");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [hide line].
		/// </summary>
		/// <value>
		/// <b>true</b> if [hide line]; otherwise, <b>false</b>.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("HideLine")]
		public bool HideLine
		{
			get { return _hideLine; }
			set
			{
				if (_hideLine != value)
				{
					_hideLine = value;
					RaisePropertyChanged("HideLine");
				}
			}
		}

		/// <summary>
		/// Gets or sets the symbol marker.
		/// </summary>
		/// <value>
		/// The symbol marker.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("SymbolMarker")]
		public string SymbolMarker
		{
			get { return _symbolMarker; }
			set
			{
				if (_symbolMarker != value)
				{
					_symbolMarker = value;
					RaisePropertyChanged("SymbolMarker");
				}
			}
		}

		/// <summary>
		/// Gets or sets the size of the symbol.
		/// </summary>
		/// <value>
		/// The size of the symbol.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("SymbolSize")]
		public string SymbolSize
		{
			get { return _symbolSize; }
			set
			{
				if (_symbolSize != value)
				{
					_symbolSize = value;
					RaisePropertyChanged("SymbolSize");
				}
			}
		}

		/// <summary>
		/// Gets or sets the thickness of the symbol.
		/// </summary>
		/// <value>
		/// The thickness of the symbol.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("SymbolThickness")]
		public string SymbolThickness
		{
			get { return _symbolThickness; }
			set
			{
				if (_symbolThickness != value)
				{
					_symbolThickness = value;
					RaisePropertyChanged("SymbolThickness");
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the symbol fill.
		/// </summary>
		/// <value>
		/// The color of the symbol fill.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("SymbolFillColor")]
		public string SymbolFillColor
		{
			get { return _symbolFillColor; }
			set
			{
				if (_symbolFillColor != value)
				{
					_symbolFillColor = value;
					RaisePropertyChanged("SymbolFillColor");
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the symbol line.
		/// </summary>
		/// <value>
		/// The color of the symbol line.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("SymbolLineColor")]
		public string SymbolLineColor
		{
			get { return _symbolLineColor; }
			set
			{
				if (_symbolLineColor != value)
				{
					_symbolLineColor = value;
					RaisePropertyChanged("SymbolLineColor");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [use overlay].
		/// </summary>
		/// <value>
		/// <b>true</b> if [use overlay]; otherwise, <b>false</b>.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("UseOverlay")]
		public bool UseOverlay
		{
			get { return _useOverlay; }
			set
			{
				if (_useOverlay != value)
				{
					_useOverlay = value;
					RaisePropertyChanged("UseOverlay");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [show labels].
		/// </summary>
		/// <value>
		/// <b>true</b> if [show labels]; otherwise, <b>false</b>.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("ShowLabels")]
		public bool ShowLabels
		{
			get { return _showLabels; }
			set
			{
				if (_showLabels != value)
				{
					_showLabels = value;
					RaisePropertyChanged("ShowLabels");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [show High_ Low points].
		/// </summary>
		/// <value>
		/// <b>true</b> if [show High_ Low points]; otherwise, <b>false</b>.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("ShowHighLow")]
		public bool ShowHighLow
		{
			get { return _showHighLow; }
			set
			{
				if (_showHighLow != value)
				{
					_showHighLow = value;
					RaisePropertyChanged("ShowHighLow");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [show point tooltips].
		/// </summary>
		/// <value>
		/// <b>true</b> if [show point tooltips]; otherwise, <b>false</b>.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("ShowPointTooltips")]
		public bool ShowPointTooltips
		{
			get { return _showPointTooltips; }
			set
			{
				if (_showPointTooltips != value)
				{
					_showPointTooltips = value;
					RaisePropertyChanged("ShowPointTooltips");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [show markers].
		/// </summary>
		/// <value>
		/// <b>true</b> if [show markers]; otherwise, <b>false</b>.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("ShowMarkers")]
		public bool ShowMarkers
		{
			get { return _showMarkers; }
			set
			{
				if (_showMarkers != value)
				{
					_showMarkers = value;
					RaisePropertyChanged("ShowMarkers");
				}
			}
		}

		/// <summary>
		/// Gets or sets the serie color section whose written values will be used to get the color from the current serie.
		/// </summary>
		/// <value>
		/// Result section 
		/// </value>
		[System.Xml.Serialization.XmlElement("SerieColorSection")]
		public ResultSection SerieColorSection
		{
			get
			{
				// The getter never returns null. A missing section is created on first read as a
				// column-sourced section identified by tuples. Reading the property, including
				// when XmlSerializer writes the object, is enough to create it.
				if (_serieColorSection == null)
				{
					_serieColorSection = new ResultSection
					{
						Source = SectionSource.Column,
						SectionIdentificationMode = SectionIdentificationMode.Tuples
					};
					_serieColorSection.PropertyChanged += _serieColorSection_PropertyChanged;
				}

				return _serieColorSection;
			}
			set
			{
				// The check compares references. Assigning another section object with equal
				// content still counts as a change.
				if (_serieColorSection != value)
				{
					_serieColorSection = value;
					// Assigning null clears the field, and the next read creates a new default
					// section.
					if (_serieColorSection != null)
					{
						// Changes made inside the section are forwarded, so listeners on the
						// series see them as a change of SerieColorSection.
						_serieColorSection.PropertyChanged += _serieColorSection_PropertyChanged;
					}
					RaisePropertyChanged("SerieColorSection");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [dynamic slope].
		/// </summary>
		/// <value>
		///   <c>true</c> if [dynamic slope]; otherwise, <c>false</c>.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("DynamicSlope")]
		public bool DynamicSlope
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

		/// <summary>
		/// Gets or sets a value indicating whether [dynamic height].
		/// </summary>
		/// <value>
		///   <c>true</c> if [dynamic height]; otherwise, <c>false</c>.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("DynamicHeight")]
		public bool DynamicHeight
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

		/// <summary>
		/// Gets or sets the neck ratio.
		/// </summary>
		/// <value>
		/// The neck ratio.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("NeckRatio")]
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

		/// <summary>
		/// Gets or sets a value indicating whether [use all columns after].
		/// </summary>
		/// <value>
		///   <c>true</c> if [use all columns after]; otherwise, <c>false</c>.
		/// </value>
		[System.Xml.Serialization.XmlAttribute("UseAllColumnsAfter")]
		public bool UseAllColumnsAfter
		{
			get { return useAllColumnsAfter; }
			set
			{
				if (useAllColumnsAfter != value)
				{
					useAllColumnsAfter = value;
					RaisePropertyChanged("UseAllColumnsAfter");
				}
			}
		}

		/// <summary>
		/// Handles the PropertyChanged event of the _serieColorSection control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
		private void _serieColorSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The inner property name in e is dropped. Listeners only learn that something in the
			// colour section changed, not what.
			RaisePropertyChanged("SerieColorSection");
		}

		/// <summary>
		/// Copies the chart series with its section
		/// </summary>
		/// <returns>
		/// Clone of current instance
		/// </returns>
		public object Copy()
		{
			// Copy starts from Clone, so it gets a memberwise copy whose Section has already been
			// replaced by a cloned one.
			var ret = Clone() as ChartSeries;
			if (ret == null)
			{
				// Clone always produces a ChartSeries, so this branch only matters if Clone is
				// changed.
				return null;
			}

			// The series section is cloned from the original again and replaces the one Clone set.
			// The copy therefore ends up with its own section object, separate from the
			// original's.
			ret.Section = Section.Clone() as ResultSection;

			return ret;
		}

		/// <summary>
		/// Clones the chart series with its section
		/// </summary>
		/// <returns>
		/// Clone of current instance
		/// </returns>
		public object Clone()
		{
			// MemberwiseClone copies fields one by one. Value fields and strings are simply
			// duplicated. Reference fields such as _serieColorSection end up shared at first, so
			// the colour section is given its own copy below.
			var ret = MemberwiseClone() as ChartSeries;
			if (ret == null)
			{
				// The result here is always null, returned unchanged to the caller.
				return ret;
			}
			ret.ClearPropertyChangedSubscribers();

			// The data section from the base class gets its own copy here. The result is cast
			// with "as", so it becomes null if Section.Clone returns anything other than a
			// ResultSection. Section must not be null at this point, or the call throws.
			ret.Section = Section.Clone() as ResultSection;

			if (_serieColorSection != null)
			{
				ret._serieColorSection = _serieColorSection.Clone() as ResultSection;
				if (ret._serieColorSection != null)
				{
					ret._serieColorSection.PropertyChanged += ret._serieColorSection_PropertyChanged;
				}
			}

			return ret;
		}
	}
}
