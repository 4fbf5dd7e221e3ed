using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    /// <summary>
    /// Base of the tabular model elements (columns, measures, hierarchies, folders) and of the
    /// filters and values built from them. The names are plain properties and raise no change
    /// notification; subclasses raise their own.
    /// </summary>
    [Serializable()]
    public class DaxDefinitionBaseElement : INotifyPropertyChanged
    {
        public DaxDefinitionBaseElement()
        {
        }

        [XmlIgnore]
        public virtual DefinitionObjectType DefinitionType { get; set; }

        public string Name { get; set; }

        public string Caption { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The name as written in DAX, e.g. 'Sales'[Amount].
        /// </summary>
        public string DaxName { get; set; }

        public string TableName { get; set; }

        public string TableCaption { get; set; }

        public string ModelName { get; set; }

        public string DataTypeName { get; set; }

        public string FormatString { get; set; }

        public string DimensionName { get; set; }

        public string HierarchyName { get; set; }

        public string LevelName { get; set; }

        public string LevelCaption { get; set; }

        /// <summary>
        /// True unless the model hides the element.
        /// </summary>
        public bool IsVisible { get; set; } = true;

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
