/*
 * User control wrapping a text box with an in-place find panel. Ctrl+F toggles the panel. Typing a
 * keyphrase turns it into a case-insensitive regular expression and stores its matches, and
 * DoSearch selects the match chosen by the occurrence counter. Enter or F3 advances the counter,
 * and showing the keyphrase box starts again at the first match. Hiding it returns focus to the
 * text box with an empty selection.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for SearchableTextBox.xaml
    /// </summary>
    public partial class SearchableTextBox : UserControl
    {
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(SearchableTextBox),
                                                                        new PropertyMetadata(string.Empty));

        /// <summary>
        /// Counts Enter and F3 presses since the keyphrase box last became visible. DoSearch wraps
        /// it over the match count.
        /// </summary>
        private int _occurrence;
        /// <summary>
        /// Holds the matches for the last keyphrase that parsed as a pattern. A keyphrase that
        /// fails to parse leaves the previous matches here.
        /// </summary>
        private MatchCollection _matches;

        public SearchableTextBox()
        {
            this.InitializeComponent();
            this.TextBox1.ContextMenu = null;
        }

        public string SelectedText
        {
            get { return this.TextBox1.SelectedText; }
        }

        public bool CanUndo
        {
            get { return this.TextBox1.CanUndo; }
        }

        private void TextBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (this.SearchPanel.Visibility != Visibility.Visible)
                    {
                        this.SearchPanel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.SearchPanel.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.SearchPanel.Visibility = Visibility.Collapsed;
        }

        private void SearchKeyphrase_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.SearchKeyphrase.Text))
            {
                try
                {
                    // The keyphrase becomes a regular expression inside one group. Only '[' is
                    // escaped, so other metacharacters such as . or * keep their pattern meaning.
                    string pattern = $"({this.SearchKeyphrase.Text})";
                    pattern = pattern.Replace("[", "\\[");
                    this._matches = Regex.Matches(this.TextBox1.Text, pattern, RegexOptions.IgnoreCase);
                }
                catch (System.ArgumentException)
                {
                }
                // DoSearch runs even after a parse failure and selects from whatever matches are
                // already stored.
                this.DoSearch();
            }
            else
            {
                this.TextBox1.Select(0, 0);
            }
        }

        private void DoSearch()
        {
            if (this._matches != null && this._matches.Count > 0)
            {
                // The index wraps around. With 3 matches and a count of 4, index 1, the second
                // match, is selected.
                int index = this._occurrence % this._matches.Count;
                Match match = this._matches[index];
                // The selection length is the keyphrase's character count, not the length of the
                // matched text.
                int length = this.SearchKeyphrase.Text.Length;
                this.TextBox1.Select(match.Index, length);
            }
            else
            {
                this.TextBox1.Select(0, 0);
            }
        }

        private void SearchKeyphrase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming visible starts the count over at the first match for the current keyphrase.
            if ((bool)(e.NewValue))
            {
                this.SearchKeyphrase.Focusable = true;
                Keyboard.Focus(this.SearchKeyphrase);
                this._occurrence = 0;
                this.DoSearch();
            }
            else
            {
                this.TextBox1.Focusable = true;
                Keyboard.Focus(this.TextBox1);
                this.TextBox1.Select(0, 0);
            }
        }

        private void SearchKeyphrase_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.F3)
            {
                this._occurrence++;
                this.DoSearch();
            }
        }
    }
}
