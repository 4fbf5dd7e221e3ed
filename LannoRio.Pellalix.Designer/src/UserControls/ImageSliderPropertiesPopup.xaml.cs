/*
 * Edits the popup settings of an image slider presenter held as the DataContext. It fills the
 * image size choices and sets the popup width or height to Auto when the matching check box is
 * checked.
 */
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ImageSliderPropertiesPopup.xaml
    /// </summary>
    public partial class ImageSliderPropertiesPopup : UserControl
    {
        public ImageSliderPropertiesPopup()
        {
            InitializeComponent();
            this.cboImageSize.ItemsSource = Utilities.EnumToList<ImageSize>();
        }

        private void CheckBox_Checked_AutoWidth(object sender, RoutedEventArgs e)
        {
            var lds = this.DataContext as ImageSliderPresenter;
            if (lds != null)
            {
                // Only the popup size changes here; unlike the layout control, no alignment is
                // set.
                lds.PopUpWidth = "Auto";
            }
        }

        private void CheckBox_Checked_AutoHeight(object sender, RoutedEventArgs e)
        {
            var lds = this.DataContext as ImageSliderPresenter;
            if (lds != null)
            {
                lds.PopUpHeight = "Auto";
            }
        }
    }
}
