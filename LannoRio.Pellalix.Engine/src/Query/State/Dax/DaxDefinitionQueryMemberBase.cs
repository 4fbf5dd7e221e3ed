using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    /// <summary>
    /// Base of the members a DAX query defines itself (variables, measures, tables, columns): the
    /// DAX expression in Content and its description. The subclasses are included so a list of
    /// members keeps their types in XML.
    /// </summary>
    [Serializable()]
    [XmlInclude(typeof(DaxDefinitionQueryColumn))]
    [XmlInclude(typeof(DaxDefinitionQueryMeasure))]
    [XmlInclude(typeof(DaxDefinitionQueryTable))]
    [XmlInclude(typeof(DaxDefinitionQueryVariable))]
    public class DaxDefinitionQueryMemberBase : INotifyPropertyChanged
    {
        private string content;

        public string Content
        {
            get { return content; }
            set
            {
                if (content != value)
                {
                    content = value;
                    RaisePropertyChanged("Content");
                }
            }
        }

        private string dataTypeName;

        public string DataTypeName
        {
            get { return dataTypeName; }
            set
            {
                if (dataTypeName != value)
                {
                    dataTypeName = value;
                    RaisePropertyChanged("DataTypeName");
                }
            }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    RaisePropertyChanged("Description");
                }
            }
        }

        private bool isSpecial;

        /// <summary>
        /// True for a member of the query's SpecialMembers.
        /// </summary>
        public bool IsSpecial
        {
            get { return isSpecial; }
            set
            {
                if (isSpecial != value)
                {
                    isSpecial = value;
                    RaisePropertyChanged("IsSpecial");
                }
            }
        }

        /// <summary>
        /// Nothing to apply here; subclasses apply their own settings.
        /// </summary>
        internal virtual void ApplyConfigs(LannoRio.Pellalix.Engine.General.SettingsEngine settingsEngine)
        {
        }

        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
