using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
  /// <summary>
  /// Interaction logic for InputPropertiesExtensions.xaml
  /// </summary>
  public partial class InputPropertiesExtensions : UserControl
  {
    /// <summary>
    /// Only loads the XAML; this control has no logic of its own in code.
    /// </summary>
    public InputPropertiesExtensions()
    {
      InitializeComponent();
    }
  }
}
