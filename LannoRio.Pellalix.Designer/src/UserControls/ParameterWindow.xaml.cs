using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using Pellalix.Common.Collections;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Picks a query parameter of a click action and its value. The choice is among the
    /// parameters of the query of the filter with filterId that the action does not pass yet; a
    /// name can be typed too. With a selected parameter only its value is edited.
    /// </summary>
    public partial class ParameterWindow : Window
    {
        private Parameter _selected;

        public ParameterWindow(ObservableCollectionEx<Parameter> parameters, string filterId, Parameter selected = null)
        {
            InitializeComponent();
            _selected = selected;

            if (selected != null)
            {
                cboParameter.ItemsSource = new[] { selected };
                cboParameter.SelectedItem = selected;
                cboParameter.IsEnabled = false;
                tbDefaultValue.Text = selected.DefaultValue;
                return;
            }

            Filter filter = string.IsNullOrEmpty(filterId) ? null : (Application.Current as App).MainShell.CurrentProvider.GetFilter(filterId);
            if (filter != null && filter.Query != null)
            {
                cboParameter.ItemsSource = filter.Query.Parameters.Where(x => !parameters.Any(p => p.UniqueName == x.UniqueName)).ToList();
            }
        }

        /// <summary>
        /// The parameter with the value entered; a copy of the picked or selected one, or a new
        /// one with the typed name. Null until OK.
        /// </summary>
        public Parameter Parameter { get; private set; }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Parameter picked = cboParameter.SelectedItem as Parameter;
            if (picked == null && string.IsNullOrWhiteSpace(cboParameter.Text))
            {
                return;
            }
            Parameter = picked != null ? picked.Clone() : new Parameter { Caption = cboParameter.Text.Trim() };
            Parameter.DefaultValue = tbDefaultValue.Text;
            DialogResult = true;
        }
    }
}
