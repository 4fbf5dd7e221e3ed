using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using System.Collections;
using System.Collections.ObjectModel;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// View model of the Application Insights query editor: the query definition and its
    /// structure tree. The definition marks itself dirty on every change, which is announced
    /// through AppInsightsQueryChangedMessage, so the KQL pane shows the KQL the engine builds.
    /// Neither the engine nor the designer's providers run KQL, so the query is not run here and
    /// QueryResult stays empty.
    /// </summary>
    public class AppInsightsQueryBuilderViewModel : QueryEditorViewModel<AppInsightsQueryDefinition>
    {
        #region private
        private ObservableCollection<AppInsightsQueryStructureElement> _queryStructureElements;
        #endregion

        public AppInsightsQueryBuilderViewModel(AppInsightsQueryDefinition queryDefinition, FrameworkDbProvider provider)
        {
            FrameworkDbProvider = provider;
            QueryDefinition = queryDefinition;
        }

        #region ViewModel-Properties
        /// <summary>
        /// The nodes of the structure tree, built from the definition on first read.
        /// </summary>
        public ObservableCollection<AppInsightsQueryStructureElement> QueryStructureElements
        {
            get
            {
                if (_queryStructureElements == null && QueryDefinition != null)
                {
                    _queryStructureElements = new ObservableCollection<AppInsightsQueryStructureElement>()
                    {
                        CreateStructureElement(AppInsightsQueryStructureElement.AppInsightsQueryStructureType.PROPERTIES, "Properties", null),
                        CreateStructureElement(AppInsightsQueryStructureElement.AppInsightsQueryStructureType.PARAMETERS, "Parameters", QueryDefinition.Parameters),
                        CreateStructureElement(AppInsightsQueryStructureElement.AppInsightsQueryStructureType.CUSTOMFILTERS, "Hybrid filters", QueryDefinition.CustomFilterDefaults)
                    };
                }
                return _queryStructureElements;
            }
        }
        #endregion

        #region protected Methods
        protected override void SendQueryChangedMessage()
        {
            AppInsightsQueryChangedMessage.Send(QueryDefinition);
        }

        protected override bool ResetQueryStructureElements()
        {
            _queryStructureElements = null;
            return true;
        }
        #endregion

        #region private Methods
        private AppInsightsQueryStructureElement CreateStructureElement(AppInsightsQueryStructureElement.AppInsightsQueryStructureType type, string caption, IList definitionList)
        {
            AppInsightsQueryStructureElement element = new AppInsightsQueryStructureElement() { ID = type.ToString(), Caption = caption, Type = type };
            if (definitionList != null)
            {
                foreach (object item in definitionList)
                    element.Items.Add(item);

                element.Items.CollectionChanged += (sender, e) => QueryBuilderViewModel.WriteItemsToList(e, definitionList);
            }
            return element;
        }
        #endregion
    }
}
