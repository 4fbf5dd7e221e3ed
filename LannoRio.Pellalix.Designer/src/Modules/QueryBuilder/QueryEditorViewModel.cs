using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common;
using System;
using System.ComponentModel;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// Base of the query editors' view models (MDX, SQL, DAX and Application Insights): the edited
    /// query definition and the last result. Every change of the definition, but for IsDirty and
    /// Status, is announced through the editor's own changed message, so its text pane shows the
    /// new text.
    /// </summary>
    public abstract class QueryEditorViewModel<TQuery> : BaseViewModel, IDisposable where TQuery : CommonQueryDefinition
    {
        #region private
        private TQuery _queryDefinition;
        private QueryResult _queryResult;
        #endregion

        #region ViewModel-Properties
        public override string ID
        {
            get { return QueryDefinition?.ID; }
        }

        public override IPellalixBaseElement PellalixBaseElement
        {
            get { return QueryDefinition; }
        }

        public TQuery QueryDefinition
        {
            get { return _queryDefinition; }
            set
            {
                if (_queryDefinition != value)
                {
                    if (_queryDefinition != null)
                        RemoveQueryDefinitionHandlers(_queryDefinition);

                    _queryDefinition = value;

                    if (_queryDefinition != null)
                        AddQueryDefinitionHandlers(_queryDefinition);

                    bool hasStructureElements = ResetQueryStructureElements();
                    RaisePropertyChanged("QueryDefinition");
                    if (hasStructureElements)
                        RaisePropertyChanged("QueryStructureElements");
                    SendQueryChangedMessage();
                }
            }
        }

        /// <summary>
        /// The result of the last run; null until the query has run.
        /// </summary>
        public QueryResult QueryResult
        {
            get { return _queryResult; }
            set
            {
                if (_queryResult != value)
                {
                    _queryResult = value;
                    RaisePropertyChanged("QueryResult");
                }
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
        /// <summary>
        /// Runs the query through QueryRunner, as its text pane shows it; the result becomes
        /// QueryResult and goes, with the state it ran from, to the result panes through
        /// QueryExecutedMessage (DaxQueryExecutedMessage for DAX). A query that cannot run or
        /// fails is shown to the user and keeps the previous result.
        /// </summary>
        public void ExecuteQuery()
        {
            UIServices.SetBusyState();
            try
            {
                QueryResult result = QueryRunner.Run(QueryDefinition, out object state);
                QueryResult = result;
                if (state is DaxState daxState)
                    DaxQueryExecutedMessage.Send(new DaxQueryExecutedPayload { DaxQueryState = daxState, QueryResult = result, QueryDefinitionID = QueryDefinition.ID });
                else
                    QueryExecutedMessage.Send(new QueryExecutedPayload { QueryState = state as QueryState, QueryResult = result, QueryDefinitionID = QueryDefinition.ID });
            }
            catch (Exception ex)
            {
                new UserInfoDialog(ex, "The query could not run.", "Query failed");
            }
        }

        public virtual void Dispose()
        {
            if (_queryDefinition != null)
                RemoveQueryDefinitionHandlers(_queryDefinition);
            Cleanup();
        }
        #endregion

        #region protected Methods
        /// <summary>
        /// Sends the editor's changed message with the definition.
        /// </summary>
        protected abstract void SendQueryChangedMessage();

        /// <summary>
        /// Drops the structure tree built from the old definition, so that its next read builds it
        /// from the new one. True where the editor has a tree (QueryStructureElements), whose change
        /// is then raised after that of QueryDefinition; an editor without one keeps this.
        /// </summary>
        protected virtual bool ResetQueryStructureElements()
        {
            return false;
        }

        /// <summary>
        /// Listens to the changes of the definition that has just been set.
        /// </summary>
        protected virtual void AddQueryDefinitionHandlers(TQuery queryDefinition)
        {
            queryDefinition.PropertyChanged += QueryDefinition_PropertyChanged;
        }

        /// <summary>
        /// Stops listening to the definition that is replaced or disposed of.
        /// </summary>
        protected virtual void RemoveQueryDefinitionHandlers(TQuery queryDefinition)
        {
            queryDefinition.PropertyChanged -= QueryDefinition_PropertyChanged;
        }
        #endregion

        #region private Methods
        private void QueryDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsDirty" || e.PropertyName == "Status")
                return;

            SendQueryChangedMessage();
        }
        #endregion
    }
}
