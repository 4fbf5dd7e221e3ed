// Stand-in for Telerik UI for WPF, which no package registry serves: a rich text editor, here a
// text box that shows and edits the HTML of its document.
using System.Windows.Controls;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Shows the HTML of Document as text; what is typed is the document's HTML.
    /// </summary>
    public class RadRichTextBox : TextBox
    {
        private RadDocument document = new RadDocument();

        public RadRichTextBox()
        {
            AcceptsReturn = true;
        }

        public RadDocument Document
        {
            get { return document; }
            set
            {
                document = value;
                Text = value == null ? string.Empty : value.Html;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (document != null)
            {
                document.Html = Text;
            }

            base.OnTextChanged(e);
        }
    }
}
