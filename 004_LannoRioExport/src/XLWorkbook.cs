using System;
using System.Xml.Linq;

namespace LannoRio.Export
{
    /// <summary>
    /// The workbook package: the SpreadsheetML namespace that every part element is created in.
    /// </summary>
    public class XLWorkbook
    {
        public static readonly XNamespace SheetNS = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
    }
}
