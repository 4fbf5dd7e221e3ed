using System;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    /// <summary>
    /// Value (measure) placed on a column axis. A ColumnName of the form "__name__" makes it a row
    /// property and "owner__name__" a cell property of the owner column, as in the MDX and SQL
    /// results.
    /// </summary>
    [Serializable()]
    public class DaxDefinitionValue : DaxDefinitionBaseElement
    {
        [XmlIgnore]
        public override DefinitionObjectType DefinitionType
        {
            get { return DefinitionObjectType.Value; }
        }

        private string columnName;

        /// <summary>
        /// The name of the value's column in the result.
        /// </summary>
        public string ColumnName
        {
            get { return columnName; }
            set
            {
                if (columnName != value)
                {
                    columnName = value;
                    RaisePropertyChanged("ColumnName");
                }
            }
        }

        /// <summary>
        /// For example ColumnName "Sales" gives "[Measures].[Sales]".
        /// </summary>
        [XmlIgnore]
        public string UniqueName
        {
            get { return "[Measures]." + DaxHelperFunctions.EnsureSquareBrackets(ColumnName); }
        }

        [XmlIgnore]
        public bool IsRowProperty
        {
            get
            {
                return ColumnName != null && ColumnName.Length > 4 && ColumnName.StartsWith("__") && ColumnName.EndsWith("__");
            }
        }

        [XmlIgnore]
        public bool IsCellProperty
        {
            get
            {
                return ColumnName != null && !IsRowProperty && ColumnName.EndsWith("__") && ColumnName.IndexOf("__") < ColumnName.Length - 4;
            }
        }

        /// <summary>
        /// The name between the double underscores, e.g. "color" for "__color__" and
        /// "Sales__color__"; null when the value is no property.
        /// </summary>
        [XmlIgnore]
        public string PropertyName
        {
            get
            {
                if (IsRowProperty)
                {
                    return ColumnName.Substring(2, ColumnName.Length - 4);
                }
                if (IsCellProperty)
                {
                    int start = ColumnName.IndexOf("__");
                    return ColumnName.Substring(start + 2, ColumnName.Length - start - 4);
                }
                return null;
            }
        }

        /// <summary>
        /// The column a cell property belongs to, e.g. "Sales" for "Sales__color__"; null otherwise.
        /// </summary>
        [XmlIgnore]
        public string CellPropertyOwnerColumnName
        {
            get
            {
                if (IsCellProperty)
                {
                    return ColumnName.Substring(0, ColumnName.IndexOf("__"));
                }
                return null;
            }
        }

        /// <summary>
        /// Measure unless set otherwise; OriginType has no zero member.
        /// </summary>
        private OriginType origin = OriginType.Measure;

        public OriginType Origin
        {
            get { return origin; }
            set
            {
                if (origin != value)
                {
                    origin = value;
                    RaisePropertyChanged("Origin");
                }
            }
        }

        private DaxDefinitionQueryMeasure originQueryMeasure;

        /// <summary>
        /// The query measure the value was made from, when Origin is QueryMeasure.
        /// </summary>
        public DaxDefinitionQueryMeasure OriginQueryMeasure
        {
            get { return originQueryMeasure; }
            set
            {
                if (originQueryMeasure != value)
                {
                    originQueryMeasure = value;
                    RaisePropertyChanged("OriginQueryMeasure");
                }
            }
        }

        /// <summary>
        /// Index of the value's column in the result table, cached by the result parser; -1 until
        /// resolved.
        /// </summary>
        [XmlIgnore]
        public int ResolvedColumnIndex { get; set; } = -1;

        /// <summary>
        /// "None" is the default and is passed on as the settings key in ApplyConfigs.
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
                // A non-null value that does not parse as a GUID is dropped and the old value
                // stays.
                Guid result;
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
                    RaisePropertyChanged("HasDocType");
                }
            }
        }

        [XmlIgnore]
        public bool HasDocType
        {
            get
            {
                return !string.IsNullOrWhiteSpace(docTypeId);
            }
        }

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

        public DaxDefinitionValue()
        {
        }

        /// <summary>
        /// The format is looked up for calculated members with ColumnType as the key, and the
        /// current FormatString is passed as the fallback.
        /// </summary>
        internal void ApplyConfigs(LannoRio.Pellalix.Engine.General.SettingsEngine settingsEngine)
        {
            FormatString = settingsEngine.Get<string>(FormatString, null, General.ObjectType.CalculatedMember, ColumnType, "FormatString");
        }
    }
}
