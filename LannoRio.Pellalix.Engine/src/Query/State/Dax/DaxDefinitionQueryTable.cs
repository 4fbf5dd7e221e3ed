/*
 * Describes a table chosen in a query: it keeps the table name, raises a change notification only
 * when the name really changes, and reports a fixed image key that is not serialized.
 */
using System;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    [Serializable()]
    public class DaxDefinitionQueryTable : DaxDefinitionQueryMemberBase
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

        [XmlIgnore]
        public string ImageKey
        {
            get
            {
                return "querytable";
            }
        }
    }
}
