/*
 * A WPF TextBox that can refuse dropped content and that tells an attached
 * SelectionHighlightAdorner when to redraw and whether to hide its highlight. Focus and selection
 * changes clear the suppression flag and invalidate the adorner. A change to FontFamily or
 * FontSize sets the flag, so the adorner can skip drawing after a font change. The adorner is
 * assigned from outside, and while it is null none of this runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LannoRio.Pellalix.Designer.Common
{
    public class FindAndReplaceSupportingTextBox : System.Windows.Controls.TextBox
    {
        public bool DisableDrop
        {
            get { return (bool)GetValue(DisableDropProperty); }
            set { SetValue(DisableDropProperty, value); }
        }

        /// <summary>
        /// Marking the drag event handled and skipping the base call keeps dropped data out of the
        /// text whenever DisableDrop is true.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            if (DisableDrop)
            {
                e.Handled = true;
                return;
            }
            base.OnDrop(e);
        }

        // Using a DependencyProperty as the backing store for DisableDrop.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DisableDropProperty =
            DependencyProperty.Register("DisableDrop", typeof(bool), typeof(FindAndReplaceSupportingTextBox), new PropertyMetadata(false));


        public SelectionHighlightAdorner SelectionHighlightAdorner
        {
            get;
            set;
        }

        public bool ShouldSuppressSelectionHighlightAdorner
        {
            get;
            private set;
        }

        /// <summary>
        /// Shared by both focus handlers and the selection handler: it lifts any suppression and
        /// asks the adorner, if one is attached, to draw again.
        /// </summary>
        private void UpdateSelectionHighlightAdorner()
        {
            this.ShouldSuppressSelectionHighlightAdorner = false;

            if (this.SelectionHighlightAdorner != null)
            {
                this.SelectionHighlightAdorner.InvalidateVisual();
            }
        }

        /// <summary>
        /// Once an adorner is attached, every dependency property change passes through here. A
        /// font family or size change sets suppression to true, and any other property resets it to
        /// false. Suppression therefore holds only until the next other property change, focus
        /// change or selection change.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (this.SelectionHighlightAdorner != null)
            {
                switch (e.Property.Name)
                {
                    case "FontFamily":
                        this.ShouldSuppressSelectionHighlightAdorner = true;
                        break;
                    case "FontSize":
                        this.ShouldSuppressSelectionHighlightAdorner = true;
                        break;
                    default:
                        this.ShouldSuppressSelectionHighlightAdorner = false;
                        break;
                }

                this.SelectionHighlightAdorner.InvalidateVisual();
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            this.UpdateSelectionHighlightAdorner();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            this.UpdateSelectionHighlightAdorner();
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            this.UpdateSelectionHighlightAdorner();
            // Marking the routed SelectionChanged event handled keeps it from bubbling further up
            // to handlers on ancestor elements.
            e.Handled = true;
        }
    }
}
