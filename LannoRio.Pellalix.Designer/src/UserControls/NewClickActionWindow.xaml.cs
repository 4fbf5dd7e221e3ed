/*
 * Asks for a new click action's type, caption and description, then opens the full
 * ClickActionWindow editor on it. The constructor places a fresh NewClickAction inside brdMain and
 * stores the report, query and query result. On Create, the action is built from that control's
 * properties, the editor runs as a modal dialog, and its result becomes this window's
 * DialogResult.
 */
using LannoRio.Pellalix.Designer.Modules.ReportBuilder.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Result;
using System.Windows;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for NewClickActionWindow.xaml
    /// </summary>
    public partial class NewClickActionWindow : Window
    {
        #region dependency-properties
        public static readonly DependencyProperty ClickActionProperty =
            DependencyProperty.Register
            (
                "ClickAction",
                typeof(ReportClickAction),
                typeof(NewClickActionWindow)
            );

        public ReportClickAction ClickAction
        {
            get { return (ReportClickAction)GetValue(ClickActionProperty); }
            set { SetValue(ClickActionProperty, value); }
        }

        public static readonly DependencyProperty QueryResultProperty =
            DependencyProperty.Register
            (
                "QueryResult",
                typeof(QueryResult),
                typeof(NewClickActionWindow)
            );

        public QueryResult QueryResult
        {
            get { return (QueryResult)GetValue(QueryResultProperty); }
            set { SetValue(QueryResultProperty, value); }
        }

        public static readonly DependencyProperty QueryProperty =
            DependencyProperty.Register
            (
                "Query",
                typeof(CommonQueryDefinition),
                typeof(NewClickActionWindow)
            );

        public CommonQueryDefinition Query
        {
            get { return (CommonQueryDefinition)GetValue(QueryProperty); }
            set { SetValue(QueryProperty, value); }
        }
        #endregion
        #region ctor
        public NewClickActionWindow(Report report, CommonQueryDefinition query, QueryResult queryResult)
        {
            InitializeComponent();
            // Created here, so btnCreate_Click reaches it by casting brdMain.Child back to
            // NewClickAction.
            this.brdMain.Child = new NewClickAction();
            this.Report = report;
            this.Query = query;
            this.QueryResult = queryResult;
        }
        #endregion
        #region properties
        private Report Report { get; set; }
        #endregion
        #region methods
        #region non-public
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            var newClickAction = this.brdMain.Child as NewClickAction;
            // Replaced on each Create, and holds the built action for the caller after this window
            // closes.
            this.ClickAction = new ReportClickAction
            {
                Caption = newClickAction.Caption,
                ActionType = newClickAction.ClickActionType,
                Description = newClickAction.Description,
            };
            // For NavigateToOperations the argument is preset to OperationsPopupContent.View, so
            // the editor opens with it already filled in.
            if(this.ClickAction.ActionType == ReportClickActionType.NavigateToOperations)
            {
                this.ClickAction.ActionArgument = OperationsPopupContent.View;
            }
            var model = ColumnDefinitions.GetReportBuilderViewModel();
            var theWindow = new ClickActionWindow(this.ClickAction, model);
            theWindow.Owner = (Application.Current as App).MainShell;
            // The editor's true, false or null result is copied directly; WPF allows setting
            // DialogResult only while this window was itself opened with ShowDialog and throws
            // InvalidOperationException otherwise.
            this.DialogResult = theWindow.ShowDialog();
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false to the caller,
            // and ClickAction keeps whatever value it already had.
            this.Close();
        }
        #endregion
        #endregion
    }
}
