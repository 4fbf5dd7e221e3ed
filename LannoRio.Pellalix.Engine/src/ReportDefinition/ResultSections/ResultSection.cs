/*
 * Describes one section of a result as an observable settings object: how the section is
 * identified (mode, hierarchy, query), whether it is optional, whether it comes from rows or
 * columns, and the cell range found for it. Each setter stores the value and raises
 * PropertyChanged, so a listener such as an owning slice hears every edit. Changing the query
 * clears the stored cell range, which ties the range to the query that produced it. Clone and
 * CopySectionValues copy the settings and give the target its own range object.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ResultSections
{
    public class ResultSection : System.ComponentModel.INotifyPropertyChanged
    {
        public ResultSection()
        {
        }

        private ResultSliceCellRange _sliceCellRange;
        /// <summary>
        /// Defaults for a new section: identified by members, optional, taken from columns, with an
        /// empty hierarchy and an empty query.
        /// </summary>
        private SectionIdentificationMode _sectionIdentificationMode = SectionIdentificationMode.Members;
        private string _hierarchy = string.Empty;
        private string _sectionIdentificationQuery = string.Empty;
        private bool _optional = true;
        private SectionSource _source = SectionSource.Column;

        [XmlAttribute("SectionIdentificationMode")]
        public SectionIdentificationMode SectionIdentificationMode
        {
            get { return _sectionIdentificationMode; }
            set
            {
                if (this._sectionIdentificationMode != value)
                {
                    _sectionIdentificationMode = value;
                    this.RaisePropertyChanged("SectionIdentificationMode");
                }
             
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
        [XmlAttribute("SectionIdentificationQuery")]
        public string SectionIdentificationQuery
        {
            get {


                // Line breaks are removed only as "\r\n" pairs, so "a\r\nb" reads back as "ab"
                // while a lone "\n" stays; a null field reads as an empty string.
                if (_sectionIdentificationQuery != null)
                    return _sectionIdentificationQuery.Replace("\r\n", "");
                else
                    return string.Empty;
            }
            set
            {
                // The check compares the stored raw text, not the stripped value the getter
                // returns.
                if (this._sectionIdentificationQuery != value)
                {
                    _sectionIdentificationQuery = value;
                    // A new query invalidates the range found for the old one; listeners hear
                    // SectionCellRange before SectionIdentificationQuery.
                    this.SectionCellRange = null;
                    this.RaisePropertyChanged("SectionIdentificationQuery");
                }

            }
        }
        [XmlElement("Optional")]
        public bool Optional
        {
            get { return _optional; }
            set
            {
                if (this._optional != value)
                {
                    _optional = value;
                    this.RaisePropertyChanged("Optional");
                }

            }
        }

        [XmlElement("SliceCellRange")]
        public ResultSliceCellRange SectionCellRange
        {
            get { return _sliceCellRange; }
            set
            {
                // Raises on every assignment, even of the same range.
                _sliceCellRange = value;
                this.RaisePropertyChanged("SectionCellRange");

            }
        }

        [XmlElement("Source")]
        public SectionSource Source
        {
            get { return _source; }
            set
            {
                // Unlike most of the settings, this setter has no equality check, so it raises on
                // every assignment.
                _source = value;
                this.RaisePropertyChanged("Source");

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
            // MemberwiseClone also copies the PropertyChanged field, so the copy's subscribers are
            // cleared before the range assignment below.
            ResultSection cpy = this.MemberwiseClone() as ResultSection;
            cpy.PropertyChanged = null;
            // After MemberwiseClone the copy still points at the original's range; replacing it
            // with the range's own Clone result keeps the two sections from sharing one range
            // object.
            if (cpy.SectionCellRange != null)
                cpy.SectionCellRange = this.SectionCellRange.Clone();
            return cpy;
        }

        /// <summary>
        /// Copies every setting from rs, which must not be null; the query is read through its
        /// getter, so the copy gets the stripped text. The range comes last because setting a
        /// different query clears the range. If rs has no range, this section keeps whatever range
        /// is left after the query assignment.
        /// </summary>
        public void CopySectionValues(ResultSection rs)
        {
            this.Hierarchy = rs.Hierarchy;
            this.Optional = rs.Optional;
            this.SectionIdentificationMode = rs.SectionIdentificationMode;
            this.SectionIdentificationQuery = rs.SectionIdentificationQuery;
            this.Source = rs.Source;
            if (rs.SectionCellRange != null) this.SectionCellRange = rs.SectionCellRange.Clone();
        }


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }

}
