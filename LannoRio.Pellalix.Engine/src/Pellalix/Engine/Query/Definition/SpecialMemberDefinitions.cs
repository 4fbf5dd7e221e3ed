/*
 * Catalogs the special calculated members that carry per-row and per-column styling and behavior
 * for tables, charts, text, maps and tiles. Each SpecialMembers value pairs an explicit integer
 * with a SpecialMemberAttribute whose first argument is the member name wrapped in double
 * underscores, a pattern every member keeps. The five negative values are the legacy font and
 * color set and pass only that name. The other members run from 10 to 220 in steps of ten, with
 * 180 left unassigned, and add Description, Definition, Usage, Example and UsageExample text. Some
 * also pass a SpecialMemberType as the second attribute argument.
 */
using System.Linq;

namespace Pellalix.Engine.Query.Definition
{
    /// <summary>
    /// MDX speical member definitions used for defining properties on rows and columns in grids
    /// </summary>
    public enum SpecialMembers
    {
        #region -20 -> -50 Legacy styles for reports with fonts and color

        /// <summary>
        /// The attribute string is a separate literal, so renaming the enum member leaves the name
        /// string unchanged.
        /// </summary>
        [SpecialMemberAttribute("__ReportFontFlags__")]
        ReportFontFlags = -10,

        /// <summary>
        /// The Color entry's definition names this as its legacy equivalent.
        /// </summary>
        [SpecialMemberAttribute("__ReportForeColor__")]
        ReportForeColor = -20,

        /// <summary>
        /// The BackgroundColor entry's definition names this as its legacy equivalent.
        /// </summary>
        [SpecialMemberAttribute("__ReportBackColor__")]
        ReportBackColor = -30,

        /// <summary>
        /// No positive-valued member carries a font name; FontFlags and FontSize cover only style
        /// flags and size.
        /// </summary>
        [SpecialMemberAttribute("__ReportFontName__")]
        ReportFontName = -40,

        /// <summary>
        /// The FontSize entry names this as its legacy equivalent, and FontSizeType's values are
        /// documented for use with this column style.
        /// </summary>
        [SpecialMemberAttribute("__ReportFontSize__")]
        ReportFontSize = -50,


        #endregion

        #region 0 -> 290 TABLES AND BACK

        #region Common for Tables, Charts and Texts

        /// <summary>
        /// Marked Both. In these verbatim strings a doubled quote yields one quote character. The
        /// example returns system color 14 below 1000, 15 above 4000, and null for sales from 1000
        /// to 4000 inclusive.
        /// </summary>
        [SpecialMemberAttribute("__Color__", SpecialMemberType.Both, 
            Description = @"Specifies the color of text in a cell, the color of chart-elements
or the color text in a text-presenter.",
            Definition = @"RGB(x, x, x) format or System-color code(""[[23]]"").
Even though supported(for now), NEVER use hardcoded color-codes.
Always use a SYSTEM-COLOR!

Ex:
""[[9]]"" gives whatever color specified for this ID.

If different colors are used for DARK and LIGHT skin in the SystemColor,
this will be respected when used in the client.

This is the same as the legacy property ""ReportForeColor"".
",
            Usage ="Tables, Charts, Text", 
        Example = @"CASE
	WHEN [Measures].[NetSalesAmt] < 1000
	THEN ""[[14]]""
	WHEN [Measures].[NetSalesAmt] > 4000
	THEN ""[[15]]""
	ELSE null
END",
            UsageExample = "<No Example Code specified>")]
        Color = 10,

