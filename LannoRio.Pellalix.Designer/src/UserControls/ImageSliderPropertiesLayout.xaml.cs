/*
 * Edits the layout settings of an image slider presenter held as the DataContext. It fills the
 * alignment combo boxes with enum names, and when an auto size box is checked it sets that size to
 * Auto and the alignment on the same axis to Stretch.
 */
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ImageSliderPropertiesLayout.xaml
    /// </summary>
    public partial class ImageSliderPropertiesLayout : UserControl
    {
        public ImageSliderPropertiesLayout()
        {
            InitializeComponent();

            // The presenter stores alignments as strings, so these lists hold enum names rather
            // than enum values.
            this.cboHorizontalAlignment.ItemsSource = Utilities.EnumToStringList<HorizontalAlignment>();
            this.cboVerticalAlignment.ItemsSource = Utilities.EnumToStringList<VerticalAlignment>();
        }

        #region Dimensions

        private void CheckBox_Checked_AutoWidth(object sender, RoutedEventArgs e)
        {
            var lds = this.DataContext as ImageSliderPresenter;
            if (lds != null)
            {
                // Auto width is paired with horizontal stretch.
                lds.Width = "Auto";
                lds.HorizontalAlignment = HorizontalAlignment.Stretch.ToString();
            }
        }

        private void CheckBox_Checked_AutoHeight(object sender, RoutedEventArgs e)
        {
            var lds = this.DataContext as ImageSliderPresenter;
            if (lds != null)
            {
                lds.Height = "Auto";
                lds.VerticalAlignment = VerticalAlignment.Stretch.ToString();
            }
        }
        #endregion

    }
}
