/*
 * Adds and removes global variables through the AdministrationViewModel held in the DataContext.
 * Adding asks for an ID in a modal text window and hands the model a new variable flagged as new;
 * removing deletes the variable the model has selected. Both handlers return early when the
 * DataContext is not an AdministrationViewModel.
 */
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.General;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.Modules.Administration
{
    /// <summary>
    /// Interaction logic for GlobalVariablesControl.xaml
    /// </summary>
    public partial class GlobalVariablesControl : UserControl
    {
        public GlobalVariablesControl()
        {
            InitializeComponent();

            DataContextChanged += GlobalVariablesControl_DataContextChanged;
        }

        void GlobalVariablesControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void imgAddVariable_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AdministrationViewModel model = this.DataContext as AdministrationViewModel;
            if (model == null)
                return;
            else
            {
                //Get the name of the variable to add
                EnterTextWindow enterVariableIDWin = new EnterTextWindow("Enter variable ID", "Enter the ID for the global variable.");
                // A false result, as when the window is closed without confirming, leaves the
                // model unchanged.
                if (enterVariableIDWin.ShowDialog() == false)
                    return;
                else
                {
                    // The text typed into the window becomes the variable's ID.
                    GlobalVariable variable = new GlobalVariable(enterVariableIDWin.EnteredText);
                    variable.IsNew = true;
                    model.AddGlobalVariable(variable);
                }
            }
        }

        private void imgRemoveVariable_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AdministrationViewModel model = this.DataContext as AdministrationViewModel;
            // Removal takes the model's SelectedVariable, not the list view's selected item, so
            // the two must be kept in step.
            if (model == null)
                return;
            else
                model.DeleteGlobalVariable(model.SelectedVariable);
        }

        private void lvGlobalVariables_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
