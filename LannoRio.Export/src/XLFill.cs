using System;
using System.Xml.Linq;
using System.Linq;
using Microsoft.Extensions.Logging;
using Pellalix.Common.Logging;

namespace LannoRio.Export
{
    /// <summary>
    /// Wraps a spreadsheet fill element. Every read and write goes straight to the bound XML.
    /// </summary>
    public class XLFill
    {
        private ILogger<XLFill> log = LoggerFactoryExtensions.CreateLogger<XLFill>(global::Pellalix.Common.Logging.Logging.LoggerFactory);

        public XLFill()
        {
            Element = new XElement(XLWorkbook.SheetNS + "fill");
        }

        /// <summary>
        /// Create a Fill from an extant fill element in a style definition
        /// </summary>
        public XLFill(XElement element)
        {
            // A null element gives an empty fill in the sheet namespace, so Element is never null.
            Element = element ?? new XElement(XLWorkbook.SheetNS + "fill");
        }

        /// <summary>
        /// The XML data being bound to by this object.
        /// </summary>
        public XElement Element { get; private set; }

        /// <summary>
        /// Set the pattern fill
        /// </summary>
        public XElement PatternFill {
            set {
                // Delete any existing PatternFill.
                if (Element.HasElements)
                {
                    // Only the first patternFill found is removed, so a fill is expected to hold
                    // at most one.
                    XElement pf = Element.Descendants(XLWorkbook.SheetNS + "patternFill").FirstOrDefault();
                    if (pf != null)
                        pf.Remove();
                }

                // Add the new pattern fill.
                Element.Add(value);
            }
        }

        /// <summary>
        /// The fill Color
        /// </summary>
        public string Color {
            get {
                // Reads rgb from the first fgColor. A missing fgColor or rgb gives an empty
                // string, never null.
                var fg = Element.Descendants(XLWorkbook.SheetNS + "fgColor").FirstOrDefault();
                if (fg != null) {
                    var colorProp = fg.Attributes("rgb").FirstOrDefault();
                    if (colorProp != null)
                        return colorProp.Value;
                    
                    return string.Empty;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Override for compare calls
        /// </summary>
        public override bool Equals(object obj) {
            var tmp = obj as XLFill;
            if (tmp != null)
            {
                try
                {
                    // Fills compare by foreground colour alone, so two fills with different
                    // patterns but the same rgb are equal.
                    return Color.Equals(tmp.Color);
                }
                catch (Exception ext)
                {
                    // Any failure while reading the XML is logged and counts as unequal.
                    log.LogError(ext, "Fill.Equals");
                    return false;
                }
              
            }
            return false;
        }

        /// <summary>
        /// Override for comparison calls 
        /// </summary>
        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
