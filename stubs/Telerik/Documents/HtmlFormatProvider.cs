// Stand-in for Telerik UI for WPF, which no package registry serves: reads and writes a
// RadDocument as HTML.
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.Html
{
    public enum DocumentExportLevel
    {
        Fragment
    }

    public enum StylesExportMode
    {
        Inline
    }

    public enum StyleRepositoryExportMode
    {
        DontExportStyles
    }

    public class HtmlExportSettings
    {
        public DocumentExportLevel DocumentExportLevel { get; set; }
        public StylesExportMode StylesExportMode { get; set; }
        public StyleRepositoryExportMode StyleRepositoryExportMode { get; set; }
    }

    /// <summary>
    /// A RadDocument holds its HTML as it is, so Export returns the HTML the document has (as a
    /// fragment with inline styles, the only export settings there are).
    /// </summary>
    public class HtmlFormatProvider
    {
        public HtmlExportSettings ExportSettings { get; set; }

        public RadDocument Import(string html)
        {
            return new RadDocument { Html = html ?? string.Empty };
        }

        public string Export(RadDocument document)
        {
            return document.Html;
        }
    }
}
