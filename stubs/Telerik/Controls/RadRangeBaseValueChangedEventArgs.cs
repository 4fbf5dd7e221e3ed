// Stand-in for Telerik UI for WPF, which no package registry serves: the arguments of
// RadNumericUpDown.ValueChanged.
namespace Telerik.Windows.Controls
{
    public delegate void RadRangeBaseValueChangedEventHandler(object sender, RadRangeBaseValueChangedEventArgs e);

    public class RadRangeBaseValueChangedEventArgs : EventArgs
    {
        public RadRangeBaseValueChangedEventArgs(double? oldValue, double? newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public double? OldValue { get; private set; }
        public double? NewValue { get; private set; }
    }
}
