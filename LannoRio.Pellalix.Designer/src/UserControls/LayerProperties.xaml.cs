/*
 * Code-behind that only loads the control's XAML-defined content in its constructor.
 */
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    public partial class LayerProperties : UserControl
    {
        public LayerProperties()
        {
            InitializeComponent();
        }
    }
}
