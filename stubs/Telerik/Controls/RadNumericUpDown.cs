// Stand-in for Telerik UI for WPF, which no package registry serves: a numeric up-down box, here
// a text box that holds a number.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A text box whose number is Value. The typed text becomes Value when the box loses focus or
    /// Enter is pressed (empty text is null, text that is no number is replaced by the last
    /// Value); the Up and Down keys add or take one. Value never goes below Minimum. With
    /// NumberDecimalDigits set, the number is shown with that many decimals and the culture's
    /// group separator, or NumberGroupSeparator where that is set.
    /// </summary>
    public class RadNumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(RadNumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(RadNumericUpDown), new PropertyMetadata(double.MinValue, OnMinimumChanged));

        public event RadRangeBaseValueChangedEventHandler ValueChanged;

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// -1, the default, shows the number as the culture writes it.
        /// </summary>
        public int NumberDecimalDigits { get; set; } = -1;

        public string NumberGroupSeparator { get; set; }

        /// <summary>
        /// Kept as given; the shown text follows NumberDecimalDigits and NumberGroupSeparator.
        /// </summary>
        public TextFormatInfo TextFormatInfo { get; set; }

        /// <summary>
        /// The text shown in the box.
        /// </summary>
        public string ContentText
        {
            get { return Text; }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            CommitText();
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    CommitText();
                    break;
                case Key.Up:
                case Key.Down:
                    CommitText();
                    Value = (Value ?? 0) + (e.Key == Key.Up ? 1 : -1);
                    e.Handled = true;
                    break;
            }

            base.OnPreviewKeyDown(e);
        }

        private void CommitText()
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                Value = null;
            }
            else if (double.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out double number))
            {
                Value = number;
            }

            Text = Format(Value);
        }

        private string Format(double? value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (NumberDecimalDigits < 0)
            {
                return value.Value.ToString(CultureInfo.CurrentCulture);
            }

            var format = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
            format.NumberDecimalDigits = NumberDecimalDigits;
            if (NumberGroupSeparator != null)
            {
                format.NumberGroupSeparator = NumberGroupSeparator;
            }

            return value.Value.ToString("N", format);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var upDown = (RadNumericUpDown)d;
            upDown.Text = upDown.Format((double?)e.NewValue);
            upDown.ValueChanged?.Invoke(upDown, new RadRangeBaseValueChangedEventArgs((double?)e.OldValue, (double?)e.NewValue));
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            double minimum = ((RadNumericUpDown)d).Minimum;
            return value is double number && number < minimum ? minimum : value;
        }

        private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }
    }
}
