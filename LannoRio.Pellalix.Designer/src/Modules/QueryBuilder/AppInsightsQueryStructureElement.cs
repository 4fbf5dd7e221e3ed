/*
 * A node of the Application Insights query tree. It raises PropertyChanged when its ID, Caption or
 * Items change, and its Type decides what AddNewItem creates. Items is only ever added to here;
 * whatever the owner hooked onto that collection reacts to the add.
 */
using LannoRio.Pellalix.Engine.Query.Definition;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// One node of the Application Insights query structure tree. Items mirrors one list of the
    /// query definition; the view model writes every change of Items through to that list.
    /// </summary>
    public class AppInsightsQueryStructureElement : INotifyPropertyChanged
    {
        /// <summary>
        /// Only PARAMETERS has a case in AddNewItem; hybrid filter defaults are added when a
        /// hybrid filter is inserted into the query.
        /// </summary>
        public enum AppInsightsQueryStructureType
        {
            /// <summary>
            /// The view model sets a node's ID to Type.ToString(), so renaming a member also
            /// changes the ID of the matching node.
            /// </summary>
            PROPERTIES = 10,
            PARAMETERS = 20,
            CUSTOMFILTERS = 70
        }

        #region private
        private ObservableCollection<object> _items;
        private string _id = String.Empty;
        private string _caption = String.Empty;
        #endregion

        public AppInsightsQueryStructureElement()
        {
        }

        #region ViewModel-Properties
        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("ID");
                }
            }
        }

        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }

        public AppInsightsQueryStructureType Type { get; set; }
        #endregion

        #region Items
        public ObservableCollection<object> Items
        {
            get
            {
                // Items is created on its first read, so a read never returns null. Handlers
                // attached to Items belong to that one collection instance, so a collection
                // assigned through the setter carries none of them.
                if (_items == null)
                    _items = new ObservableCollection<object>();
                return _items;
            }
            set
            {
                if (_items != value)
                {
                    _items = value;
                    RaisePropertyChanged("Items");
                }
            }
        }
        #endregion

        protected void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and the notification is skipped.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region public Methods
        public void AddNewItem()
        {
            // A node of any other Type leaves Items unchanged.
            switch (Type)
            {
                case AppInsightsQueryStructureType.PARAMETERS:
                    {
                        AppInsightsParameter parameter = new AppInsightsParameter();
                        parameter.SourceType = ElementSourceType.Parameter;
                        parameter.Caption = "Parameter name...";
                        // The add raises Items.CollectionChanged. For a node built by the view
                        // model, that is how the new parameter reaches the definition's Parameters
                        // list.
                        Items.Add(parameter);
                    }
                    break;
            }
        }
        #endregion
    }
}
