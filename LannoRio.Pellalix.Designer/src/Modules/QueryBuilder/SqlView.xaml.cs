/*
 * A docking pane that shows the SQL of the selected query. It registers for query-selected
 * messages when constructed. If the selected definition is a database query, the pane selects and
 * enables itself and passes the definition to its SqlViewModel. For any other definition,
 * including null, it disables itself. Cleanup removes all of this view's message registrations.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using LannoRio.Pellalix.Engine.Messages;
using UserControlMessages = LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Result;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// Interaction logic for SqlView.xaml
    /// </summary>
    public partial class SqlView : RadPane, ICleanup
    {
        public SqlView()
        {
            InitializeComponent();
            // Registration sits in the parameterless constructor, which the view-model constructor
            // chains to, so both construction paths listen for selections.
            UserControlMessages.QuerySelectedMessage.Register(this, OnQuerySelected);
        }

        public SqlView(SqlViewModel viewModel) : this()
        {
            this.DataContext = viewModel;
            // The SQL text box is given the view model explicitly as well as the pane.
            this.txtSql.DataContext = viewModel;
        }

        #region Eventhandling
        public void OnQuerySelected(QuerySelectedPayload payload)
        {
            if (payload.QueryDefinition is DatabaseQueryDefinition)
            {
                // The pane is selected and enabled before the view model check. If DataContext is
                // not a SqlViewModel, the pane stays enabled, but the query is not passed on.
                this.IsSelected = true;
                this.IsEnabled = true;
                SqlViewModel vm = this.DataContext as SqlViewModel;
                if (vm == null)
                    return;
                // Only show this Style of the query ist an SQL Query
                vm.QueryDefinition = (DatabaseQueryDefinition)payload.QueryDefinition;
            }
            else
            {
                this.IsEnabled = false;
                return;
            }
        }
        #endregion
        public void Cleanup()
        {
            Messenger.Default.Unregister(this);
        }
    }
}
