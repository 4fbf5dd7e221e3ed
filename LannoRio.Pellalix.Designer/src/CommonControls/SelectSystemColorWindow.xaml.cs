using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Providers.Database;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for SelectSystemColorWindow.xaml. Lists the provider's system colors; OK
    /// needs a selection, so after a true result SelectedColor is set.
    /// </summary>
    public partial class SelectSystemColorWindow : Window
    {
        public SelectSystemColorWindow(FrameworkDbProvider provider)
        {
            InitializeComponent();
            this.lbSystemColors.ItemsSource = provider.GetSystemColors().OrderBy(x => x.ColorID).ToList();
        }

        public SystemColor SelectedColor
        {
            get { return this.lbSystemColors.SelectedItem as SystemColor; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedColor == null)
                return;
            this.DialogResult = true;
        }
    }
}
