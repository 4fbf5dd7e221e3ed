/*
 * A find and replace dialog that works on the FindAndReplaceSupportingTextBox assigned to its
 * TextBox property, using the search text, replacement text and match case box from its XAML. Find
 * next searches forward from the caret, wraps once to the start, and selects the hit. Replace
 * swaps the current selection for the replacement and then finds the next hit. Replace all
 * rewrites the whole text, and the members variant also passes the strings to the
 * QueryBuilderViewModel when one was given. Every button does nothing until TextBox is set, and
 * LastFoundPos is the only state kept between clicks.
 */
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder;
using System;
using System.Text.RegularExpressions;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Common
{
    public partial class FindAndReplaceWindow : Window
    {
        public static readonly DependencyProperty QueryBuilderViewModelProperty = DependencyProperty.
            Register("QueryBuilderViewModel", typeof(QueryBuilderViewModel), typeof(FindAndReplaceWindow), new PropertyMetadata(null));

        public QueryBuilderViewModel QueryBuilderViewModel
        {
            get { return (QueryBuilderViewModel)GetValue(QueryBuilderViewModelProperty); }
            set { SetValue(QueryBuilderViewModelProperty, value); }
        }


        public FindAndReplaceWindow(string initialText = null, QueryBuilderViewModel queryBuilderViewModel = null)
        {
            this.InitializeComponent();

            if (initialText != null)
            {
                tbFindWhat.Text = initialText;
            }
            QueryBuilderViewModel = queryBuilderViewModel;
        }

        public LannoRio.Pellalix.Designer.Common.FindAndReplaceSupportingTextBox TextBox { get; set; }

        public string FindWhat
        {
            get
            {
                return tbFindWhat.Text;
            }
        }

        public string ReplaceWith
        {
            get
            {
                return tbReplaceWith.Text;
            }
        }

        /// <summary>
        /// Stays -1 until the first hit. After that, CurrentPosition starts one past the selection
        /// so the same match is not found again.
        /// </summary>
        private int LastFoundPos = -1;

        /// <summary>
        /// Example: with text "abcabc" and search "abc", the first search starts at caret 0 and
        /// finds 0. The next search starts at Math.Min(0 + 1, 6) = 1 and finds 3. Math.Min keeps
        /// the start index no larger than Text.Length, which IndexOf accepts.
        /// </summary>
        public int CurrentPosition
        {
            get
            {
                if (this.LastFoundPos >= 0)
                {
                    return Math.Min(TextBox.SelectionStart + 1, TextBox.Text.Length);
                }
                return TextBox.SelectionStart;
            }
        }

        private void btnFindNext_Click(object sender, RoutedEventArgs e)
        {
            if (this.TextBox == null)
            {
                return;
            }

            if (String.IsNullOrEmpty(this.FindWhat))
            {
                return;
            }

            int found = 0;
            // IsChecked is a bool?, so a null state falls to the case-sensitive branch.
            if (cbMatchCase.IsChecked == false)
            {
                found = TextBox.Text.ToLower().IndexOf(this.FindWhat.ToLower(), this.CurrentPosition);
            }
            else
            {
                found = TextBox.Text.IndexOf(this.FindWhat, this.CurrentPosition);
            }

            // Wraps around and searches once more from index 0. If the only match is the current
            // one, this finds it again.
            if (found < 0)
            {
                if (cbMatchCase.IsChecked == false)
                {
                    found = TextBox.Text.ToLower().IndexOf(this.FindWhat.ToLower(), 0);
                }
                else
                {
                    found = TextBox.Text.IndexOf(this.FindWhat, 0);
                }
            }

            // Clears the old selection before the outcome is known, so a failed search leaves
            // nothing selected.
            TextBox.SelectionLength = 0;

            if (found < 0)
            {
                MessageBox.Show("No (more) occurences of '" + this.FindWhat + "' were found in the text.", "No occurences found", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            this.LastFoundPos = found;

            TextBox.SelectionStart = found;
            TextBox.SelectionLength = this.FindWhat.Length;

            TextBox.UpdateLayout();
        }

        private void btnReplace_Click(object sender, RoutedEventArgs e)
        {
            if (this.TextBox == null)
            {
                return;
            }

            if (String.IsNullOrEmpty(this.FindWhat))
            {
                return;
            }

            // Replace only acts on an existing selection, normally the one Find next made. The
            // selected text is not compared with FindWhat.
            if (TextBox.SelectionLength < 1)
            {
                return;
            }

            int pos = TextBox.SelectionStart;

            // Removes the selected range first, then inserts ReplaceWith at the same start index.
            TextBox.Text = TextBox.Text.Remove(pos, TextBox.SelectionLength);
            TextBox.Text = TextBox.Text.Insert(pos, this.ReplaceWith);

            TextBox.UpdateLayout();

            // Calling Find next directly lets one click both replace the current match and select
            // the next one.
            this.btnFindNext_Click(this, new RoutedEventArgs());
        }

        private void btnReplaceAll_Click(object sender, RoutedEventArgs e)
        {
            if (this.TextBox == null)
            {
                return;
            }

            if (String.IsNullOrEmpty(this.FindWhat))
            {
                return;
            }

            if (cbMatchCase.IsChecked == false)
            {
                // Regex.Escape makes FindWhat match literally. Doubling each $ stops the
                // replacement from being read as substitution tokens such as $1. A null
                // ReplaceWith becomes an empty string.
                TextBox.Text = Regex.Replace(TextBox.Text, Regex.Escape(this.FindWhat), (this.ReplaceWith ?? String.Empty).Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
            else
            {
                TextBox.Text = TextBox.Text.Replace(this.FindWhat, this.ReplaceWith);
            }
        }

        private void btnReplaceInAllMembers_Click(object sender, RoutedEventArgs e)
        {
            if (this.TextBox == null) return;

            if (String.IsNullOrEmpty(this.FindWhat)) return;

            if (cbMatchCase.IsChecked == false)
            {
                TextBox.Text = Regex.Replace(TextBox.Text, Regex.Escape(this.FindWhat), (this.ReplaceWith ?? String.Empty).Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
            else
            {
                TextBox.Text = TextBox.Text.Replace(this.FindWhat, this.ReplaceWith);
            }

            if (QueryBuilderViewModel != null)
            {
                // Receives the raw strings and the nullable check state. How members are changed
                // is up to the view model.
                QueryBuilderViewModel.ReplaceInAllMembers(this.FindWhat, this.ReplaceWith, cbMatchCase.IsChecked);
            }
        }
    }
}
