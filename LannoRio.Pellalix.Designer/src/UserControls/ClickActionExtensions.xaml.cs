namespace LannoRio.Pellalix.Designer.UserControls;

using System.Windows.Controls;

/// <summary>
/// Interaction logic for ClickActionExtensions.xaml
/// </summary>
public partial class ClickActionExtensions : UserControl
{
    /// <summary>
    /// The layout and bindings for this panel live in the XAML.
    /// </summary>
    public ClickActionExtensions()
    {
        InitializeComponent();
    }
}
