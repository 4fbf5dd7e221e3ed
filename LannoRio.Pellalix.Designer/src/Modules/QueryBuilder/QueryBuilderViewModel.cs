using GalaSoft.MvvmLight.Command;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common;
using Pellalix.Common.Olap;
using Pellalix.Designer.Providers;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using SpecialMembers = Pellalix.Engine.Query.Definition.SpecialMembers;
using SpecialMembersHelper = Pellalix.Engine.Query.Definition.SpecialMembersHelper;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// View model of the MDX query editor: the query definition, its structure tree, the element
    /// being edited and the last result. The query runs on Analysis Services through the Pellalix
    /// server (SSASProviderApi); every change marks the definition dirty and is announced through
    /// QueryChangedMessage, so the MDX pane shows the new text.
    /// </summary>
    public class QueryBuilderViewModel : QueryEditorViewModel<QueryDefinition>
    {
        #region private
        private object _selectedElement;
        private string _fileName = String.Empty;
        private ObservableCollection<QueryConnection> _connections;
        private ObservableCollection<QueryStructureElement> _queryStructureElements;
        #endregion

        public QueryBuilderViewModel(QueryDefinition queryDefinition, FrameworkDbProvider provider)
        {
            FrameworkDbProvider = provider;
            ExecuteQueryCommand = new RelayCommand(ExecuteQuery);
            QueryDefinition = queryDefinition;
        }

        #region ViewModel-Properties
        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    RaisePropertyChanged("FileName");
                }
            }
        }

        /// <summary>
        /// The folder the query is stored in.
        /// </summary>
        public PellalixFolder Folder
        {
            set
            {
                if (value != null && QueryDefinition.Folder != value.ID)
                {
                    QueryDefinition.Folder = value.ID;
                    RaisePropertyChanged("Folder");
                }
            }
        }

        /// <summary>
        /// The Analysis Services connections of the framework, which an MDX query can run on.
        /// </summary>
        public ObservableCollection<QueryConnection> Connections
        {
            get
            {
                if (_connections == null)
                {
                    _connections = new ObservableCollection<QueryConnection>((Application.Current as App).MainShell.Connections.Where(x => x.ServerType == ServerTypes.AnalysisServices));
                }
                return _connections;
            }
        }

        /// <summary>
        /// The nodes of the structure tree, built from the definition on first read.
        /// </summary>
        public ObservableCollection<QueryStructureElement> QueryStructureElements
        {
            get
            {
                if (_queryStructureElements == null && QueryDefinition != null)
                {
                    _queryStructureElements = new ObservableCollection<QueryStructureElement>()
                    {
                        CreateStructureElement(QueryStructureElement.QueryStructureType.PROPERTIES, "Properties", null),
                        CreateStructureElement(QueryStructureElement.QueryStructureType.PARAMETERS, "Parameters", QueryDefinition.Parameters),
                        CreateStructureElement(QueryStructureElement.QueryStructureType.CALCULATEDMEMBERS, "Calculated members", QueryDefinition.CalculatedMembers),
                        CreateStructureElement(QueryStructureElement.QueryStructureType.MEASURES, "Measures", QueryDefinition.Measures),
                        CreateStructureElement(QueryStructureElement.QueryStructureType.COLUMNS, "Columns", QueryDefinition.XAxis.Elements),
                        CreateStructureElement(QueryStructureElement.QueryStructureType.ROWS, "Rows", QueryDefinition.YAxis.Elements),
                        CreateStructureElement(QueryStructureElement.QueryStructureType.FILTERS, "Filters", QueryDefinition.FilterAxis.Elements),
                        CreateStructureElement(QueryStructureElement.QueryStructureType.DESIGNTIMEFILTERS, "Design-time filters", QueryDefinition.DesigntimeFilterAxis.Elements),
                        CreateStructureElement(QueryStructureElement.QueryStructureType.CUSTOMFILTERS, "Hybrid filters", QueryDefinition.CustomFilterDefaults)
                    };
                }
                return _queryStructureElements;
            }
        }

        /// <summary>
        /// The tree node or query element being edited. "SelectedElementChanging" is raised before
        /// the change, so a focused editor can hand its text to the old element first.
        /// </summary>
        public object SelectedElement
        {
            get { return _selectedElement; }
            set
            {
                if (_selectedElement != value)
                {
                    RaisePropertyChanged("SelectedElementChanging");

                    if (_selectedElement is INotifyPropertyChanged oldElement)
                        oldElement.PropertyChanged -= SelectedElement_PropertyChanged;

                    _selectedElement = value;

                    if (_selectedElement is INotifyPropertyChanged newElement)
                        newElement.PropertyChanged += SelectedElement_PropertyChanged;

                    RaisePropertyChanged("SelectedElement");
                    RaisePropertyChanged("SelectedElementExpression");
                    RaisePropertyChanged("IsSelectedMemberStaticWhere");
                    RaisePropertyChanged("IsSelectedMemberDesigntimeFilter");
                }
            }
        }

        /// <summary>
        /// The expression of the selected query element. For the DocTypeId special member the doc
        /// type IDs in it are shown as names and turned back into IDs when the text is set.
        /// </summary>
        public string SelectedElementExpression
        {
            get
            {
                QueryDefinitionBaseElement element = SelectedElement as QueryDefinitionBaseElement;
                if (element == null)
                    return String.Empty;
                return IsBaseElementDocTypeIdMember(element) ? MakeReadableDocType(element.Expression) : element.Expression;
            }
            set
            {
                QueryDefinitionBaseElement element = SelectedElement as QueryDefinitionBaseElement;
                if (element == null)
                    return;
                string expression = IsBaseElementDocTypeIdMember(element) ? ConvertFromReadableDocType(value) : value;
                if (element.Expression != expression)
                {
                    element.Expression = expression;
                    RaisePropertyChanged("SelectedElementExpression");
                }
            }
        }

        /// <summary>
        /// True when the selected element is on the filter axis, the static WHERE of the query.
        /// </summary>
        public bool IsSelectedMemberStaticWhere
        {
            get { return QueryDefinition != null && SelectedElement is QueryDefinitionBaseElement && QueryDefinition.FilterAxis.Elements.Contains((QueryDefinitionBaseElement)SelectedElement); }
        }

        public bool IsSelectedMemberDesigntimeFilter
        {
            get { return QueryDefinition != null && SelectedElement is QueryDefinitionBaseElement && QueryDefinition.DesigntimeFilterAxis.Elements.Contains((QueryDefinitionBaseElement)SelectedElement); }
        }

        /// <summary>
        /// The calculated member holding the bold (font flags) expression; null removes it.
        /// </summary>
        public CalculatedMember FontFlags
        {
            get { return GetSpecialCalculatedMember(SpecialMembers.FontFlags); }
            set
            {
                SetSpecialCalculatedMember(SpecialMembers.FontFlags, value);
                RaisePropertyChanged("FontFlags");
            }
        }

        /// <summary>
        /// The calculated member holding the underline (custom line format) expression; null
        /// removes it.
        /// </summary>
        public CalculatedMember CustomLineFormatFlag
        {
            get { return GetSpecialCalculatedMember(SpecialMembers.CustomLineFormatFlag); }
            set
            {
                SetSpecialCalculatedMember(SpecialMembers.CustomLineFormatFlag, value);
                RaisePropertyChanged("CustomLineFormatFlag");
            }
        }

        public string DrillDownNonEmptyExpression
        {
            get { return QueryDefinition.QueryProperties.DrillDownNonEmptyExpression; }
            set
            {
                if (QueryDefinition.QueryProperties.DrillDownNonEmptyExpression != value)
                {
                    QueryDefinition.QueryProperties.DrillDownNonEmptyExpression = value;
                    RaisePropertyChanged("DrillDownNonEmptyExpression");
                }
            }
        }

        public RelayCommand ExecuteQueryCommand { get; private set; }
        #endregion

        #region public Methods
        /// <summary>
        /// Records the default of a hybrid filter inserted into an expression, so the query can
        /// run before the filter has a value.
        /// </summary>
        public void AddCustomFilterDefaultIfNeeded(string filterID, string filterName, string filterDefault, string value, string customFilterExpression)
        {
            CustomFilterDefault customFilterDefault = CreateCustomFilterDefaultIfNeeded(QueryDefinition, filterID, filterName, filterDefault, value, customFilterExpression);
            if (customFilterDefault != null)
            {
                QueryStructureElements.Single(x => x.Type == QueryStructureElement.QueryStructureType.CUSTOMFILTERS).Items.Add(customFilterDefault);
            }
        }

        /// <summary>
        /// Includes in or excludes from the sub-cube WHERE every filter element of the hierarchy,
        /// on both filter axes, since one hierarchy cannot be split between the two.
        /// </summary>
        public void CheckOrUncheckAllFilterElementsForHierarchy(string hierarchy, bool isChecked)
        {
            foreach (QueryDefinitionBaseElement element in QueryDefinition.FilterAxis.Elements.Concat(QueryDefinition.DesigntimeFilterAxis.Elements))
            {
                if (element.Hierarchy == hierarchy)
                {
                    element.IsIncludedInSubCubeWhere = isChecked;
                }
            }
            MarkQueryChanged();
        }

        /// <summary>
        /// Replaces the text in the expressions of all calculated members but the selected one,
        /// whose text the find and replace window has already replaced in the expression box, which
        /// pushes it to the member; without match case the search ignores case.
        /// </summary>
        public void ReplaceInAllMembers(string find, string replace, bool? matchCase)
        {
            if (String.IsNullOrEmpty(find))
                return;

            foreach (CalculatedMember calculatedMember in QueryDefinition.CalculatedMembers)
            {
                if (String.IsNullOrEmpty(calculatedMember.Expression) || calculatedMember == SelectedElement)
                    continue;

                if (matchCase == false)
                    calculatedMember.Expression = Regex.Replace(calculatedMember.Expression, Regex.Escape(find), (replace ?? String.Empty).Replace("$", "$$"), RegexOptions.IgnoreCase);
                else
                    calculatedMember.Expression = calculatedMember.Expression.Replace(find, replace);
            }
            RaisePropertyChanged("SelectedElementExpression");
            MarkQueryChanged();
        }

        public override void Dispose()
        {
            SelectedElement = null;
            base.Dispose();
        }
        #endregion

        #region static Methods
        /// <summary>
        /// True when the element is the DocTypeId special member, whose expression holds doc
        /// type IDs.
        /// </summary>
        public static bool IsBaseElementDocTypeIdMember(QueryDefinitionBaseElement element)
        {
            if (element == null || String.IsNullOrEmpty(element.UniqueName))
                return false;

            var specialMember = SpecialMembersHelper.GetSpecialMemberForUniqueName(element.UniqueName);
            return specialMember != null && specialMember.Id == SpecialMembers.DocTypeId;
        }

        /// <summary>
        /// Shows the quoted doc type IDs in the text as their quoted names; the expression of the
        /// DocTypeId special member holds the IDs as quoted strings.
        /// </summary>
        public static string MakeReadableDocType(string content)
        {
            if (String.IsNullOrEmpty(content))
                return content;

            foreach (DocType docType in (Application.Current as App).MainShell.DocTypes)
            {
                if (!String.IsNullOrEmpty(docType.ID))
                    content = content.Replace("'" + docType.ID + "'", "'" + docType.Name + "'");
            }
            return content;
        }

        /// <summary>
        /// Turns the quoted doc type names in the text back into their quoted IDs, the reverse of
        /// MakeReadableDocType.
        /// </summary>
        public static string ConvertFromReadableDocType(string content)
        {
            if (String.IsNullOrEmpty(content))
                return content;

            foreach (DocType docType in (Application.Current as App).MainShell.DocTypes)
            {
                if (!String.IsNullOrEmpty(docType.Name))
                    content = content.Replace("'" + docType.Name + "'", "'" + docType.ID + "'");
            }
            return content;
        }

        /// <summary>
        /// Returns the default to add for a hybrid filter inserted into a query expression, or
        /// null when the query already has one for the filter (then only a missing value default
        /// is filled in). value is "01" or "02", the filter value the expression uses.
        /// </summary>
        internal static CustomFilterDefault CreateCustomFilterDefaultIfNeeded(CommonQueryDefinition definition, string filterID, string filterName, string filterDefault, string value, string customFilterExpression)
        {
            CustomFilterDefault customFilterDefault = definition.CustomFilterDefaults.FirstOrDefault(x => x.FilterID == filterID);
            bool isNew = customFilterDefault == null;
            if (isNew)
            {
                customFilterDefault = new CustomFilterDefault()
                {
                    FilterID = filterID,
                    FilterName = filterName,
                    Caption = filterName,
                    Name = filterName,
                    UniqueName = customFilterExpression
                };
            }

            if (value == "02")
            {
                if (customFilterDefault.DefaultValue2 == null)
                    customFilterDefault.DefaultValue2 = filterDefault;
            }
            else if (customFilterDefault.DefaultValue1 == null)
            {
                customFilterDefault.DefaultValue1 = filterDefault;
            }

            return isNew ? customFilterDefault : null;
        }

        /// <summary>
        /// Writes a change of a structure node's Items to the definition list the node shows.
        /// </summary>
        internal static void WriteItemsToList(NotifyCollectionChangedEventArgs e, IList list)
        {
            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                    list.Remove(item);
            }
            if (e.NewItems != null)
            {
                int index = e.NewStartingIndex;
                foreach (object item in e.NewItems)
                {
                    if (index >= 0 && index <= list.Count)
                        list.Insert(index++, item);
                    else
                        list.Add(item);
                }
            }
        }
        #endregion

        #region protected Methods
        protected override void SendQueryChangedMessage()
        {
            QueryChangedMessage.Send(QueryDefinition);
        }

        protected override bool ResetQueryStructureElements()
        {
            _queryStructureElements = null;
            return true;
        }

        protected override void AddQueryDefinitionHandlers(QueryDefinition queryDefinition)
        {
            base.AddQueryDefinitionHandlers(queryDefinition);
            queryDefinition.QueryProperties.PropertyChanged += QueryProperties_PropertyChanged;
            queryDefinition.CalculatedMembers.PropertyChanged += QueryProperties_PropertyChanged;
        }

        protected override void RemoveQueryDefinitionHandlers(QueryDefinition queryDefinition)
        {
            base.RemoveQueryDefinitionHandlers(queryDefinition);
            queryDefinition.QueryProperties.PropertyChanged -= QueryProperties_PropertyChanged;
            queryDefinition.CalculatedMembers.PropertyChanged -= QueryProperties_PropertyChanged;
        }
        #endregion

        #region private Methods
        /// <summary>
        /// A node whose Items start as the definition list and write every later change back to
        /// it; PROPERTIES has no list.
        /// </summary>
        private QueryStructureElement CreateStructureElement(QueryStructureElement.QueryStructureType type, string caption, IList definitionList)
        {
            QueryStructureElement element = new QueryStructureElement() { Caption = caption, Type = type, ViewModel = this };
            if (definitionList != null)
            {
                foreach (object item in definitionList)
                    element.Items.Add(item);

                element.Items.CollectionChanged += (sender, e) =>
                {
                    WriteItemsToList(e, definitionList);
                    MarkQueryChanged();
                };
            }
            return element;
        }

        private CalculatedMember GetSpecialCalculatedMember(SpecialMembers specialMember)
        {
            string name = SpecialMembersHelper.GetUniqueName(specialMember);
            return QueryDefinition.CalculatedMembers.FirstOrDefault(x => x.Name == name);
        }

        private void SetSpecialCalculatedMember(SpecialMembers specialMember, CalculatedMember value)
        {
            var calculatedMembers = QueryStructureElements.Single(x => x.Type == QueryStructureElement.QueryStructureType.CALCULATEDMEMBERS).Items;
            CalculatedMember existing = GetSpecialCalculatedMember(specialMember);
            if (existing != null)
                calculatedMembers.Remove(existing);
            if (value != null)
                calculatedMembers.Add(value);
        }

        private void MarkQueryChanged()
        {
            if (!QueryDefinition.IsDirty)
                QueryDefinition.IsDirty = true;
            QueryChangedMessage.Send(QueryDefinition);
        }

        /// <summary>
        /// QueryProperties and the calculated members (among them the bold and underline
        /// expressions, FontFlags and CustomLineFormatFlag) do not mark the definition dirty
        /// themselves, so a change of them, selected or not, does it here.
        /// </summary>
        private void QueryProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsDirty" || e.PropertyName == "Status")
                return;

            MarkQueryChanged();
        }

        /// <summary>
        /// The query elements do not mark the definition dirty, so an edit of the selected one
        /// does it here; that of a calculated member is marked by QueryProperties_PropertyChanged.
        /// </summary>
        private void SelectedElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is QueryDefinitionBaseElement))
                return;

            if (e.PropertyName == "Expression")
                RaisePropertyChanged("SelectedElementExpression");

            if (!(sender is CalculatedMember))
                MarkQueryChanged();
        }
        #endregion
    }
}
