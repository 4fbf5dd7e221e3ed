using LannoRio.Pellalix.Engine.Query.Definition;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// One node of the MDX query structure tree. Items mirrors one list of the query definition;
    /// the view model writes every change of Items through to that list.
    /// </summary>
    public class QueryStructureElement : INotifyPropertyChanged
    {
        /// <summary>
        /// Only PARAMETERS and CALCULATEDMEMBERS have a case in AddNewItem; the axes and measures
        /// are filled by dropping cube elements on them.
        /// </summary>
        public enum QueryStructureType
        {
            PROPERTIES = 10,
            PARAMETERS = 20,
            CALCULATEDMEMBERS = 30,
            MEASURES = 40,
            COLUMNS = 50,
            ROWS = 60,
            FILTERS = 70,
            DESIGNTIMEFILTERS = 80,
            CUSTOMFILTERS = 90
        }

        #region private
        private ObservableCollection<object> _items;
        private string _caption = String.Empty;
        #endregion

        public QueryStructureElement()
        {
        }

        /// <summary>
        /// Excluded from XML serialization so that the back-reference to the view model is not
        /// written out with the node.
        /// </summary>
        [XmlIgnore]
        public QueryBuilderViewModel ViewModel { get; set; }

        #region ViewModel-Properties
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

        public QueryStructureType Type { get; set; }

        /// <summary>
        /// True for the nodes whose items are cube elements placed on an axis or among the
        /// measures, the only nodes a dragged cube element may be dropped on.
        /// </summary>
        public bool AcceptsCubeElements
        {
            get
            {
                return Type == QueryStructureType.MEASURES || Type == QueryStructureType.COLUMNS || Type == QueryStructureType.ROWS
                    || Type == QueryStructureType.FILTERS || Type == QueryStructureType.DESIGNTIMEFILTERS;
            }
        }
        #endregion

        #region Items
        public ObservableCollection<object> Items
        {
            get
            {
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
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region public Methods
        public void AddNewItem()
        {
            switch (Type)
            {
                case QueryStructureType.PARAMETERS:
                    {
                        Parameter parameter = new Parameter();
                        parameter.SourceType = ElementSourceType.Parameter;
                        parameter.Caption = "Parameter name...";
                        Items.Add(parameter);
                        if (ViewModel != null)
                            ViewModel.SelectedElement = parameter;
                    }
                    break;
                case QueryStructureType.CALCULATEDMEMBERS:
                    {
                        CalculatedMember calculatedMember = new CalculatedMember();
                        calculatedMember.SourceType = ElementSourceType.CalculatedMember;
                        calculatedMember.Name = "<<New calculated member>>";
                        calculatedMember.ImageKey = "CalculatedMeasure";
                        Items.Add(calculatedMember);
                        if (ViewModel != null)
                            ViewModel.SelectedElement = calculatedMember;
                    }
                    break;
            }
        }

        /// <summary>
        /// Places an element dragged from the cube browser on this axis or among the measures.
        /// </summary>
        public void AddCubeElement(global::Pellalix.Common.Olap.BaseElement cubeElement)
        {
            if (!AcceptsCubeElements || cubeElement == null)
                return;

            QueryDefinitionBaseElement element = new QueryDefinitionBaseElement(cubeElement);
            Items.Add(element);
            if (ViewModel != null)
                ViewModel.SelectedElement = element;
        }
        #endregion
    }
}
