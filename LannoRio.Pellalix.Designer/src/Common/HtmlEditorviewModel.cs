/*
 * Connects an HTML string to a Telerik RadRichTextBox in both directions. Each change to
 * HtmlString is imported into the rich text document, and SetStringFromHtmlDocument exports the
 * document back into HtmlString as inline-styled HTML. Before import, content without a
 * font-family span is wrapped in a Roboto 16px span. The first non-null value set is kept as
 * originalHtmlString, and IsChanged compares the current string against it.
 */
using System;
using System.Linq;

using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.FormatProviders.Html;
using System.Windows.Media;
using System.Windows.Controls;
using Telerik.Windows.Documents.Layout;
using System.Windows;
using System.ComponentModel;

namespace LannoRio.Pellalix.Designer.Common
{
    public partial class HtmlEditor : UserControl
    {
        // Using a DependencyProperty as the backing store for HtmlString.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HtmlStringProperty =
            DependencyProperty.Register("HtmlString", typeof(string), typeof(HtmlEditor), new PropertyMetadata(null, propertyChangedCallback));
        public string HtmlString
        {
            get { return (string)GetValue(HtmlStringProperty); }
            set { SetValue(HtmlStringProperty, value); }
        }

        private string originalHtmlString = null;
        /// <summary>
        /// Runs on every change of HtmlString, including the change SetStringFromHtmlDocument
        /// makes. The exported HTML is therefore imported straight back into the document.
        /// </summary>
        private static void propertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HtmlEditor control = d as HtmlEditor;

            if (d != null)
            {
                string inputHtml = control.HtmlString;
                // A plain substring test: any font-family span anywhere in the input skips the
                // wrap. For example, "Hello" becomes "Hello" inside the Roboto span, while blank
                // or null input is imported unchanged.
                if (!String.IsNullOrWhiteSpace(inputHtml) && !inputHtml.Contains("<span style=\"font-family:"))
                {
                    inputHtml = "<span style=\"font-family: 'Roboto';font-style: Normal;font-weight: normal;font-size: 16px;\">" + control.HtmlString + "</span>";
                }

                HtmlFormatProvider provider = new HtmlFormatProvider();

                control.richTextBox.Document = provider.Import(inputHtml);

                // Only the first non-null value is captured. A null first value leaves the field
                // null, so a later value is captured instead.
                if (control.originalHtmlString == null)
                {
                    control.originalHtmlString = control.HtmlString;
                }
            }
        }

        public bool SimpleMode
        {
            get { return (bool)GetValue(SimpleModeProperty); }
            set { SetValue(SimpleModeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SimpleMode.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SimpleModeProperty =
            DependencyProperty.Register("SimpleMode", typeof(bool), typeof(HtmlEditor), new PropertyMetadata(false));

        /// <summary>
        /// String inequality compares contents. An export whose markup differs from the loaded HTML
        /// counts as changed even when the visible text is the same.
        /// </summary>
        public bool IsChanged
        {
            get { return this.HtmlString != this.originalHtmlString; }
        }

        /// <summary>
        /// Roboto is registered with the global FontManager before the XAML loads so the document
        /// can use it. The check prevents registering it a second time.
        /// </summary>
        public HtmlEditor()
        {
            FontFamily roboto = new FontFamily("Roboto");
            if (!FontManager.HasRegisteredFontFamily(roboto))
            {
                FontManager.RegisterFont(roboto);
            }

            InitializeComponent();

            // Converts 12 points to device-independent pixels: 12 × 96 / 72 = 16, which matches
            // the 16px in the wrapper span.
            this.richTextBox.FontSize = Unit.PointToDip(12.0);

            IconSources.ChangeIconsSet(IconsSet.NoAnimationSVGMaterial);
        }

        public void SetStringFromHtmlDocument()
        {
            if (this.richTextBox.Document != null)
            {
                var htmlProvider = new HtmlFormatProvider();
                // Exports a fragment with no surrounding html or body, puts styles inline on
                // elements, and leaves out the style repository.
                htmlProvider.ExportSettings = new HtmlExportSettings
                {
                    DocumentExportLevel = DocumentExportLevel.Fragment,
                    StylesExportMode = StylesExportMode.Inline,
                    StyleRepositoryExportMode = StyleRepositoryExportMode.DontExportStyles
                };
                this.HtmlString = htmlProvider.Export(this.richTextBox.Document);
            }
            else
            {
                // An absent document maps to a null string.
                this.HtmlString = null;
            }
        }
    }
}
