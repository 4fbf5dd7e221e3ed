/*
 * Text block that puts a yellow background behind each non-overlapping, case-insensitive
 * occurrence of SearchText in its Text. The work runs only when SearchText changes. The inlines
 * are rebuilt from the text read at that moment, so a later change of Text is not highlighted
 * until SearchText changes again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    public class SearchHighlightTextBlock : TextBlock
    {
        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register("SearchText", typeof(string), typeof(SearchHighlightTextBlock), new FrameworkPropertyMetadata(null, OnDataChanged));

        private static void OnDataChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            TextBlock tb = (TextBlock)source;
            string currentText = tb.Text;
            string searchThis = (string)e.NewValue;

            // A blank text or search string returns before the inlines are cleared, so the
            // previous highlights stay visible.
            if (string.IsNullOrWhiteSpace(currentText) || string.IsNullOrWhiteSpace(searchThis))
                return;

            tb.Inlines.Clear();

            int idx = 0;
            do
            {
                // Matching compares upper-cased copies, but the substrings are cut from the
                // original text, so each highlighted run keeps its own casing.
                idx = currentText.ToUpper().IndexOf(searchThis.ToUpper());
                if (idx > -1)
                {
                    string left = currentText.Substring(0, idx);
                    string highlight = currentText.Substring(idx, searchThis.Length);
                    // Scanning continues on the remainder. With Text "Abcabc" and SearchText "bc",
                    // the runs are A, bc, a, bc and then an empty trailing run.
                    currentText = currentText.Substring(idx + searchThis.Length, currentText.Length - (idx + searchThis.Length));
                    Run run = new Run();
                    run.Text = left;
                    tb.Inlines.Add(run);
                    run = new Run();
                    run.Background = Brushes.Yellow;
                    run.Text = highlight;
                    tb.Inlines.Add(run);
                }
            } while (idx != -1);
            Run run20 = new Run();
            run20.Text = currentText;
            tb.Inlines.Add(run20);
        }
    }
}