        /// <summary>
        /// Uses the same value format as Color, and the example uses the same thresholds, so a
        /// value of exactly 4000 falls through to ELSE null.
        /// </summary>
        [SpecialMemberAttribute("__BackgroundColor__", SpecialMemberType.Both,
            Description = @"Specifies the background-color for a cell or text-presenter.",
            Definition = @"RGB(x, x, x) format or System-color code(""[[23]]"").
Even though supported(for now), NEVER use hardcoded color-codes.
Always use a SYSTEM-COLOR!

Ex:
""[[9]]"" gives whatever color specified for this ID.

If different colors are used for DARK and LIGHT skin in the SystemColor,
this will be respected when used in the client.

This is the same as the legacy property ""ReportBackColor"".
",
            Usage = "<No Usage specified>",
            Example = @"CASE
	WHEN [Measures].[NetSalesAmt] < 1000
	THEN ""[[14]]""
	WHEN [Measures].[NetSalesAmt] > 4000
	THEN ""[[15]]""
	ELSE null
END",
            UsageExample = "<No Example Code specified>")]
        BackgroundColor = 20,

        /// <summary>
        /// With no unit, the dot decides: "12" means 12px and "1.2" means 1.2em, while a px or em
        /// suffix sets the unit explicitly. The example returns 1.5em only for the default store
        /// member.
        /// </summary>
        [SpecialMemberAttribute("__FontSize__", SpecialMemberType.Both,
            Description = @"Specifies the size of the fonts for a table grid-cell.",
            Definition = @"Can be used with or without a size-type specified.

If no size-type specified -> presence of a dot (.) will assume em-size,
otherwise pixel-size.

Ex: ""10"" gives font size 10px
Ex: ""10.0"" gives font size 10em (10 times larger than default)
Ex: ""14px"" gives font size 14px
Ex: ""1.5em"" gives font size 1.5em

Recommended using ""em""-sizing when possible. This will allow the skin
to adjust the fontsize relative to whatever might be the default setting
for the user executing the report.

Also, only specify fontsizes for rows/columns that deviates from the standard
fontsize.

This is the same as the legacy property ""ReportFontSize"".",
            Usage = "Tables, Text",
            Example = @"CASE
	WHEN [Store].[StoreId].CurrentMember IS [Store].[StoreId].
DefaultMember
	THEN ""1.5em""
	ELSE null
END",
            UsageExample = "<No Example Code specified>")]
        FontSize = 30,

        /// <summary>
        /// The only member explicitly marked Ordinary. The example uses strict comparisons, so rows
        /// on the campaign start or end date get 0 and only dates strictly between them get 1.
        /// </summary>
        [SpecialMemberAttribute("__InRange__", SpecialMemberType.Ordinary,
            Description = @"Specifies whether a row is considered to be inside the range or not.",
            Definition = @"Typically used to indicate a range in a chart. For example to visualize a campaign
periode when date-elements are used along the Y-axis.

Use value ""1"" to indicate in-range. 0 or null to indicate outside of range.",
            Usage = "Charts",
            Example = @"IIF
([TIME].[YMD].[Date] > mCampaignStartDate
AND[TIME].[YMD].[Date] < mCampaignEndDate,
1, 0)",
            UsageExample = "<No Example Code specified>")]
        InRange = 40,

        /// <summary>
        /// It is the formatted text that repeats, not the raw number. With the example, a margin of
        /// exactly 0.4 is not above 0.4, so it takes the 14 branch.
        /// </summary>
        [SpecialMemberAttribute("__Repeat__", SpecialMemberType.ForSupport,
            Description = @"Repeats the FormattedValue X number of times in the cell.",
            Definition = @"Typically used to show X-number of stars or smileys in a cell
(based on some data-logic).
Please note that it is the FORMATTED_VALUE that will be repeated.
So in practical use, this will usually mean the font-awesome icon name.

Ex:
iif ([Measures].[ItemGrossMarginPct] > 0.4, 8, 14)
(=Repeats an image 8 or 14 times, depending on the size of the GrossMargin
percent.)",

            Usage = "Tables, Text",
            Example = @"IIF
([Measures].[ItemGrossMarginPct] > 0.4,
8, 14)",
            UsageExample = "<No Example Code specified>")]
        Repeat = 50,

