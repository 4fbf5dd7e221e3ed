using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// View model of the Application Insights query editor: the query definition and its
    /// structure tree. The definition marks itself dirty on every change, which is announced
    /// through AppInsightsQueryChangedMessage, so the KQL pane shows the KQL the engine builds.
    /// Neither the engine nor the designer's providers run KQL, so the query is not run here and
    /// QueryResult stays empty.
    /// </summary>
    public class AppInsightsQueryBuilderViewModel : BaseViewModel, IDisposable
    {
        #region private
        private AppInsightsQueryDefinition _queryDefinition;
        private ObservableCollection<AppInsightsQueryStructureElement> _queryStructureElements;
        #endregion

        public AppInsightsQueryBuilderViewModel(AppInsightsQueryDefinition queryDefinition, FrameworkDbProvider provider)
        {
            FrameworkDbProvider = provider;
            QueryDefinition = queryDefinition;
        }

        #region ViewModel-Properties
        public override string ID
        {
            get { return QueryDefinition?.ID; }
        }

        public override IPellalixBaseElement PellalixBaseElement
        {
            get { return QueryDefinition; }
        }

        public AppInsightsQueryDefinition QueryDefinition
        {
            get { return _queryDefinition; }
            set
            {
                if (_queryDefinition != value)
                {
                    if (_queryDefinition != null)
                        _queryDefinition.PropertyChanged -= QueryDefinition_PropertyChanged;

                    _queryDefinition = value;

                    if (_queryDefinition != null)
                        _queryDefinition.PropertyChanged += QueryDefinition_PropertyChanged;

                    _queryStructureElements = null;
                    RaisePropertyChanged("QueryDefinition");
                    RaisePropertyChanged("QueryStructureElements");
                    AppInsightsQueryChangedMessage.Send(_queryDefinition);
                }
            }
        }

        /// <summary>
        /// Always null: the query is not run in the designer.
        /// </summary>
        public QueryResult QueryResult
        {
            get { return null; }
        }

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

        /// <summary>
        /// System elements stay read-only unless the shell allows editing them.
        /// </summary>
        public bool IsSystemElementAndReadOnly
        {
            get { return QueryDefinition.IsSystemElement && !(Application.Current as App).MainShell.AllowEditSystemElements; }
        }
        #endregion

        #region public Methods
        public void Dispose()
        {
            if (_queryDefinition != null)
                _queryDefinition.PropertyChanged -= QueryDefinition_PropertyChanged;
            Cleanup();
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

        private void QueryDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsDirty" || e.PropertyName == "Status")
                return;

            AppInsightsQueryChangedMessage.Send(QueryDefinition);
        }
        #endregion
    }
}
