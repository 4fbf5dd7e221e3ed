using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// a user control to select a column from a "list" and use it as the variable
    /// </summary>
    public partial class QueryColumnSelector : UserControl
    {
        public static readonly DependencyProperty HideTextBoxProperty = DependencyProperty.Register("HideTextBox", typeof(bool), typeof(QueryColumnSelector), new PropertyMetadata(false));
        public bool HideTextBox
        {
            get => (bool)GetValue(HideTextBoxProperty);
            set => SetValue(HideTextBoxProperty, value);
        }


        public static readonly DependencyProperty QueryColumnsProperty = DependencyProperty.Register("QueryColumns", typeof(Dictionary<string, string>), typeof(QueryColumnSelector), new PropertyMetadata(default));
        public Dictionary<string, string> QueryColumns
        {
            get { return (Dictionary<string, string>)GetValue(QueryColumnsProperty); }
            set { SetValue(QueryColumnsProperty, value); }
        }

        public static readonly DependencyProperty SelectedQueryColumnProperty = DependencyProperty.Register("SelectedQueryColumn", typeof(string), typeof(QueryColumnSelector), new PropertyMetadata(default));
        public string SelectedQueryColumn
        {
            get { return (string)GetValue(SelectedQueryColumnProperty); }
            set { SetValue(SelectedQueryColumnProperty, value); }
        }

        /// <summary>
        /// the style of the text box; the text box still hides when HideTextBox is set
        /// </summary>
        public static readonly DependencyProperty TextBoxStyleProperty = DependencyProperty.Register("TextBoxStyle", typeof(Style), typeof(QueryColumnSelector), new PropertyMetadata(null, TextBoxStyleChanged));
        public Style TextBoxStyle
        {
            get { return (Style)GetValue(TextBoxStyleProperty); }
            set { SetValue(TextBoxStyleProperty, value); }
        }

        private static void TextBoxStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = (QueryColumnSelector)d;
            var style = new Style(typeof(TextBox), selector.TextBoxStyle);
            var hide = new DataTrigger { Binding = new Binding("HideTextBox") { Source = selector }, Value = true };
            hide.Setters.Add(new Setter(VisibilityProperty, Visibility.Collapsed));
            style.Triggers.Add(hide);
            selector.tbColumn.Style = style;
        }

        /// <summary>
        /// the style of the combo box
        /// </summary>
        public static readonly DependencyProperty ComboBoxStyleProperty = DependencyProperty.Register("ComboBoxStyle", typeof(Style), typeof(QueryColumnSelector), new PropertyMetadata(null, (d, e) => ((QueryColumnSelector)d).cboColumns.Style = (Style)e.NewValue));
        public Style ComboBoxStyle
        {
            get { return (Style)GetValue(ComboBoxStyleProperty); }
            set { SetValue(ComboBoxStyleProperty, value); }
        }

        /// <summary>
        /// a event whenever a new value has been selected
        /// </summary>
        public event EventHandler<KeyValuePair<string, string>> SelectedQueryColumnChangedCallback;

        /// <summary>
        /// an event when the selection has been cleared
        /// </summary>
        public event EventHandler ClearSelectedQueryColumnChangedCallback;

        public QueryColumnSelector()
        {
            this.InitializeComponent();
        }

        private void cboColumns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboColumns.SelectedItem == null) return;

            var objSelected = (KeyValuePair<string, string>)cboColumns.SelectedItem;

            if (string.IsNullOrWhiteSpace(objSelected.Key)) this.DataContext = string.Empty;
            else this.DataContext = objSelected.Key;

            if (SelectedQueryColumnChangedCallback != null)
            {
                if (cboColumns.SelectedItem != null)
                {
                    SelectedQueryColumnChangedCallback.Invoke(this, objSelected);
                }
            }
        }

        private void tbColumn_TextChanged(object sender, TextChangedEventArgs e)
        {
            // only replaces the datacontext.
            this.DataContext = tbColumn.Text;

            // if the columns are not available... return
            if (QueryColumns == null) return;

            // if the typed text matches no column - the selection is cleared
            var objKeyValuePair = QueryColumns.Any(x => x.Key == tbColumn.Text);
            if (!objKeyValuePair)
            {
                if (ClearSelectedQueryColumnChangedCallback != null) ClearSelectedQueryColumnChangedCallback.Invoke(this, new EventArgs());
            }
        }
    }
}
