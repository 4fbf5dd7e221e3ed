/*
 * Holds the element names, attribute names, attribute values and package part file names that the
 * export wrappers share. The names are unqualified: the wrappers prefix element names with
 * XLWorkbook.SheetNS, as XLCell and XLColumn do, and pass attribute names as plain strings.
 */
using System;

namespace LannoRio.Export
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly; as const fields, these values are
    /// copied into calling code at compile time.
    /// </summary>
    class XLConstants
    {
        public const String APPLY_BORDER = "applyBorder";
        public const String APPLY_FILL = "applyFill";
        public const String APPLY_FONT = "applyFont";
        public const String APPLY_NUMBER_FORMAT = "applyNumberFormat";
        /// <summary>
        /// XLColumn writes this as 1, together with CUSTOM_WIDTH, whenever it stores a width, and
        /// removes both when the width is set to null.
        /// </summary>
        public const String BEST_FIT = "bestFit";
        public const String BG_COLOR = "bgColor";
        public const String BOLD = "b";
        /// <summary>
        /// Shares the text "b" with BOLD; BOOLEAN is a value of the cell's type attribute, as
        /// XLCell.Value writes it.
        /// </summary>
        public const String BOOLEAN = "b";
        public const String BORDER = "border";
        public const String BORDERS = "borders";
        public const String BORDER_ID = "borderId";
        public const String BOTTOM = "bottom";
        public const String CELL = "c";
        public const String CELL_FORMAT = "xf";
        public const String CELL_FORMATS = "cellXfs";
        public const String CELL_VALUE = "v";
        public const String COLOR = "color";
        public const String COLUMN = "col";
        public const String COLUMNS = "cols";
        public const String COUNT = "count";
        public const String CUSTOM_WIDTH = "customWidth";
        /// <summary>
        /// The cell type attribute: XLCell writes INLINE_STRING, BOOLEAN or NUMBER into it, and
        /// IsSharedString compares it with SHARED_STRING. TEXT has the same text but names the
        /// element inside an inline string.
        /// </summary>
        public const String DATA_TYPE = "t";
        public const String DIAGONAL = "diagonal";
        public const String FAMILY = "family";
        public const String FG_COLOR = "fgColor";
        public const String FILL_ID = "fillId";
        public const String FONT = "font";
        public const String FILL = "fill";
        public const String FILLS = "fills";
        public const String FONTS = "fonts";
        public const String FONT_ID = "fontId";
        public const String FORMAT_CODE = "formatCode";
        public const String FORMULA = "f";
        public const String HEIGHT = "ht";
        public const String HIDDEN = "hidden";
        public const String HORIZONTALALIGNMENT = "horizontalalignment";
        public const String ID = "id";
        public const String INLINE_STRING = "inlineStr";
        public const String ITALIC = "i";
        /// <summary>
        /// Differs from ID only in letter case; XML names are case-sensitive, so the two match
        /// different attributes.
        /// </summary>
        public const String UPPER_ID = "Id";
        public const String LEFT = "left";
        /// <summary>
        /// Bounds of a column span; XLColumn sets MIN and MAX to the same index.
        /// </summary>
        public const String MIN = "min";
        public const String MAX = "max";
        public const String NAME = "name";
        public const String NUMBER = "n";
        public const String NUMBER_FORMAT = "numFmt";
        public const String NUMBER_FORMAT_ID = "numFmtId";
        public const String NUMBER_FORMATS = "numFmts";
        public const String OUTLINE_LEVEL = "outlineLevel";
        public const String OUTLINE_PROPERTIES = "outlinePr";
        public const String PATTERN_FILL = "patternFill";
        /// <summary>
        /// The cell reference attribute, which XLCell fills with a value such as AB5.
        /// </summary>
        public const String REFERENCE = "r";
        public const String RELATIONSHIP = "Relationship";
        /// <summary>
        /// The inline-string container element; XLCell nests a TEXT element inside it.
        /// </summary>
        public const String RICH_TEXT_INLINE = "is";
        public const String RIGHT = "right";
        public const String ROW = "row";
        public const String SCHEME = "scheme";
        public const String SHARED_STRING = "s";
        public const String SHARED_STRING_TABLE = "sst";
        public const String SHARED_STRINGS_FILE_NAME = "sharedStrings.xml";
        public const String SHEET = "sheet";
        public const String SHEETS = "sheets";
        public const String SHEET_DATA = "sheetData";
        public const String SHEET_PROPERTIES = "sheetPr";
        public const String SHEET_RELATIONS_FILE_NAME = "sheet1.xml.rels";
        public const String SIZE = "sz";
        public const String STRIKETHROUGH = "strike";
        public const String STRING_ITEM = "si";
        /// <summary>
        /// Shares the text "s" with SHARED_STRING. As an attribute on a cell or column it holds a
        /// style index, while as a value of the type attribute it marks a shared string.
        /// </summary>
        public const String STYLE = "s";
        public const String STYLES_FILE_NAME = "styles.xml";
        public const String SUMMARY_BELOW = "summaryBelow";
        public const String TARGET = "Target";
        public const String TEXT = "t";
        public const String TOP = "top";
        public const String UNDERLINE = "u";
        public const String VALUE = "value";
        public const String WIDTH = "width";
        public const String WORKBOOK_FILE_NAME = "workbook.xml";
        public const String WORKBOOK_RELATIONS_FILE_NAME = "workbook.xml.rels";
    }

}
