/*
 * Declares a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls;

public partial class DaxDefinitionColumnPropertyControl : UserControl
{
    public DaxDefinitionColumnPropertyControl()
    {
        this.InitializeComponent();
    }
}
