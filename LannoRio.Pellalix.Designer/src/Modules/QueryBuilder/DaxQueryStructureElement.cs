/*
 * A bindable node in the DAX query structure tree. It is a category with an ID, a caption, an
 * image key and a Type, and Type decides which kind of child AddNewItem creates. ID, Caption,
 * ImageKey and Items raise PropertyChanged only when the value actually changes. Items is created
 * lazily, so its getter never returns null. AddNewItem appends a placeholder child for parameter,
 * variable, measure, table or filter categories. When a view model is attached, it also makes the
 * new child the selected element.
 */
using LannoRio.Pellalix.Engine.Query;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    public class DaxQueryStructureElement : INotifyPropertyChanged
    {
        /// <summary>
        /// Each category has an explicit numeric value, so the stored number does not depend on the
        /// order of declaration.
        /// </summary>
        public enum DaxQueryStructureType
        {
            PROPERTIES = 10,
            PARAMETERS = 20,
            REPORTS = 60,
            CUSTOMFILTERS = 70,
            FILTERS = 90,
            VARIABLES = 100,
            COLUMNS = 110,
            ROWS = 120,
            VALUES = 130,
            MEASURES = 140,
            TABLES = 150
        }

        #region private
        /// <summary>
        /// Stays null until Items is first read.
        /// </summary>
        private ObservableCollection<object> _items;
        private string _id = String.Empty;
        private string _caption = String.Empty;
        private string _imageKey = String.Empty;
        #endregion

        public DaxQueryStructureElement()
        {
        }

        /// <summary>
        /// Excluded from XML serialization, so the back reference to the view model is not written
        /// out with the element.
        /// </summary>
        [XmlIgnore]
        public DaxQueryBuilderViewModel ViewModel{ get; set; }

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

        public string ImageKey
        {
            get
            {
                return _imageKey;
            }
            set
            {
                if (_imageKey != value)
                {
                    _imageKey = value;
                    RaisePropertyChanged("ImageKey");
                }
            }
        }

        /// <summary>
        /// Unlike ID, Caption and ImageKey, Type raises no change notification. AddNewItem reads it
        /// to choose the child type.
        /// </summary>
        public DaxQueryStructureType Type { get; set; }
        #endregion

        #region Items
        public ObservableCollection<object> Items
        {
            get
            {
                // The first read creates an empty collection. Setting Items to null raises a
                // change for Items, and the next read then creates a fresh empty collection.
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

        // Propertychangehandler
        protected void RaisePropertyChanged(string propertyName)
        {
            // Raising only when there are subscribers avoids a null reference when nothing is
            // bound to the element.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region public Methods
        public void AddNewItem()
        {
            // PROPERTIES, REPORTS, CUSTOMFILTERS, COLUMNS, ROWS and VALUES have no case and there
            // is no default, so for them nothing is added or selected.
            switch (Type)
            {
                case DaxQueryStructureType.PARAMETERS:
                    {
                        // The parameter is marked as coming from a DAX query and receives a
                        // placeholder caption and a fixed image key.
                        Parameter parameter = new Parameter();
                        parameter.SourceType = ElementSourceType.DAXQuery;
                        parameter.Caption = "Parameter name...";
                        parameter.ImageKey = "QueryProperties";
                        Items.Add(parameter);
                        // Selection happens after Add, so the selected element is already part of
                        // Items when the view model is told about it.
                        if (ViewModel != null)
                            ViewModel.SelectedElement = parameter;
                    }
                    break;
                case DaxQueryStructureType.VARIABLES:
                    {
                        DaxDefinitionQueryVariable variable = new DaxDefinitionQueryVariable();
                        variable.VariableName = "<VariableName...>";
                        Items.Add(variable);
                        if (ViewModel != null)
                            ViewModel.SelectedElement = variable;
                    }

                    break;
                case DaxQueryStructureType.MEASURES:
                    {
                        DaxDefinitionQueryMeasure measure = new DaxDefinitionQueryMeasure();
                        measure.ColumnName = "<MeasureName...>";
                        measure.TableName = "<Measure Table name...>";
                        Items.Add(measure);
                        if (ViewModel != null)
                            ViewModel.SelectedElement = measure;
                    }
                    break;
                case DaxQueryStructureType.TABLES:
                    {
                        DaxDefinitionQueryTable table = new DaxDefinitionQueryTable();
                        table.TableName = "<Table name...>";
                        Items.Add(table);
                        if (ViewModel != null)
                            ViewModel.SelectedElement = table;
                    }
                    break;
                case DaxQueryStructureType.FILTERS:
                    {
                        // A filter gets placeholders for both its name and its value. The other
                        // kinds get only name placeholders.
                        DaxDefinitionFilter filter = new DaxDefinitionFilter();
                        filter.Name = "<FilterName...>";
                        filter.FilterValue = "<FilterValue...>";
                        Items.Add(filter);
                        if (ViewModel != null)
                            ViewModel.SelectedElement = filter;
                    }
                    break;
            }
        }
        #endregion
    }
}
