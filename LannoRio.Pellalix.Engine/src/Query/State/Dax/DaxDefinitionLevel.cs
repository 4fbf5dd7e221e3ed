/*
 * Holds a hierarchy level as plain settable data. Its properties are auto-implemented and raise no
 * change event, so PropertyChanged fires only when a caller invokes RaisePropertyChanged itself.
 */
using System;
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    /// <summary>
    /// Level of a model hierarchy, pointing at the column that holds its members.
    /// </summary>
    [Serializable()]
    public class DaxDefinitionLevel : INotifyPropertyChanged
    {
        public DaxDefinitionLevel()
        {
        }

        public string Name { get; set; }

        public string Caption { get; set; }

        public string DaxName { get; set; }

        public string HierarchyName { get; set; }

        public string TableName { get; set; }

        public string ModelName { get; set; }

        /// <summary>
        /// Starts true, so a level counts as visible unless something sets this to false.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Null until a caller assigns the column; nothing in this class fills it.
        /// </summary>
        public DaxDefinitionColumn Column { get; set; }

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
