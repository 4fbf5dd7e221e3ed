/*
 * Describes a column chosen in a query, holding its table and column names and raising a change
 * notification when either really changes.
 */
using System;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    [Serializable()]
    public class DaxDefinitionQueryColumn : DaxDefinitionQueryMemberBase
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
                }
            }
        }

        /// <summary>
        /// This read-only property mirrors ColumnName, so XmlSerializer skips it and it raises no
        /// notification of its own.
        /// </summary>
        public string ResultColumnName
        {
            get
            {
                return ColumnName;
            }
        }

        /// <summary>
        /// Fixed key for this kind of item; left out of XML.
        /// </summary>
        [XmlIgnore]
        public string ImageKey
        {
            get
            {
                return "querycolumn";
            }
        }
    }
}
