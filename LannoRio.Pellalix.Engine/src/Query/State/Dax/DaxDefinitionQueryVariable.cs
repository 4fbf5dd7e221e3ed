/*
 * Describes a variable used in a query: it keeps the variable name, notifies listeners only on a
 * real change, and reports a fixed image key that XML serialization skips.
 */
using System;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    [Serializable()]
    public class DaxDefinitionQueryVariable : DaxDefinitionQueryMemberBase
    {
        private string variableName;

        public string VariableName
        {
            get { return variableName; }
            set
            {
                if (variableName != value)
                {
                    variableName = value;
                    RaisePropertyChanged("VariableName");
                }
            }
        }

        [XmlIgnore]
        public string ImageKey
        {
            get
            {
                return "queryvariable";
            }
        }
    }
}
