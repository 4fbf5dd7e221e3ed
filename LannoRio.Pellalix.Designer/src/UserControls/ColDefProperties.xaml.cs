/*
 * Fills the cboTypes combo box with ReportGridLengthType values from an enum-to-list helper,
 * leaving out Picture.
 */
using Pellalix.Common.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ColDefProperties.xaml
    /// </summary>
    public partial class ColDefProperties : UserControl
    {
        public ColDefProperties()
        {
            InitializeComponent();
            var src = Utilities.EnumToList<global::Pellalix.Common.ReportGridLengthType>();
            // Removing Picture before ItemsSource is assigned keeps it out of the choices the
            // combo box shows.
            src.Remove(global::Pellalix.Common.ReportGridLengthType.Picture);
            cboTypes.ItemsSource = src;
        }
    }
}
