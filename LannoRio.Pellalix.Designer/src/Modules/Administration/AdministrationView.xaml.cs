/*
 * Code-behind of the administration pane: it sets the given AdministrationViewModel as
 * DataContext, fills two grid columns with enum choices, and passes image clicks on to the view
 * model or the shell. Each handler reads the view model from DataContext again and does nothing
 * when it is not an AdministrationViewModel.
 */
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using InputType = LannoRio.Pellalix.Engine.ReportDefinition.Presenters.InputType;

namespace LannoRio.Pellalix.Designer.Modules.Administration
{
    /// <summary>
    /// Interaction logic for AdministrationView.xaml: one tab for each kind of framework-wide
    /// setting. The hosted controls share the pane's AdministrationViewModel; the shell selects a
    /// tab when it opens the pane for one of them.
    /// </summary>
    public partial class AdministrationView : RadPane
    {
        public AdministrationView(AdministrationViewModel vm)
        {
            InitializeComponent();

            this.DataContext = vm;
            // Both columns offer every value of their enum, so their choices follow the enum
            // definitions.
            colInputType.ItemsSource = Enum.GetValues(typeof(InputType));
            colInputDatatype.ItemsSource = Enum.GetValues(typeof(InputDatatype));
        }

        private void imgAddInputDefinition_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AdministrationViewModel vm = this.DataContext as AdministrationViewModel;
            if (vm == null)
                return;

            vm.AddInputDefinition();
        }

        private void imgRemoveInputDefinition_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AdministrationViewModel vm = this.DataContext as AdministrationViewModel;
            if (vm == null)
                return;

            // DeleteInputDefinition ignores null, so nothing happens without a selection; a saved
            // definition is only marked here and is deleted by the next Save.
            vm.DeleteInputDefinition(vm.SelectedInputDefinition);
        }

        private void imgInputDefinitionUsage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AdministrationViewModel vm = this.DataContext as AdministrationViewModel;
            if (vm == null)
                return;

            // With no selection the window gets a null ID; Show keeps it modeless, owned by the
            // pane's window.
            new LannoRio.Pellalix.Designer.UserControls.InputDefinitionUsageWindow(vm.SelectedInputDefinition?.InputID) { Owner = Window.GetWindow(this) }.Show();
        }

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClosePane.Send(this);
        }
    }
}
