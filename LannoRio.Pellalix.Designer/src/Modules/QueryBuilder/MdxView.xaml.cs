using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Query.Definition;
using System.Windows;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// Interaction logic for MDXView.xaml
    /// The MdxView control is used to display and edit MDX queries.
    /// </summary>
    public partial class MdxView : RadPane, ICleanup
    {
        /// <summary>
        /// The MdxView control is used to display and edit MDX queries.
        /// </summary>
        public MdxView()
        {
            InitializeComponent();
            // Registered before any view model is attached, so selections that arrive early still
            // toggle the pane's state.
            QuerySelectedMessage.Register(this, OnQuerySelected);
        }

        /// <summary>
        /// Initializes a new instance of the MdxView class with the specified view model.
        /// </summary>
        /// <param name="viewModel"></param>
        public MdxView(MdxViewModel viewModel) : this()
        {
            DataContext = viewModel;
            // The text box gets the same model explicitly as well as through the inherited
            // DataContext.
            txtMdx.DataContext = viewModel;
        }

        /// <summary>
        /// Event handler for the QuerySelectedMessage.
        /// It sets the pane selected and enabled if the query definition is a QueryDefinition.
        /// </summary>
        /// <param name="payload"></param>
        public void OnQuerySelected(QuerySelectedPayload payload)
        {
            if (payload.QueryDefinition is QueryDefinition)
            {
                IsSelected = true;
                IsEnabled = true;
                // The pane is selected and enabled even when no MdxViewModel is attached; only the
                // query hand-off is skipped.
                if (DataContext is not MdxViewModel viewModel)
                    return;
                viewModel.QueryDefinition = (QueryDefinition)payload.QueryDefinition;
            }
            else
            {
                // Selection is left as it is; a non-matching query only disables the pane, so it
                // stays visible but read-only.
                IsEnabled = false;
            }
        }

        /// <summary>
        /// Cleanup method for the MdxView control.
        /// Unregister messages.
        /// </summary>
        public void Cleanup()
        {
            // Removes every message registration held by this pane, including the
            // QuerySelectedMessage subscription made in the constructor.
            Messenger.Default.Unregister(this);
        }
    }
}
