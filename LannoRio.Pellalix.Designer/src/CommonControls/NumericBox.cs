using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// A text box that accepts digits only.
    /// </summary>
    public class NumericBox : TextBox
    {
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !e.Text.All(char.IsDigit);
            base.OnPreviewTextInput(e);
        }
    }
}
