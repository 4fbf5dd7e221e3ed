// Stand-in for Telerik UI for WPF, which no package registry serves: the document of a
// RadRichTextBox, here its HTML.
namespace Telerik.Windows.Documents.Model
{
    public class RadDocument
    {
        internal string Html { get; set; } = string.Empty;
    }
}
