using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Result;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// The query whose result a presenter editor works with: the query of the report of its
    /// PresenterContainerBuilderViewModel (the selected report's builder when none is given). It
    /// passes the query and every new result on through its two events and can run the query.
    /// </summary>
    public partial class QueryResultSelector : UserControl
    {
        public static readonly DependencyProperty PresenterContainerBuilderViewModelProperty =
            DependencyProperty.Register(nameof(PresenterContainerBuilderViewModel), typeof(PresenterContainerBuilderViewModel), typeof(QueryResultSelector), new PropertyMetadata(null, PresenterContainerBuilderViewModelPropertyChangedCallback));

        private PresenterContainerBuilderViewModel _subscribed;

        public QueryResultSelector()
        {
            InitializeComponent();
        }

        public PresenterContainerBuilderViewModel PresenterContainerBuilderViewModel
        {
            get => (PresenterContainerBuilderViewModel)GetValue(PresenterContainerBuilderViewModelProperty);
            set => SetValue(PresenterContainerBuilderViewModelProperty, value);
        }

        /// <summary>
        /// Raised with each result of the query; never with null.
        /// </summary>
        public event EventHandler<QueryResult> QueryResultChangedCallback;

        /// <summary>
        /// Raised with the query when the builder is known and when its query changes.
        /// </summary>
        public event EventHandler<CommonQueryDefinition> QueryChangedCallback;

        private static void PresenterContainerBuilderViewModelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as QueryResultSelector)?.Subscribe(e.NewValue as PresenterContainerBuilderViewModel);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (PresenterContainerBuilderViewModel == null)
            {
                PresenterContainerBuilderViewModel = ColumnDefinitions.GetReportBuilderViewModel();
            }
            else if (_subscribed == null)
            {
                Subscribe(PresenterContainerBuilderViewModel);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Subscribe(null);
        }

        /// <summary>
        /// Follows the builder and passes its current query and result on at once.
        /// </summary>
        private void Subscribe(PresenterContainerBuilderViewModel viewModel)
        {
            if (_subscribed != null)
            {
                _subscribed.PropertyChanged -= ViewModel_PropertyChanged;
            }
            _subscribed = viewModel;
            if (_subscribed == null)
            {
                return;
            }
            _subscribed.PropertyChanged += ViewModel_PropertyChanged;
            OnQueryChanged();
            OnQueryResultChanged();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "QueryResult")
            {
                OnQueryResultChanged();
            }
            else if (e.PropertyName == "Query")
            {
                OnQueryChanged();
            }
        }

        private void OnQueryChanged()
        {
            CommonQueryDefinition query = _subscribed.Query;
            txtQuery.Text = query == null ? "(no query)" : query.Caption;
            QueryChangedCallback?.Invoke(this, query);
        }

        private void OnQueryResultChanged()
        {
            if (_subscribed.QueryResult != null)
            {
                QueryResultChangedCallback?.Invoke(this, _subscribed.QueryResult);
            }
        }

        /// <summary>
        /// Runs the report's query; its result reaches the editor through the builder.
        /// </summary>
        private void btnExecute_Click(object sender, RoutedEventArgs e)
        {
            (_subscribed as ReportBuilderViewModel)?.DoExecuteQuery(-1);
        }
    }
}
