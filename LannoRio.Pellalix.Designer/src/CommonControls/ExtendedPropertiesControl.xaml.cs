using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for ExtendedPropertiesControl.xaml. Adds, edits and removes the
    /// ExtendedProperties (name/value pairs) of the element in its DataContext.
    /// </summary>
    public partial class ExtendedPropertiesControl : UserControl
    {
        public ExtendedPropertiesControl()
        {
            InitializeComponent();
        }
    }
}
