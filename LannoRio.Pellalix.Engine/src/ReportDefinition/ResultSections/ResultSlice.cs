/*
 * Defines how values are sliced out of a result: the slice type, a hierarchy, whether several
 * values may be taken, and optional row and column sections that narrow the slice. Both sections
 * are created on first read, so those properties do not return null, and the slice subscribes to
 * each section's PropertyChanged to re-raise the matching IsRowHierarchySelectionValid or
 * IsColumnHierarchySelectionValid. Setting SliceCellRange pushes the same range into both
 * sections. Hierarchy validity is computed on read from the Using flags and the section's mode and
 * hierarchy. Clone builds a copy with cloned sections, while CopySliceValues shares rs's section
 * objects instead.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ResultSections
{
    public class ResultSlice : System.ComponentModel.INotifyPropertyChanged
    {
        private ResultSection _columnSection;
        private ResultSection _rowSection;
        private bool _usingRowSection;
        private bool _usingColumnSection;
        ResultSliceCellRange _sliceCellRange;
        private SliceType _valueExtractionType = SliceType.Cells;
        private string _hierarchy = string.Empty;
        private bool _allowMultipleValues = true;
        /// <summary>
        /// These only seed Optional on a lazily created section; they are nullable, but must hold a
        /// value when a section is first created, since .Value is read there.
        /// </summary>
        private bool? _isRowSectionEnabled = true;
        private bool? _isColumnSectionEnabled = true;

        public ResultSlice()
        {
        }

        [XmlAttribute("SliceType")]
        public SliceType SliceType
        {
            get { return _valueExtractionType; }
            set
            {
                if (this._valueExtractionType != value)
                {
                    _valueExtractionType = value;
                    this.RaisePropertyChanged("SliceType");
                    // SliceTypeName is derived from the slice type, so anything bound to the name
                    // is told too.
                    this.RaisePropertyChanged("SliceTypeName");
                }

            }
        }
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string SliceTypeName
        {
            get{
                // Enum.GetName returns the member's name, for example "Cells" for the default, or
                // null for a value that is not a defined member.
                return Enum.GetName(this.SliceType.GetType(),_valueExtractionType);
            }
        }

        [XmlAttribute("Hierarchy")]
        public string Hierarchy
        {
            get { return _hierarchy; }
            set
            {
                if (this._hierarchy != value)
                {
                    _hierarchy = value;
                    this.RaisePropertyChanged("Hierarchy");
                }

            }
        }

        [XmlElement("ColumnSection")]
        public ResultSection ColumnSection
        {
            get 
            {
                if (_columnSection == null) 
                {
                    // Built on first read with Optional taken from IsColumnSectionEnabled and
                    // Source fixed to Column; subscribing here means edits to the new section
                    // refresh the column validity flag.
                    _columnSection = new ResultSection() { Optional = this.IsColumnSectionEnabled.Value, Source = SectionSource.Column };
                    _columnSection.PropertyChanged += new PropertyChangedEventHandler(_columnSection_PropertyChanged);
                }
                return _columnSection; 
            }
            set
            {
                // Reference comparison: assigning the current instance again does nothing.
                if (this._columnSection != value)
                {
                    _columnSection = value;
                    // Any assigned section is forced to Column, whatever Source it had. This runs
                    // before the slice subscribes, so the section's Source notification does not
                    // reach the slice.
                    _columnSection.Source = SectionSource.Column;
                    _columnSection.PropertyChanged += new PropertyChangedEventHandler(_columnSection_PropertyChanged);
					this.RaisePropertyChanged("ColumnSection");

                }

            }
        }

        /// <summary>
        /// Every change on the column section, whatever its property, is re-raised as a possible
        /// change of column validity, since validity reads the section's mode and hierarchy.
        /// </summary>
        void _columnSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("IsColumnHierarchySelectionValid");
        }


        [XmlElement("RowSection")]
        public ResultSection RowSection
        {
            get 
            {
                if (_rowSection == null) 
                {
                    _rowSection = new ResultSection() { Optional = this.IsRowSectionEnabled.Value, Source = SectionSource.Row };
                    _rowSection.PropertyChanged += new PropertyChangedEventHandler(_rowSection_PropertyChanged);
                }
                return _rowSection; 
            }
            set
            {
                if (this._rowSection != value)
                {
                    _rowSection = value;
                    _rowSection.Source =  SectionSource.Row;
                    _rowSection.PropertyChanged += new PropertyChangedEventHandler(_rowSection_PropertyChanged);
					this.RaisePropertyChanged("RowSection");
                    
                }

            }
        }

        void _rowSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("IsRowHierarchySelectionValid");
        }

        [XmlElement("AllowMultipleValues")]
        public bool AllowMultipleValues
        {
            get { return _allowMultipleValues; }
            set
            {
                if (this._allowMultipleValues != value)
                {
                    _allowMultipleValues = value;
                    this.RaisePropertyChanged("AllowMultipleValues");
                }

            }
        }
        [XmlElement("UsingRowSection")]
        public bool UsingRowSection
        {
            get { return _usingRowSection; }
            set
            {
                if (this._usingRowSection != value)
                {
                    _usingRowSection = value;
                    this.RaisePropertyChanged("UsingRowSection");
                    // Validity depends on whether the row section is used, so turning it on or off
                    // re-raises it.
                    this.RaisePropertyChanged("IsRowHierarchySelectionValid");
                }

            }
        }
        [XmlElement("UsingColumnSection")]
        public bool UsingColumnSection
        {
            get { return _usingColumnSection; }
            set
            {
                if (this._usingColumnSection != value)
                {
                    _usingColumnSection = value;
                    this.RaisePropertyChanged("UsingColumnSection");
                    this.RaisePropertyChanged("IsColumnHierarchySelectionValid");
                }

            }
        }

        [XmlElement("SliceCellRange")]
        public ResultSliceCellRange SliceCellRange
        {
            get { return _sliceCellRange; }
            set
            {
                _sliceCellRange = value;
                // Both checks pass, since the getters create a missing section. Each assignment
                // therefore makes both sections exist and gives them the same range object as the
                // slice.
                if (this.ColumnSection != null) this.ColumnSection.SectionCellRange = value;
                if (this.RowSection != null) this.RowSection.SectionCellRange = value;
                this.RaisePropertyChanged("SliceCellRange");

            }
        }
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool? IsRowSectionEnabled
        {
            get { return _isRowSectionEnabled; }
            // Raises no change notification; changing this after the section exists does not touch
            // that section's Optional.
            set { _isRowSectionEnabled = value; }
        }
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool? IsColumnSectionEnabled
        {
            get { return _isColumnSectionEnabled; }
            set { _isColumnSectionEnabled = value; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsColumnHierarchySelectionValid
        {
            get
            {
                // Returns false only when the column section is used, its mode is Members or
                // Levels, and its hierarchy is null, empty or whitespace. For example,
                // UsingColumnSection true, mode Levels and Hierarchy " " gives false, while the
                // same hierarchy with any other mode gives true.
                if (UsingColumnSection)
                {
                    // Reading ColumnSection here creates it if it does not exist yet.
                    if (ColumnSection.SectionIdentificationMode == SectionIdentificationMode.Members
                        || ColumnSection.SectionIdentificationMode == SectionIdentificationMode.Levels)
                    {
                        if (string.IsNullOrWhiteSpace(this.ColumnSection.Hierarchy))
                            return false;
                    }
                    return true;
                }
                else
                    return true;

            }
        }
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsRowHierarchySelectionValid
        {
            get
            {
                // Same rule as the column check, applied to the row section and UsingRowSection.
                if (UsingRowSection)
                {
                    if (RowSection.SectionIdentificationMode == SectionIdentificationMode.Members
                        || RowSection.SectionIdentificationMode == SectionIdentificationMode.Levels)
                    {
                        if (string.IsNullOrWhiteSpace(this.RowSection.Hierarchy))
                            return false;
                    }
                    return true;
                }
                else
                    return true;

            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public object Clone()
        {
            ResultSlice cpy = this.MemberwiseClone() as ResultSlice;
            cpy.PropertyChanged = null;
            // Reading the sections creates them on the original if absent. Going through the
            // setters subscribes the copy to its own cloned sections. The copied PropertyChanged
            // subscribers are cleared above, so the original's subscribers do not hear them.
            cpy.ColumnSection = this.ColumnSection.Clone() as ResultSection;
            cpy.RowSection = this.RowSection.Clone() as ResultSection;
            // The range setter also writes the cloned range into the copy's cloned sections, so
            // all three share one new range object. With no slice range, the copy keeps null and
            // its sections keep their own cloned ranges.
            if (this.SliceCellRange != null)
                cpy.SliceCellRange = this.SliceCellRange.Clone();
            return cpy;
        }

        /// <summary>
        /// A null rs is ignored. The sections are assigned by reference, so after the call both
        /// slices hold the same section objects and this slice listens to them as well.
        /// IsRowSectionEnabled and IsColumnSectionEnabled are not copied.
        /// </summary>
        public void CopySliceValues(ResultSlice rs)
        {
            if (rs == null)
                return;
            this.AllowMultipleValues = rs.AllowMultipleValues;
            this.ColumnSection = rs.ColumnSection;
            this.Hierarchy = rs.Hierarchy;
            this.RowSection = rs.RowSection;
            this.SliceType = rs.SliceType;
            this.UsingColumnSection = rs.UsingColumnSection;
            this.UsingRowSection = rs.UsingRowSection;
            // This runs after the section assignments, so it writes rs.SliceCellRange, null
            // included, into the sections now shared with rs.
            this.SliceCellRange = rs.SliceCellRange;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }


}