        /// <summary>
        /// Only -1, 0 or null, and 1 are defined. The example returns 0 when sales equal last
        /// year's, so equal values get the neutral case.
        /// </summary>
        [SpecialMemberAttribute("__Trend__", SpecialMemberType.ForSupport,
            Description = @"Shows an arrow behind the rendered value in a table-cell.",
            Definition = @"This can be used to show a trend arrow behind the value in a cell.
Valid values are:

-1: Negative trend->arrow DOWN
0 (or null): Neutral trend->NO arrow
1: Positive trend->arrow UP",
            Usage = "Tables, Text",
            Example = @"CASE
	WHEN [Measures].[NetSales] < [Measures].[NetSalesLY]
	THEN - 1
	WHEN [Measures].[NetSales] > [Measures].[NetSalesLY]
	THEN 1
	ELSE 0
END",
            UsageExample = "<No Example Code specified>")]
        Trend = 60,

        /// <summary>
        /// Replaces only the displayed text. With the example, a quantity of 5 converted by CSTR
        /// displays as "5 stk".
        /// </summary>
        [SpecialMemberAttribute("__FormattedValue__", SpecialMemberType.ForSupport,
            Description = "Overrides what is actually displayed to the user.",
            Definition = @"In some cases, two columns work together to form one single displayed column.

If you have a RANGEBAR column in a table, and wish to display a value on top
of the bar, sometimes the value feeding the actual bar is not useful for
displaying to the user. In such cases, you can use the ""FormattedValue""
property to override what is actually displayed.

It can also be used to concatinate values together without destroying the actual
FormattedValue.

This value is alphanumeric, and can be anything.",
            Usage = "Tables",
            Example = @"CSTR([Measures].[ItemQty]) + "" stk""",
            UsageExample = "<No Example Code specified>")]
        FormattedValue = 70,

        #endregion

        #region Tables only

