/*
 * A docked pane that shows a DAX query and reacts to each QuerySelectedMessage. A
 * DaxQueryDefinition payload selects and enables the pane and is passed to its DaxViewModel. Any
 * other definition type disables the pane. Cleanup unregisters the instance from
 * Messenger.Default.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Engine.Messages;
using UserControlMessages = LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Query;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State;

using System.Windows;

using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder
{
    /// <summary>
    /// Interaction logic for DaxView.xaml
    /// </summary>
    public partial class DaxView : RadPane, ICleanup
    {
        #region Ctor.

        public DaxView()
        {
            InitializeComponent();

            // The registration is made in the parameterless constructor, so the view-model
            // constructor, which chains to it, also listens for query selection from construction
            // onward.
            UserControlMessages.QuerySelectedMessage.Register(this, OnQuerySelected);
                    
        }

        public DaxView(DaxViewModel viewModel) : this()
        {
            DataContext = viewModel;
            txtDax.DataContext = viewModel;
        }

        #endregion

        #region Message Handlers

        public void OnQuerySelected(QuerySelectedPayload payload)
        {
            if (payload.QueryDefinition is DaxQueryDefinition)
            {
                this.IsSelected = true;
                this.IsEnabled = true;
                DaxViewModel viewModel = DataContext as DaxViewModel;
                // When the pane was built without a DaxViewModel, it still becomes selected and
                // enabled, but the definition is dropped.
                if (viewModel == null)
                    return;

                viewModel.QueryDefinition = (DaxQueryDefinition)payload.QueryDefinition;
                
              
                
            }
            else
            {
                // For a non-DAX definition, only IsEnabled changes; IsSelected and the view
                // model's current definition stay as they were.
                this.IsEnabled = false;
            }
        }

        #endregion Message Handlers

        #region ICleanup Interface

        public void Cleanup()
        {
            Messenger.Default.Unregister(this);
        }

        #endregion
    }
}
