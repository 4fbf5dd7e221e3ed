using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for FilterCustomizer.xaml. Its DataContext is a filter of a template; the
    /// combo box offers the current framework's filters to use in its place (SelectedValue is the
    /// filter ID).
    /// </summary>
    public partial class FilterCustomizer : UserControl
    {
        public FilterCustomizer()
        {
            InitializeComponent();
        }

        public bool ReadOnly
        {
            get { return !this.cboFilters.IsEnabled; }
            set { this.cboFilters.IsEnabled = !value; }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.cboFilters.ItemsSource = (Application.Current as App).MainShell.CurrentProvider.GetFilters().OrderBy(x => x.Name).ToList();
        }
    }
}