        /// <summary>
        /// Every listed value is a distinct power of two (1 through 64, then 512), so any sum
        /// decodes one way: 66 is 64 + 2, StrikeThrough with UnderlineThick, and 128 and 256 are
        /// not listed. This entry passes no SpecialMemberType.
        /// </summary>
        [SpecialMemberAttribute("__CustomLineFormatFlag__",
            Description = @"Applies some formatting to the row in a table",
            Definition = @"This is a bit flag that can be used to take control over some line- and
spaceformatting of the table row.

A bit flag is ONE SINGLE value that is made by adding together certain
predefined values. Currently this property supports the following values:

1:  UnderlineThin         2:  UnderlineThick       4:  UnderlineDouble
8:  OverlineThin           16: OverlineThick        32: OverlineDouble
64: StrikeThrough        512: ExtraHeight

To make the bit flag for your formatting needs, simply add the values
corresponding to the properties you would like to apply to the row.

Ex:
1 + 8 = 9 (will give both UnderlineThin and OverlineThin)",
            Usage = "Tables",
            Example = @"CASE
	WHEN[Store].[Store].CurrentMember is [Store].[Store].mRow1
	THEN 1-- UnderlineThin
	WHEN[Store].[Store].CurrentMember is [Store].[Store].mRow2
	THEN 2-- UnderlineThick
	WHEN[Store].[Store].CurrentMember is [Store].[Store].mRow3
	THEN 4-- UnderlineDouble
	WHEN[Store].[Store].CurrentMember is [Store].[Store].mRow7
	THEN 8-- OverlineThin
	WHEN[Store].[Store].CurrentMember is [Store].[Store].mRow8
	THEN 16-- OverlineThick
	WHEN[Store].[Store].CurrentMember is [Store].[Store].mRow9
	THEN 32-- OverlineDouble
	WHEN[Store].[Store].CurrentMember is [Store].[Store].mRow10
	THEN 64-- StrikeThrough
	WHEN[Store].[Store].CurrentMember is [Store].[Store].mRow11
	THEN 512-- ExtraHeight
	WHEN[Store].[Store].CurrentMember is [Store].[Store].mRow13
	THEN 516-- ExtraHeight + UnderlineDouble
	ELSE null
END", UsageExample = "<No Example Code specified>")]
        CustomLineFormatFlag = 80,

        /// <summary>
        /// Four bits, 1 to 8, so meaningful sums run from 0 to 15, where 15 combines bold, italic,
        /// underline and strikethrough. Marked Both, unlike CustomLineFormatFlag.
        /// </summary>
        [SpecialMemberAttribute("__FontFlags__", SpecialMemberType.Both,
            Description = "Applies some formatting to the fonts in a cell or row.",
            Definition = @"This is a bit flag that can be used to take control over some font properties
of the table-row/cell.

A bit flag is ONE SINGLE value that is made by adding together certain predefined
values. Currently this property supports the following values:

1 : Bold
2 : Italic
4 : Underline
8 : Strikethrough

To make the bit flag for your formatting needs, simply add the values
corresponding to the properties you would like to apply to the row.

Ex:
1 + 2 = 3 (will give both BOLD and ITALIC",
            Usage = "Tables",
            Example = @"CASE
	WHEN [Store].[Store].CurrentMember is [Store].[Store].mRow0
	THEN null -- * No flag *
	WHEN [Store].[Store].CurrentMember is [Store].[Store].mRow1
	THEN 1 -- Bold
	WHEN [Store].[Store].CurrentMember is [Store].[Store].mRow2
	THEN 2 -- Italic
	WHEN [Store].[Store].CurrentMember is [Store].[Store].mRow3
	THEN 4 -- Underline
	WHEN [Store].[Store].CurrentMember is [Store].[Store].mRow4
	THEN 8 -- Strikethrough
	WHEN [Store].[Store].CurrentMember is [Store].[Store].mRow5
	THEN 3 -- Bold & Italic
	ELSE null
END", UsageExample = "<No Example Code specified>")]
        FontFlags = 90,

        /// <summary>
        /// Any truthy value, such as '1' or 'True', disables the row's click action; other values
        /// leave the row unchanged.
        /// </summary>
        [SpecialMemberAttribute("__DisableClickAction__",
            Description = "Disable ClickActions in a row",
            Definition = "Use this flag to explicetly disable ClickActions for individual rows.\n" +
                         "A truthy value (Example '1' or 'True') will disable the ClickAction, all other values will not affect the row.",
            Usage = "Tables",
            Example = "<Not specified>",
            UsageExample = "<Not specified>")]
        DisableClickAction = 100,

        #endregion

        #region Maps only

        /// <summary>
        /// The definition asks for Latitude as well, so the two members are meant to be set on a
        /// row together.
        /// </summary>
        [SpecialMemberAttribute("__Longitude__",
            Description = "Specifies the longtitude for the row.",
            Definition = "Typically used when listing organizational units or other physical locations in a map.\nThe map will automatically use the longitude when plotting the location. Remember to also specify the latitude.",
            Usage = "Maps",
            Example = "<Not specified>",
            UsageExample = "<Not specified>")]
        Longitude = 110,

        /// <summary>
        /// The mirror of Longitude at 110; its definition likewise asks for the partner coordinate.
        /// </summary>
        [SpecialMemberAttribute("__Latitude__",
            Description = "Specifies the latitude for the row.",
            Definition = "Typically used when listing organizational units or other physical locations in a map.\nThe map will automatically use the latitude when plotting the location. Remember to also specify the longitude.",
            Usage = "Maps",
            Example = "<Not specified>",
            UsageExample = "<Not specified>")]
        Latitude = 120,

        #endregion

        /// <summary>
        /// Sits after the Maps region's end marker, though its value follows Latitude in numbering.
        /// </summary>
        [SpecialMemberAttribute("__LayerRef__",
            Description = "<Not specified>",
            Definition = "<No Description specified>",
            Usage = "<No Usage specified>",
            Example = "<Not specified>",
            UsageExample = "<Not specified>")]
        LayerRef = 130,

        /// <summary>
        /// Marked ForSupport; the value is a FontAwesome icon placed before the displayed cell
        /// value.
        /// </summary>
        [SpecialMemberAttribute("__ImageBefore__", SpecialMemberType.ForSupport,
            Description =  "Inserts a FONT-AWESOME icon before the displayed value.",
            Definition = "Use this member to insert a FontAwesome icon before the actual value in a cell in a table.\nTypically used to indicate some kind of state or development for the figure (instead of using a dedicated status-column)",
            Usage = "Tables",
            Example = "<No Example Code specified>",
            UsageExample = "<No Example Code specified>")]
        ImageBefore = 140,

        /// <summary>
        /// Mirrors ImageBefore, but places the icon after the displayed value.
        /// </summary>
        [SpecialMemberAttribute("__ImageAfter__", SpecialMemberType.ForSupport,
            Description = "Inserts a FONT-AWESOME icon after the displayed value.",
            Definition = "Use this member to insert a FontAwesome icon after the actual value in a cell in a table.\nTypically used to indicate some kind of state or development for the figure (instead of using a dedicated status-column)",
            Usage = "Tables",
            Example = "<No Example Code specified>",
            UsageExample = "<No Example Code specified>")]
        ImageAfter = 150,

        /// <summary>
        /// The example is a CASE template joined from string pieces with \n and \t escapes. The
        /// angle-bracket placeholders are to be replaced with real row members and DocTypeIds.
        /// </summary>
        [SpecialMemberAttribute("__DocTypeId__",
            Description = "Contains DocTypeIds for the rows in the Query for Tile reports to be able to show DocType for Tile.",
            Definition = "Contains DocTypeIds for the rows in the Query for Tile reports to be able to show DocType for Tile",
            Usage = "Tables, Tiles",
            Example = "CASE" +
                "\n\tWHEN <RowMember> is <row1>" +
                "\n\tTHEN '<Enter DocTypeId here!>'" +
                "\n\tWHEN <RowMember> is <row2>" +
                "\n\tTHEN '<Enter DocTypeId here!>'" +
                "\n\tWHEN <RowMember> is <row3>" +
                "\n\tTHEN '<Enter DocTypeId here!>'" +
                "\n\tELSE null" +
                "\nEND",
            UsageExample = "<No Example Code specified>")]
        DocTypeId = 160,

        /// <summary>
        /// The example returns the string '0' for row1, '1' for row2, and null for every other row.
        /// </summary>
        [SpecialMemberAttribute("__DisableDrillDown__",
            Description = "Disable drilldown (expanding) individual rows",
            Definition  = "Use this flag to disable drilldown on individual rows.\nFor example to restrict the users from navigating down to details they shouldn't be able to see.",
            Usage = "Disable drilldown (expanding) individual rows",
            Example = "CASE" +
                "\n\tWHEN <RowMember> is <row1>" +
                "\n\tTHEN '0'" +
                "\n\tWHEN <RowMember> is <row2>" +
                "\n\tTHEN '1'" +
                "\n\tELSE null" +
                "\nEND",
            UsageExample = "<No Example Code specified>")]
        DisableDrillDown = 170,

        /// <summary>
        /// Follows DisableDrillDown at 190, skipping 180. Its definition ties it to in-container
        /// context, so the row is selected when the container first loads.
        /// </summary>
        [SpecialMemberAttribute("__Selected__",
            Description = "Pre-select a specific row",
            Definition = "Use this flag to make a specific row (or rows) selected on first load." +
                "\nThis is especially handy in combination with in-container-context making a row selected on startup so that the rest of the container reacts correctly.",
            Usage = "Tables, Tiles",
            Example = "<No Example Code specified>",
            UsageExample = "<No Example Code specified>")]
        Selected = 190,

        /// <summary>
        /// Applies only when the table is in input mode; a truthy value makes that row read only.
        /// </summary>
        [SpecialMemberAttribute("__DisableInput__",
            Description = "Disables input for a specific row",
            Definition = "When a table is in 'Input-mode', this flag, when truthy, will make sure that the row is read only.",
            Usage = "Tables",
            Example = "<No Example Code specified>",
            UsageExample = "<No Example Code specified>")]
        DisableInput = 200,
        
        /// <summary>
        /// The ids set here, such as IP030, are the names the formulas in ClientCalculationFormula
        /// refer to; its example uses IP030, IP040 and IP050.
        /// </summary>
        [SpecialMemberAttribute("__FormulaRowId__",
            Description = "Gives each row an ID to be used for client-side formula calculations.",
            Definition = "Give the row an identifiable id you can use in the client side formulas." +
                "Ex \"IP030\".",
            Usage = "Tables",
            Example = "CASE\r\n    WHEN [Store].[Districts].CurrentMember is [Store].[Districts].[Store].&[109 - Flateby] THEN \"IP030\"\r\n    WHEN[Store].[Districts].CurrentMember is [Store].[Districts].[Store].&[114 - Stathelle] THEN \"IP040\"\r\n    WHEN[Store].[Districts].CurrentMember is [Store].[Districts].[Store].&[116 - Skaun] THEN \"IP050\"\r\n    ELSE \"\"\r\nEND,\r\nCASE\r\n    WHEN [Store].[Districts].CurrentMember is [Store].[Districts].[Store].&[109 - Flateby] THEN \"IP030\"\r\n    WHEN [Store].[Districts].CurrentMember is [Store].[Districts].[Store].&[114 - Stathelle] THEN \"IP040\"\r\n    WHEN [Store].[Districts].CurrentMember is [Store].[Districts].[Store].&[116 - Skaun] THEN \"IP050\"\r\n    ELSE \"\"\r\nEND",
            UsageExample = "<No Example Code specified>")]
        FormulaRowId = 210,
        
        /// <summary>
        /// The value is an object with formula and columns properties. In the example, rows C1 and
        /// C3 each apply a formula to the ItemSalesAmt and ItemCOGS columns, and every other row
        /// gets an empty string.
        /// </summary>
        [SpecialMemberAttribute("__ClientCalculationFormula__",
            Description = "Specifies a formula for the row for a given set of columns.",
            Definition = "The formula contains both the actual formula, and an array of the columns for which it applies. \r\nIt must be on the format of a JSON object, with properties 'formula' and 'columns'.\"",
            Usage = "Tables",
            Example =
@"CASE
    WHEN  [Store].[Districts].CurrentMember is [Store].[Districts].[StoreDistrict].&[C1] THEN
        ""{
        formula: 'IP030 - (IP040 / IP050) * 3.14',
        columns: [
        '[Measures].[ItemSalesAmt]',
        '[Measures].[ItemCOGS]'
        ]
        }""
    WHEN  [Store].[Districts].CurrentMember is [Store].[Districts].[StoreDistrict].&[C3] THEN
        ""{
        formula: 'IP040 - (IP040 / IP030) * 2.82',
        columns: [
        '[Measures].[ItemSalesAmt]',
        '[Measures].[ItemCOGS]'
        ]
        }""
    ELSE """"
END",
            UsageExample = "<No Example Code specified>")]
        ClientCalculationFormula = 220,

        #endregion

    }

    /// <summary>
    /// Both is 20, not the bitwise OR of Ordinary and ForSupport (0 | 10 is 10), so compare values
    /// for equality rather than testing flags. Five members are marked ForSupport, four Both and
    /// one Ordinary.
    /// </summary>
    public enum SpecialMemberType
    {
        /// <summary>
        /// Zero, so default(SpecialMemberType) is Ordinary.
        /// </summary>
        Ordinary = 0,
        ForSupport = 10,
        Both = 20
    }
}
