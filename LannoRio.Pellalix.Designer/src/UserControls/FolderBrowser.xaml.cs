using Pellalix.Common;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for FolderBrowser.xaml: the tree of the Folders of its DataContext (each
    /// folder with its sub-folders). The folder clicked last is SelectedFolder, which binds two-way
    /// by default.
    /// </summary>
    public partial class FolderBrowser : UserControl
    {
        public static readonly DependencyProperty SelectedFolderProperty = DependencyProperty.Register("SelectedFolder", typeof(PellalixFolder), typeof(FolderBrowser),
                                                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public PellalixFolder SelectedFolder
        {
            get { return (PellalixFolder)GetValue(SelectedFolderProperty); }
            set { SetValue(SelectedFolderProperty, value); }
        }

        public FolderBrowser()
        {
            InitializeComponent();
        }

        private void tvFolders_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedFolder = e.NewValue as PellalixFolder;
        }
    }
}
