/*
 * A node of the database query structure tree: a caption and type for display, an Items collection
 * created on first read, and change events for bindings. AddNewItem builds a placeholder element
 * that matches the node type, adds it to Items and, through the ViewModel back-reference, makes it
 * the selected element.
 */
using LannoRio.Pellalix.Engine.Query.Definition;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// One node of the SQL query structure tree. Items mirrors one list of the query definition;
    /// the view model writes every change of Items through to that list.
    /// </summary>
    public class DatabaseQueryStructureElement : INotifyPropertyChanged
    {
        /// <summary>
        /// PROPERTIES stands for the query itself and has no items.
        /// </summary>
        public enum DatabaseQueryStructureType
        {
            PROPERTIES = 10,
            PARAMETERS = 20,
            WHERE = 30,
            ORDERBY = 40,
            GROUPBY = 50
        }

        #region private
        /// <summary>
        /// Stays null until Items is first read; the getter creates it then.
        /// </summary>
        private ObservableCollection<object> _items;
        private string _caption = String.Empty;
        #endregion

        public DatabaseQueryStructureElement()
        {
        }

        /// <summary>
        /// XmlSerializer skips this back-reference, so a deserialized node has no view model until
        /// one is assigned; AddNewItem then adds the item without selecting it.
        /// </summary>
        [XmlIgnore]
        public DatabaseQueryBuilderViewModel ViewModel { get; set; }

        #region ViewModel-Properties
        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                // Raises PropertyChanged only on a real change; setting the same text does
                // nothing.
                if (_caption != value)
                {
                    _caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }

        public DatabaseQueryStructureType Type { get; set; }
        #endregion

        #region Items
        public ObservableCollection<object> Items
        {
            get
            {
                // Because of this lazy creation, Items never returns null: after Items = null, the
                // next read yields a new empty collection.
                if (_items == null)
                    _items = new ObservableCollection<object>();
                return _items;
            }
            set
            {
                // Replacing the collection raises "Items" so bindings move to the new one;
                // handlers on the old collection's CollectionChanged stay on the old one.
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
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region public Methods
        public void AddNewItem()
        {
            // The item stays null for PROPERTIES, which has no case below, so that node gets
            // nothing added.
            object item = null;
            switch (Type)
            {
                case DatabaseQueryStructureType.PARAMETERS:
                    {
                        DatabaseParameter parameter = new DatabaseParameter();
                        parameter.SourceType = ElementSourceType.Parameter;
                        parameter.Caption = "Parameter name...";
                        item = parameter;
                    }
                    break;
                case DatabaseQueryStructureType.WHERE:
                    // WHERE, ORDERBY and GROUPBY all create a DatabaseQueryElement; only its Type
                    // and the placeholder Expression differ.
                    item = new DatabaseQueryElement() { Type = DatabaseQueryElement.DatabaseQueryElementType.CustomFilter, Expression = "<Where expression...>" };
                    break;
                case DatabaseQueryStructureType.ORDERBY:
                    item = new DatabaseQueryElement() { Type = DatabaseQueryElement.DatabaseQueryElementType.OrderBy, Expression = "<Order by expression...>" };
                    break;
                case DatabaseQueryStructureType.GROUPBY:
                    item = new DatabaseQueryElement() { Type = DatabaseQueryElement.DatabaseQueryElementType.GroupBy, Expression = "<Group by expression...>" };
                    break;
            }

            if (item == null)
                return;

            // The item is added before it is selected, so it is already in Items when the view
            // model's SelectedElement changes to it.
            Items.Add(item);
            if (ViewModel != null)
                ViewModel.SelectedElement = item;
        }
        #endregion
    }
}
