using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LannoRio.Pellalix.Designer.CommonControls;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Query.Definition;
using Telerik.Windows.Controls;
using LannoRio.Pellalix.Engine.Messages;
using System.Data.Common;
using LannoRio.Pellalix.Designer.Common;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// Interaction logic for QueryBuilderView.xaml
    /// The QueryBuilderView control is used to build and edit queries.
    /// </summary>
    public partial class QueryBuilderView : RadPane
    {
        /// <summary>
        /// File name of the query definition
        /// </summary>
        public string FileName
        {
            get
            {
                // Returns an empty string, never null, when no QueryBuilderViewModel is attached.
                string result = string.Empty;
                if(DataContext  is QueryBuilderViewModel viewModel)
                {
                    result = viewModel.FileName;
                }
                return result;
            }
        }

        /// <summary>
        /// The QueryBuilderView control is used to build and edit queries.
        /// </summary>
        public QueryBuilderView()
        {
            InitializeComponent();
            // Floating is turned off so the query builder stays docked in the layout.
            this.CanFloat = false;
        }

        /// <summary>
        /// Initializes a new instance of the QueryBuilderView class with the specified view model.
        /// </summary>
        /// <param name="viewModel"></param>
        public QueryBuilderView(QueryBuilderViewModel viewModel) : this()
        {
            DataContext = viewModel;
            // Only the view-model constructor subscribes, so a view created without a model never
            // disposes anything on unload.
            Unloaded += QueryBuilderView_Unloaded;
            // Runs after DataContext is assigned, because Validate reads the view model from it
            // and returns early when there is none.
            Validate();
        }

        /// <summary>
        /// Event handler for when the QueryBuilderView control is unloaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QueryBuilderView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is QueryBuilderViewModel viewModel )
            {
                // Every unload disposes the model, so this view should not be reloaded with the
                // same DataContext afterwards.
                viewModel.Dispose();
                viewModel = null;
            }
        }

        /// <summary>
        /// Validates the query definition connection.
        /// If a connection is not found, it displays a user information dialog.
        /// </summary>
        private void Validate()
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            // New queries have no saved connection yet, so there is nothing to validate.
            if (viewModel.QueryDefinition.IsNew)
                return;

            // The provider is static and shared, so it has to be set to this model's provider
            // right before each connection check.
            ElementValidator.Provider = viewModel.FrameworkDbProvider;
            if (!ElementValidator.ValidateQueryConnection(viewModel.QueryDefinition.ConnectionID))
            {
                new UserInfoDialog(ElementValidator.ValidationMesage, "Missing query connection", UserDialogTypes.UserInformation);
            }
        }

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClosePane.Send(this);
        }
    }
}
