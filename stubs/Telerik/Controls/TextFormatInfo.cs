// Stand-in for Telerik UI for WPF, which no package registry serves: the text format that XAML
// sets on a RadNumericUpDown.
namespace Telerik.Windows.Controls
{
    public class TextFormatInfo
    {
        public string DecimalSeparator { get; set; }
        public string NaNSymbol { get; set; }
        public string NaNText { get; set; }
        public string NegativeInfinitySymbol { get; set; }
        public string NegativeSign { get; set; }
        public string PercentSymbol { get; set; }
        public string PositiveInfinitySymbol { get; set; }
        public string PositiveSign { get; set; }
        public string NumberGroupSeparator { get; set; }
    }
}
