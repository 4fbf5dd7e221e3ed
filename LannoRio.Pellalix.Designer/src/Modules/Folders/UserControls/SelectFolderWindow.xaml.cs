using LannoRio.Pellalix.Designer.Modules.Folders;
using Pellalix.Common;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.Folders.UserControls
{
    /// <summary>
    /// Interaction logic for SelectFolderWindow.xaml. Shows the framework's folder tree; after OK,
    /// SelectedElement is the chosen folder, or the default folder of the element type when none
    /// was chosen.
    /// </summary>
    public partial class SelectFolderWindow : Window
    {
        private readonly FoldersViewModel _foldersViewModel;
        private readonly PellalixEntityType _entityType;

        public SelectFolderWindow(PellalixEntityType entityType)
        {
            InitializeComponent();
            _entityType = entityType;

            App app = Application.Current as App;
            _foldersViewModel = app.MainShell.SolutionBrowser != null ? app.MainShell.SolutionBrowser.FoldersViewModel : new FoldersViewModel(app.MainShell.CurrentProvider);
            if (_foldersViewModel.RootElements != null)
            {
                tvFolders.ItemsSource = _foldersViewModel.RootElements.OfType<PellalixFolder>().ToList();
            }
            if (app.MainShell.IsActive)
            {
                Owner = app.MainShell;
            }
        }

        public IPellalixBaseElement SelectedElement
        {
            get { return (tvFolders.SelectedItem as PellalixFolder) ?? _foldersViewModel.GetDefaultFolder(_entityType); }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
