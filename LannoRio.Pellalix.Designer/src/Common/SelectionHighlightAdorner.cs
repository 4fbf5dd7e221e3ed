using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace LannoRio.Pellalix.Designer.Common
{
    /// <summary>
    /// Keeps the selection of a FindAndReplaceSupportingTextBox visible while the box has no
    /// keyboard focus, e.g. while the find-and-replace window is active. The box redraws it on
    /// focus, selection and property changes.
    /// </summary>
    public class SelectionHighlightAdorner : Adorner
    {
        private readonly FindAndReplaceSupportingTextBox _textBox;

        public SelectionHighlightAdorner(FindAndReplaceSupportingTextBox textBox)
            : base(textBox)
        {
            _textBox = textBox;
            _textBox.SelectionHighlightAdorner = this;
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_textBox.IsKeyboardFocused || _textBox.ShouldSuppressSelectionHighlightAdorner || _textBox.SelectionLength == 0)
                return;

            Brush brush = new SolidColorBrush(SystemColors.HighlightColor) { Opacity = 0.4 };
            int end = _textBox.SelectionStart + _textBox.SelectionLength;
            for (int i = _textBox.SelectionStart; i < end; i++)
            {
                // One rectangle per character, from its leading to its trailing edge.
                Rect leading = _textBox.GetRectFromCharacterIndex(i);
                Rect trailing = _textBox.GetRectFromCharacterIndex(i, true);
                if (leading.IsEmpty || trailing.IsEmpty)
                    continue;
                drawingContext.DrawRectangle(brush, null, new Rect(leading.TopLeft, trailing.BottomRight));
            }
        }
    }
}
