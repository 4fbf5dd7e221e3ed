using GalaSoft.MvvmLight;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common;
using Pellalix.Common.Database;
using Pellalix.Designer.Providers;
using Pellalix.Designer.Providers.PellalixService;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.FilterBuilder
{
    /// <summary>
    /// Editor view model of one filter: the filter, the result of its query for the preview, its
    /// impersonation settings and the levels its full-text search may be limited to.
    /// </summary>
    public class FilterBuilderViewModel : BaseViewModel
    {
        /// <summary>
        /// A level the filter's full-text search may be limited to, one of them the default. It is
        /// kept in the filter's DynamicProperties (Value: the level's name, Caption: its caption),
        /// named FullTextSearchDefaultLevel for the default level and FullTextSearchLevel for the
        /// others.
        /// </summary>
        public class FullTextSearchLevelName : ObservableObject
        {
            internal const string LevelPropertyName = "FullTextSearchLevel";
            internal const string DefaultLevelPropertyName = "FullTextSearchDefaultLevel";

            /// <summary>
            /// A new row of the levels grid.
            /// </summary>
            public FullTextSearchLevelName()
                : this(new DynamicProperty() { Name = LevelPropertyName })
            {
            }

            internal FullTextSearchLevelName(DynamicProperty property)
            {
                Property = property;
            }

            internal DynamicProperty Property { get; private set; }

            public string Name
            {
                get { return Property.Value; }
                set
                {
                    if (Property.Value != value)
                    {
                        Property.Value = value;
                        RaisePropertyChanged("Name");
                    }
                }
            }

            public string Caption
            {
                get { return Property.Caption; }
                set
                {
                    if (Property.Caption != value)
                    {
                        Property.Caption = value;
                        RaisePropertyChanged("Caption");
                    }
                }
            }

            /// <summary>
            /// Shown by the grid's radio button column alone, which keeps a single default through
            /// UndefaultOthers, so it is kept out of the generated columns.
            /// </summary>
            [Browsable(false)]
            public bool IsDefault
            {
                get { return Property.Name == DefaultLevelPropertyName; }
                set
                {
                    if (IsDefault != value)
                    {
                        Property.Name = value ? DefaultLevelPropertyName : LevelPropertyName;
                        RaisePropertyChanged("IsDefault");
                    }
                }
            }
        }

        private Filter _filterDefinition;
        private QueryResult _queryResult;
        private CustomFilterPropertiesViewModel _customFilterProperties;
        private ObservableCollection<FullTextSearchLevelName> _fullTextSearchLevelNames;

        public FilterBuilderViewModel(FrameworkDbProvider provider, Filter filter)
        {
            FrameworkDbProvider = provider;
            FilterDefinition = filter;
        }

        /// <summary>
        /// Setting another filter rebuilds its impersonation settings and search levels.
        /// </summary>
        public Filter FilterDefinition
        {
            get { return _filterDefinition; }
            set
            {
                if (_filterDefinition != value)
                {
                    if (_filterDefinition != null)
                    {
                        _filterDefinition.PropertyChanged -= FilterDefinition_PropertyChanged;
                    }
                    _filterDefinition = value;
                    _filterDefinition.PropertyChanged += FilterDefinition_PropertyChanged;
                    CustomFilterProperties = new CustomFilterPropertiesViewModel(value);
                    FullTextSearchLevelNames = new ObservableCollection<FullTextSearchLevelName>(value.DynamicProperties
                        .Where(x => x.Name == FullTextSearchLevelName.LevelPropertyName || x.Name == FullTextSearchLevelName.DefaultLevelPropertyName)
                        .Select(x => new FullTextSearchLevelName(x)));
                    RaisePropertyChanged("FilterDefinition");
                }
            }
        }

        private void FilterDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ElementChangedMessages.Send(FilterDefinition, e.PropertyName);
        }

        public override string ID
        {
            get { return FilterDefinition.ID; }
        }

        public override IPellalixBaseElement PellalixBaseElement
        {
            get { return FilterDefinition; }
        }

        /// <summary>
        /// The result of the filter's query, from the last ExecuteQuery or ExecuteQuerySynchronized.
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

        public CustomFilterPropertiesViewModel CustomFilterProperties
        {
            get { return _customFilterProperties; }
            private set
            {
                if (_customFilterProperties != value)
                {
                    _customFilterProperties = value;
                    RaisePropertyChanged("CustomFilterProperties");
                }
            }
        }

        /// <summary>
        /// Rows added or removed here are added to or removed from the filter's DynamicProperties.
        /// </summary>
        public ObservableCollection<FullTextSearchLevelName> FullTextSearchLevelNames
        {
            get { return _fullTextSearchLevelNames; }
            private set
            {
                if (_fullTextSearchLevelNames != value)
                {
                    _fullTextSearchLevelNames = value;
                    _fullTextSearchLevelNames.CollectionChanged += FullTextSearchLevelNames_CollectionChanged;
                    RaisePropertyChanged("FullTextSearchLevelNames");
                }
            }
        }

        private void FullTextSearchLevelNames_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (FullTextSearchLevelName level in e.OldItems)
                {
                    FilterDefinition.DynamicProperties.Remove(level.Property);
                }
            }
            if (e.NewItems != null)
            {
                foreach (FullTextSearchLevelName level in e.NewItems)
                {
                    FilterDefinition.DynamicProperties.Add(level.Property);
                }
            }
        }

        /// <summary>
        /// Makes level the only default level; with null, no level stays the default.
        /// </summary>
        public void UndefaultOthers(FullTextSearchLevelName level)
        {
            foreach (FullTextSearchLevelName other in FullTextSearchLevelNames)
            {
                if (other != level)
                {
                    other.IsDefault = false;
                }
            }
            if (level != null)
            {
                level.IsDefault = true;
            }
        }

        /// <summary>
        /// Runs the filter's query in the background and sets QueryResult when it returns; a
        /// failure is passed on as an error message.
        /// </summary>
        public async void ExecuteQuery()
        {
            CommonQueryDefinition query = FilterDefinition.Query;
            try
            {
                QueryResult = await Task.Run(() => GetQueryResult(query));
            }
            catch (Exception ex)
            {
                RaiseErrorMessage.Send(ex);
            }
        }

        /// <summary>
        /// Runs the filter's query on the calling thread, so QueryResult is current when it
        /// returns; a failure is passed on as an error message and leaves QueryResult null.
        /// </summary>
        public void ExecuteQuerySynchronized()
        {
            try
            {
                QueryResult = GetQueryResult(FilterDefinition.Query);
            }
            catch (Exception ex)
            {
                QueryResult = null;
                RaiseErrorMessage.Send(ex);
            }
        }

        /// <summary>
        /// Runs the filter's query through QueryRunner, as its text pane shows it; null for a filter
        /// without a query or connection.
        /// </summary>
        private QueryResult GetQueryResult(CommonQueryDefinition queryDefinition)
        {
            if (queryDefinition == null || queryDefinition.Connection == null)
            {
                return null;
            }
            return QueryRunner.Run(queryDefinition, out _);
        }

        /// <summary>
        /// Reads the filter again from the framework, with its query's connection; a filter not
        /// yet saved stays as it is.
        /// </summary>
        public void ReloadFilter()
        {
            Filter filter = FrameworkDbProvider.GetFilter(FilterDefinition.ID, true);
            if (filter != null)
            {
                filter.IsDirty = false;
                FilterDefinition = filter;
            }
        }

        /// <summary>
        /// Makes the query with this ID, read with its connection, the filter's query; the result
        /// of the old query is dropped.
        /// </summary>
        public void SetQuery(string queryId)
        {
            CommonQueryDefinition query = FrameworkDbProvider.GetQuery(queryId, (Application.Current as App).MainShell.Connections);
            if (query == null)
            {
                return;
            }
            FilterDefinition.Query = query;
            QueryResult = null;
        }

        /// <summary>
        /// A filter refers to one element, its query: a deleted query is removed from the filter.
        /// </summary>
        public void DeleteElementReference(PellalixEntityType type, string id)
        {
            if (FilterDefinition.Query != null && FilterDefinition.Query.ID == id)
            {
                FilterDefinition.Query = null;
            }
        }

        /// <summary>
        /// A query that replaces the filter's query becomes the filter's query.
        /// </summary>
        public void ChangeElementReference(string id, IPellalixBaseElement element)
        {
            if (FilterDefinition.Query != null && FilterDefinition.Query.ID == id && element is CommonQueryDefinition)
            {
                FilterDefinition.Query = element as CommonQueryDefinition;
            }
        }
    }
}
