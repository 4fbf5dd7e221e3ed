using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.Administration
{
    /// <summary>
    /// Interaction logic for ImageViewer.xaml
    /// </summary>
    public partial class ImageViewer : Window
    {
        /// <summary>
        /// Shows the image held in DataContext at its natural size.
        /// </summary>
        public ImageViewer()
        {
            InitializeComponent();
        }
    }
}
