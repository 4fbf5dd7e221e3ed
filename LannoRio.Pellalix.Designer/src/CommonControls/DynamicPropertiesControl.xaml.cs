using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for DynamicPropertiesControl.xaml. Edits the values of the DynamicProperties
    /// (Name, Caption, Value) of the presenter in its DataContext.
    /// </summary>
    public partial class DynamicPropertiesControl : UserControl
    {
        public DynamicPropertiesControl()
        {
            InitializeComponent();
        }
    }
}
