using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ReportContainerBackgroundImageProperties.xaml
    /// </summary>
    public partial class ReportContainerBackgroundImageProperties : UserControl
    {
        /// <summary>
        /// The check box shows whether the container, the DataContext, has a background image.
        /// </summary>
        public ReportContainerBackgroundImageProperties()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) => cbBackgroundImage.IsChecked = (DataContext as ReportContainer)?.BackgroundImage != null;
        }

        /// <summary>
        /// Handles both Checked and Unchecked: checking gives the container a background image to
        /// set, or keeps the one it has; unchecking drops it.
        /// </summary>
        private void cbBackgroundImage_Checked(object sender, RoutedEventArgs e)
        {
            ReportContainer container = DataContext as ReportContainer;
            if (container != null)
            {
                container.BackgroundImage = cbBackgroundImage.IsChecked == true ? container.BackgroundImage ?? new ReportGraphic() : null;
            }
        }
    }
}
