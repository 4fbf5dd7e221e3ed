/*
 * Describes a measure placed in a query, with its table and column names, display and formatting
 * settings, and an optional document type id. DaxName and MeasureName are derived from the names.
 * The name setters also announce DaxName, so listeners refresh it. ApplyConfigs runs the base
 * configuration first and then replaces FormatString with the value the settings engine returns
 * for this column type.
 */
using System;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    [Serializable()]
    public class DaxDefinitionQueryMeasure : DaxDefinitionQueryMemberBase
    {
        private string tableName;

        public string TableName
        {
            get { return tableName; }
            set
            {
                if (tableName != value)
                {
                    tableName = value;
                    RaisePropertyChanged("TableName");
                    RaisePropertyChanged("DaxName");
                }
            }
        }

        private string columnName;

        public string ColumnName
        {
            get { return columnName; }
            set
            {
                if (columnName != value)
                {
                    columnName = value;
                    RaisePropertyChanged("ColumnName");
                    RaisePropertyChanged("DaxName");
                }
            }
        }

        /// <summary>
        /// Empty unless both TableName and ColumnName are non-empty. In that case the quoted table
        /// name is joined directly to the bracketed column name, with nothing between them.
        /// </summary>
        public string DaxName
        {
            get
            {
                if (!string.IsNullOrEmpty(TableName) && !string.IsNullOrEmpty(ColumnName))
                {
                    return DaxHelperFunctions.EnsureSingleQuotes(TableName) + DaxHelperFunctions.EnsureSquareBrackets(ColumnName);
                }
                return "";
            }
        }

        /// <summary>
        /// Depends only on ColumnName. It is non-empty even when TableName is missing, and empty
        /// when ColumnName is null or empty.
        /// </summary>
        public string MeasureName
        {
            get
            {
                string measureName = string.Empty;
                if (!string.IsNullOrEmpty(ColumnName))
                {
                    measureName = DaxHelperFunctions.EnsureSquareBrackets(ColumnName);
                }
                return measureName;
            }
        }

        private string caption;

        public string Caption
        {
            get { return caption; }
            set
            {
                if (caption != value)
                {
                    caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }

        /// <summary>
        /// Read-only mirror of ColumnName; XmlSerializer does not write it and no change is
        /// announced for it.
        /// </summary>
        public string ResultColumnName
        {
            get { return ColumnName; }
        }

        /// <summary>
        /// Starts empty rather than null, and its setter raises no change notification.
        /// </summary>
        private string originMeasureName = string.Empty;

        public string OriginMeasureName
        {
            get
            {
                return originMeasureName;
            }
            set
            {
                originMeasureName = value;
            }
        }

        private string dataFormatType;

        public string DataFormatType
        {
            get { return dataFormatType; }
            set
            {
                if (dataFormatType != value)
                {
                    dataFormatType = value;
                    RaisePropertyChanged("DataFormatType");
                }
            }
        }

        private string docType;

        public string DocType
        {
            get { return docType; }
            set
            {
                if (docType != value)
                {
                    docType = value;
                    RaisePropertyChanged("DocType");
                }
            }
        }

        private string vizType;

        public string VizType
        {
            get { return vizType; }
            set
            {
                if (vizType != value)
                {
                    vizType = value;
                    RaisePropertyChanged("VizType");
                }
            }
        }

        private string formatString;

        public string FormatString
        {
            get { return formatString; }
            set
            {
                if (formatString != value)
                {
                    formatString = value;
                    RaisePropertyChanged("FormatString");
                }
            }
        }

        [XmlIgnore]
        public string ImageKey
        {
            get
            {
                return "querymeasure";
            }
        }

        /// <summary>
        /// Starts as None. ApplyConfigs passes it to the settings lookup, so it should be set
        /// before configs are applied.
        /// </summary>
        private string _columnType = "None";

        public string ColumnType
        {
            get { return _columnType; }
            set
            {
                if (_columnType != value)
                {
                    _columnType = value;
                    RaisePropertyChanged("ColumnType");
                }
            }
        }

        private string docTypeId = null;

        public string DocTypeId
        {
            get { return docTypeId; }
            set
            {
                Guid result;
                // Null is accepted and clears the id. Any other value that does not parse as a
                // GUID, including an empty string, is dropped silently and the old id stays. The
                // field therefore holds only null or GUID text.
                if (value != null)
                {
                    if (!Guid.TryParse(value, out result))
                    {
                        return;
                    }
                }

                if (docTypeId != value)
                {
                    docTypeId = value;
                    RaisePropertyChanged("DocTypeId");
                    // HasDocType is derived from docTypeId, so it is announced along with it.
                    RaisePropertyChanged("HasDocType");
                }
            }
        }

        /// <summary>
        /// Given the setter's filtering, this is true exactly when GUID text is stored.
        /// </summary>
        public bool HasDocType
        {
            get
            {
                return !string.IsNullOrWhiteSpace(docTypeId);
            }
        }

        /// <summary>
        /// Defaults to false; the setter notifies only on a real change.
        /// </summary>
        private bool _ignoreNonBlankCheck = false;

        public bool IgnoreNonBlankCheck
        {
            get
            {
                return _ignoreNonBlankCheck;
            }
            set
            {
                if (value != _ignoreNonBlankCheck)
                {
                    _ignoreNonBlankCheck = value;
                    RaisePropertyChanged("IgnoreNonBlankCheck");
                }
            }
        }

        internal override void ApplyConfigs(LannoRio.Pellalix.Engine.General.SettingsEngine settingsEngine)
        {
            base.ApplyConfigs(settingsEngine);
            // The current FormatString, the calculated-member object type and ColumnType go to the
            // settings engine. Its result is assigned back through the setter, which notifies only
            // if the string changed.
            FormatString = settingsEngine.Get<string>(FormatString, null, General.ObjectType.CalculatedMember, ColumnType, "FormatString");
        }
    }
}
