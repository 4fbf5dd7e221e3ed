/*
 * Preview panel whose refresh image runs the filter query again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoRio.Pellalix.Designer.Modules.FilterBuilder;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for FilterPropertiesPreviewData.xaml
    /// </summary>
    public partial class FilterPropertiesPreviewData : System.Windows.Controls.UserControl
    {
        public FilterPropertiesPreviewData()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PreviewMouseDown tunnels, so a press with any mouse button on the image refreshes. It
        /// does nothing without a FilterBuilderViewModel in DataContext.
        /// </summary>
        private void ImgRefresh_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var viewModel = this.DataContext as FilterBuilderViewModel;
            if (viewModel != null)
            {
                viewModel.ExecuteQuery();
            }
        }
    }
}
