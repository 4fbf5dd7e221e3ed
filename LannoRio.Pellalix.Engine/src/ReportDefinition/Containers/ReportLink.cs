/*
 * Holds where one report sits in a report container, as an object that XmlSerializer reads and
 * writes and that notifies listeners of changes. Every setter compares the new value with the
 * stored field and raises PropertyChanged with the property's own name only when they differ, so
 * assigning the same value again is silent. CopyFrom moves values from one link to another through
 * those setters, so the target raises an event for each value that actually changes.
 * RaisePropertyChanged is the single point every notification goes through.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.Containers
{
    using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// A report placed in a report container: its cell on the container's grid, alignment,
    /// print settings and tab look. The report itself is not written to XML; the loader
    /// attaches it.
    /// </summary>
    public class ReportLink : INotifyPropertyChanged
    {
        /// <summary>
        /// Text fields start as empty strings rather than null, so a new link reads as empty text
        /// and XmlSerializer writes these attributes with empty values instead of leaving them out.
        /// </summary>
        private string _reportID = String.Empty;
        private string _reportContainerID = String.Empty;
        private string _caption = String.Empty;
        private string _name = String.Empty;
        private int _row;
        private int _column;
        /// <summary>
        /// The spans start at 1 and Row and Column start at 0, so a new link covers exactly one
        /// cell, the first one.
        /// </summary>
        private int _rowSpan = 1;
        private int _columnSpan = 1;
        private bool _hidden;
        private bool _isSystemElement;
        private bool? _systemElementNoOverride;
        /// <summary>
        /// A new link is printed unless this is switched off, and it has no page break after it.
        /// </summary>
        private bool _printInclude = true;
        private bool _printPageBreakAfter;
        private string _horizontalAlignment = String.Empty;
        private string _verticalAlignment = String.Empty;
        private string _margin = String.Empty;
        private ReportGraphic _tabImage;
        private string _borderColor = String.Empty;
        private int _multiReportLinkPosition;
        private Report _reportDefinition;

        public ReportLink()
        {
        }

        [XmlAttribute("ReportID")]
        public string ReportID
        {
            get { return _reportID; }
            // For strings, != compares by value, so assigning equal text from another instance
            // raises nothing.
            set { if (_reportID != value) { _reportID = value; RaisePropertyChanged("ReportID"); } }
        }

        [XmlAttribute("ReportContainerID")]
        public string ReportContainerID
        {
            get { return _reportContainerID; }
            set { if (_reportContainerID != value) { _reportContainerID = value; RaisePropertyChanged("ReportContainerID"); } }
        }

        [XmlAttribute("Caption")]
        public string Caption
        {
            get { return _caption; }
            set { if (_caption != value) { _caption = value; RaisePropertyChanged("Caption"); } }
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set { if (_name != value) { _name = value; RaisePropertyChanged("Name"); } }
        }

        [XmlAttribute("Row")]
        public int Row
        {
            get { return _row; }
            set { if (_row != value) { _row = value; RaisePropertyChanged("Row"); } }
        }

        [XmlAttribute("Column")]
        public int Column
        {
            get { return _column; }
            set { if (_column != value) { _column = value; RaisePropertyChanged("Column"); } }
        }

        [XmlAttribute("RowSpan")]
        public int RowSpan
        {
            get { return _rowSpan; }
            set { if (_rowSpan != value) { _rowSpan = value; RaisePropertyChanged("RowSpan"); } }
        }

        [XmlAttribute("ColumnSpan")]
        public int ColumnSpan
        {
            get { return _columnSpan; }
            set { if (_columnSpan != value) { _columnSpan = value; RaisePropertyChanged("ColumnSpan"); } }
        }

        [XmlAttribute("Hidden")]
        public bool Hidden
        {
            get { return _hidden; }
            set { if (_hidden != value) { _hidden = value; RaisePropertyChanged("Hidden"); } }
        }

        [XmlAttribute("IsSystemElement")]
        public bool IsSystemElement
        {
            get { return _isSystemElement; }
            set { if (_isSystemElement != value) { _isSystemElement = value; RaisePropertyChanged("IsSystemElement"); } }
        }

        /// <summary>
        /// This is an element because XmlSerializer cannot write a nullable value type as an
        /// attribute, and null stays distinct from false here.
        /// </summary>
        [XmlElement("SystemElementNoOverride")]
        public bool? SystemElementNoOverride
        {
            get { return _systemElementNoOverride; }
            set { if (_systemElementNoOverride != value) { _systemElementNoOverride = value; RaisePropertyChanged("SystemElementNoOverride"); } }
        }

        [XmlAttribute("PrintInclude")]
        public bool PrintInclude
        {
            get { return _printInclude; }
            set { if (_printInclude != value) { _printInclude = value; RaisePropertyChanged("PrintInclude"); } }
        }

        [XmlAttribute("PrintPageBreakAfter")]
        public bool PrintPageBreakAfter
        {
            get { return _printPageBreakAfter; }
            set { if (_printPageBreakAfter != value) { _printPageBreakAfter = value; RaisePropertyChanged("PrintPageBreakAfter"); } }
        }

        [XmlAttribute("HorizontalAlignment")]
        public string HorizontalAlignment
        {
            get { return _horizontalAlignment; }
            set { if (_horizontalAlignment != value) { _horizontalAlignment = value; RaisePropertyChanged("HorizontalAlignment"); } }
        }

        [XmlAttribute("VerticalAlignment")]
        public string VerticalAlignment
        {
            get { return _verticalAlignment; }
            set { if (_verticalAlignment != value) { _verticalAlignment = value; RaisePropertyChanged("VerticalAlignment"); } }
        }

        [XmlAttribute("Margin")]
        public string Margin
        {
            get { return _margin; }
            set { if (_margin != value) { _margin = value; RaisePropertyChanged("Margin"); } }
        }

        [XmlElement("TabImage")]
        public ReportGraphic TabImage
        {
            get { return _tabImage; }
            set { if (_tabImage != value) { _tabImage = value; RaisePropertyChanged("TabImage"); } }
        }

        [XmlAttribute("BorderColor")]
        public string BorderColor
        {
            get { return _borderColor; }
            set { if (_borderColor != value) { _borderColor = value; RaisePropertyChanged("BorderColor"); } }
        }

        /// <summary>
        /// Order of the link among the reports of a multi-report link.
        /// </summary>
        [XmlAttribute("MultiReportLinkPosition")]
        public int MultiReportLinkPosition
        {
            get { return _multiReportLinkPosition; }
            set { if (_multiReportLinkPosition != value) { _multiReportLinkPosition = value; RaisePropertyChanged("MultiReportLinkPosition"); } }
        }

        [XmlIgnore]
        public Report ReportDefinition
        {
            get { return _reportDefinition; }
            set { if (_reportDefinition != value) { _reportDefinition = value; RaisePropertyChanged("ReportDefinition"); } }
        }

        /// <summary>
        /// Copies the identification (IDs, caption, name, hidden and system flags) of source to
        /// target, and with includeLayout also its cell, alignment, margin and print settings.
        /// </summary>
        public static void CopyFrom(ReportLink source, ReportLink target, bool includeLayout)
        {
            // The copy runs through the target's setters, so each value that differs raises
            // PropertyChanged on target. A null source or target throws NullReferenceException on
            // this first line, before anything is copied.
            target.ReportContainerID = source.ReportContainerID;
            target.ReportID = source.ReportID;
            target.Caption = source.Caption;
            target.Name = source.Name;
            target.Hidden = source.Hidden;
            target.IsSystemElement = source.IsSystemElement;
            target.SystemElementNoOverride = source.SystemElementNoOverride;
            // With includeLayout false, the target keeps its own cell and print settings; for
            // example, a target at Row 2, Column 1 stays there while it takes the source's IDs and
            // caption. TabImage, BorderColor, MultiReportLinkPosition and ReportDefinition are not
            // copied in either case.
            if (includeLayout)
            {
                target.Row = source.Row;
                target.Column = source.Column;
                target.RowSpan = source.RowSpan;
                target.ColumnSpan = source.ColumnSpan;
                target.HorizontalAlignment = source.HorizontalAlignment;
                target.VerticalAlignment = source.VerticalAlignment;
                target.Margin = source.Margin;
                target.PrintInclude = source.PrintInclude;
                target.PrintPageBreakAfter = source.PrintPageBreakAfter;
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // The event is raised only when a handler is attached, so a link with no listeners
            // never calls a null delegate.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
