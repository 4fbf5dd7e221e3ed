/*
 * Declares a WPF user control whose constructor just loads its XAML markup and adds no logic.
 */
using System.Windows.Controls;

#nullable disable
namespace LannoRio.Pellalix.Designer.UserControls;

public partial class DaxDefinitionColumnsPropertyControl : UserControl
{
    public DaxDefinitionColumnsPropertyControl()
    {
        this.InitializeComponent();
    }
}
