/*
 * Edits the parameter list of the click action in the DataContext. Add and double-click open a
 * ParameterWindow owned by the main shell, seeded with the action's existing parameters and its
 * ActionArgument read as a string. Add appends the dialog's parameter on OK. Remove deletes the
 * parameter held in SelectedParameter. Double-click copies back only the edited default value.
 */
namespace LannoRio.Pellalix.Designer.UserControls;

using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// Interaction logic for ClickActionQueryParameters.xaml
/// </summary>
public partial class ClickActionQueryParameters : UserControl
{
    /// <summary>
    /// Holds the parameter the add, remove and edit handlers act on. The remove and edit handlers
    /// do nothing while it is null.
    /// </summary>
    public static readonly DependencyProperty SelectedParameterProperty =
        DependencyProperty.Register(nameof(SelectedParameter), typeof(Parameter), typeof(ClickActionQueryParameters));
    public Parameter SelectedParameter
    {
        get => (Parameter)GetValue(SelectedParameterProperty);
        set => SetValue(SelectedParameterProperty, value);
    }

    public ClickActionQueryParameters()
    {
        InitializeComponent();
    }

    private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // ActionArgument is passed to the dialog as a filter id; when it is not a string, null is
        // passed.
        var filterid = (this.DataContext as ReportClickAction).ActionArgument as string;

        UIServices.SetBusyState();
        // The full parameter collection goes to the dialog along with the filter id. The new
        // parameter is added only when the dialog returns true.
        var parms = new ParameterWindow((this.DataContext as ReportClickAction).Parameters, filterid);
        parms.Owner = (Application.Current as App).MainShell;
        if (parms.ShowDialog() == true)
        {
            (this.DataContext as ReportClickAction).Parameters.Add(parms.Parameter);
        }
    }

    private void imgRemove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (SelectedParameter != null)
        {
            (this.DataContext as ReportClickAction).Parameters.Remove(SelectedParameter);
        }
    }

    private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (SelectedParameter != null)
        {
            var filterid = (this.DataContext as ReportClickAction).ActionArgument as string;

            UIServices.SetBusyState();
            // Passing SelectedParameter opens the dialog on that existing parameter.
            var parms = new ParameterWindow((this.DataContext as ReportClickAction).Parameters, filterid, SelectedParameter);
            parms.Owner = (Application.Current as App).MainShell;
            if (parms.ShowDialog() == true)
            {
                // Only DefaultValue is copied onto the selected parameter; any other property of
                // the dialog's parameter is not transferred to the list.
                SelectedParameter.DefaultValue = parms.Parameter.DefaultValue;
            }
        }
    }
}
