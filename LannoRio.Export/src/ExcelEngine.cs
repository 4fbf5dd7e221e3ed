using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Result;
using Microsoft.Extensions.Logging;
using Pellalix.Common.Utilities;

namespace LannoRio.Export
{
    /// <summary>
    /// Writes a report's query result as an .xlsx workbook: one sheet per table region, with the
    /// filter lines on top, the column headers, the rows and the columns' number formats and icon
    /// sets. PellalixExcelContainer sets the values; being static, it serves one export at a time.
    /// </summary>
    public static class ExcelEngine
    {
        /// <summary>
        /// Width in pixels of a column that has no ExcelWidth while another column has one.
        /// </summary>
        private const double DefaultColumnWidth = 64;

        private static List<ReportRegion> _regions = new List<ReportRegion>();
        private static bool _skipHeaders;

        public static Report ReportDefinition { get; set; }
        public static QueryResult ReportQueryResult { get; set; }
        public static List<PellalixExcelFilter> QueryFilters { get; set; }
        public static List<PellalixExcelFilter> ContextFilters { get; set; }
        public static QueryState ReportQueryState { get; set; }
        public static SettingsEngine SettingsEngine { get; set; }
        public static string GlobalExcelDecimalCharacter { get; set; }
        public static bool? ExcelIgnoreFormatString { get; set; }
        public static string[] HiddenRegions { get; set; }
        public static string LanguageCode { get; set; }
        public static List<FlatTranslation> FlatTranslations { get; set; }
        public static IDictionary<string, string> Translations { get; set; }
        public static Dictionary<int, SystemColor> SystemColors { get; set; }
        public static Dictionary<string, Palette> SystemPalettes { get; set; }

        /// <summary>
        /// Chooses the sheets: one per table region not named in HiddenRegions, or one sheet of the
        /// whole result when the report has no such region. The sheets are filled in SaveXlsxFile,
        /// because filters, language and translations may still change until then.
        /// </summary>
        public static void CreateReports(bool skipHeaders)
        {
            _skipHeaders = skipHeaders;
            _regions = ReportDefinition == null ? new List<ReportRegion>() : ReportDefinition.Regions
                .Where(r => r.Presenter is TablePresenter && (HiddenRegions == null || !HiddenRegions.Contains(r.ID)))
                .ToList();
        }

        /// <summary>
        /// Writes the workbook into the stream, which stays open. Returns false when it fails.
        /// </summary>
        public static bool SaveXlsxFile(Stream stream)
        {
            try
            {
                CreateWorkbook().Save(stream);
                return true;
            }
            catch (Exception ex)
            {
                global::Pellalix.Common.Logging.Logging.LoggerFactory.CreateLogger(typeof(ExcelEngine)).LogError(ex, "ExcelEngine.SaveXlsxFile");
                return false;
            }
        }

        /// <summary>
        /// Writes the workbook into the stream and returns the stream's bytes, or null when it fails.
        /// </summary>
        public static byte[] SaveXlsxFile(MemoryStream stream)
        {
            return SaveXlsxFile((Stream)stream) ? stream.ToArray() : null;
        }

        private static XLWorkbook CreateWorkbook()
        {
            XLWorkbook workbook = new XLWorkbook();
            XLFont headerFont = new XLFont { Bold = true };
            headerFont.Element.Add(workbook.Styles.Document.Descendants(XLWorkbook.SheetNS + XLConstants.FONT).First().Elements());
            int headerStyle = workbook.Styles.AddValue(new XLCellFormat { FontId = workbook.Styles.AddValue(headerFont), ApplyFont = true, NumberFormatId = 0, FillId = 0, BorderId = 0 });

            if (_regions.Count == 0)
            {
                WriteSheet(workbook, ReportDefinition?.Caption, null, headerStyle);
            }
            foreach (ReportRegion region in _regions)
            {
                WriteSheet(workbook, string.IsNullOrEmpty(region.Caption) ? ReportDefinition.Caption : region.Caption, region.Presenter as TablePresenter, headerStyle);
            }
            return workbook;
        }

        private static void WriteSheet(XLWorkbook workbook, string caption, TablePresenter presenter, int headerStyle)
        {
            QueryResult result = ReportQueryResult;
            XLSheet sheet = workbook.AddSheet(Translate(caption));

            // The columns that are exported, each with the first definition whose section holds it.
            var columns = result.Columns
                .Where(c => !result.ColumnExcluded(c, presenter))
                .Select(c => new { Column = c, Definition = presenter?.TableColumnDefinitions.FirstOrDefault(d => result.GetColumnsFromSection(d.MatchSection).Contains(c)) })
                .Where(c => c.Definition == null || !c.Definition.ExcludeFromExcelExport)
                .ToList();
            bool rowHeaders = presenter == null || presenter.ShowRowHeaders;
            int firstColumn = rowHeaders ? 2 : 1;

            double?[] widths = columns.Select(c => double.TryParse(c.Definition?.ExcelWidth, NumberStyles.Float, CultureInfo.InvariantCulture, out double width) ? width : (double?)null).ToArray();
            if (widths.Any(w => w.HasValue))
            {
                if (rowHeaders)
                {
                    sheet.AddColumn(DefaultColumnWidth);
                }
                foreach (double? w in widths)
                {
                    sheet.AddColumn(w ?? DefaultColumnWidth);
                }
            }

            var filters = (QueryFilters ?? new List<PellalixExcelFilter>()).Concat(ContextFilters ?? new List<PellalixExcelFilter>()).ToList();
            if (!_skipHeaders && (ReportDefinition == null || ReportDefinition.ExportFilterInformationToExcel) && filters.Count > 0)
            {
                foreach (PellalixExcelFilter filter in filters)
                {
                    XLRow filterRow = sheet.AddRow();
                    filterRow.AddCell().Value = Translate(filter.FilterCaption);
                    filterRow.AddCell().Value = string.Join(", ", filter.FilterMembers.Select(Translate));
                }
                sheet.AddRow();
            }

            if (presenter == null || presenter.ShowColumnHeaders)
            {
                XLRow headerRow = sheet.AddRow();
                if (rowHeaders)
                {
                    headerRow.AddCell().Style = headerStyle;
                }
                foreach (var c in columns)
                {
                    XLCell cell = headerRow.AddCell();
                    cell.Value = Translate(string.IsNullOrEmpty(c.Definition?.Caption) ? c.Column.Caption : c.Definition.Caption);
                    cell.Style = headerStyle;
                }
            }

            int?[] styles = columns.Select(c => NumberFormatStyle(workbook.Styles, c.Definition)).ToArray();
            List<QueryRow> rows = result.Rows.Where(r => !result.RowExcluded(r, presenter)).ToList();
            int topDepth = rows.Count > 0 ? rows.Min(r => RowDepth(r)) : 0;
            if (rows.Any(r => RowDepth(r) > topDepth))
            {
                // Children follow their parent in the result, so the outline buttons go above.
                sheet.SummaryBelow = false;
            }

            int firstRow = sheet.Rows.Count + 1;
            QueryCell[,] cells = result.GetFlatCells();
            foreach (QueryRow row in rows)
            {
                XLRow dataRow = RowDepth(row) > topDepth ? sheet.AddRow(Math.Min(RowDepth(row) - topDepth, 7)) : sheet.AddRow();
                if (rowHeaders)
                {
                    dataRow.AddCell().Value = Translate(row.Caption);
                }
                for (int i = 0; i < columns.Count; i++)
                {
                    XLCell cell = dataRow.AddCell();
                    int columnIndex = columns[i].Column.Index;
                    QueryCell queryCell = row.Index < cells.GetLength(0) && columnIndex < cells.GetLength(1) ? cells[row.Index, columnIndex] : null;
                    if (queryCell == null)
                    {
                        continue;
                    }
                    if (queryCell.Value.HasValue && double.IsFinite(queryCell.Value.Value))
                    {
                        cell.Value = queryCell.Value.Value;
                        cell.Style = styles[i];
                    }
                    else if (!string.IsNullOrEmpty(queryCell.FormattedValue))
                    {
                        cell.Value = queryCell.FormattedValue;
                    }
                }
            }

            if (rows.Count > 0)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    string name = StringFunctions.GetExcelColumnName(firstColumn + i);
                    sheet.AddConditionalFormatting(name + firstRow + ":" + name + (firstRow + rows.Count - 1), columns[i].Definition);
                }
                sheet.InsertConditionalFormatting();
            }
        }

        /// <summary>
        /// The style index of the column's number format, or null when it has none or formatting is
        /// switched off for the report or the column.
        /// </summary>
        private static int? NumberFormatStyle(XLStyles styles, TableColumnDefinition definition)
        {
            if (definition == null || string.IsNullOrEmpty(definition.FormatString) || ExcelIgnoreFormatString == true || definition.IgnoreExcelFormatting)
            {
                return null;
            }
            XLNumberFormat numberFormat = new XLNumberFormat();
            numberFormat.SetDotNetFormat(definition.FormatString, typeof(double));
            if (string.IsNullOrEmpty(numberFormat.FormatCode))
            {
                return null;
            }
            int numberFormatId = styles.AddValue(numberFormat);
            return styles.AddValue(new XLCellFormat { NumberFormatId = numberFormatId, ApplyNumberFormat = true, FontId = 0, FillId = 0, BorderId = 0 });
        }

        private static int RowDepth(QueryRow row)
        {
            return row.Members.Count > 0 ? row.Members[row.Members.Count - 1].LevelDepth : 0;
        }

        /// <summary>
        /// A text in translation tags, "[[Sales]]", is looked up in Translations, then in the
        /// FlatTranslations of LanguageCode, by its id with or without the tags; an untranslated one
        /// loses its tags. Other texts are returned as they are, null as empty.
        /// </summary>
        private static string Translate(string text)
        {
            if (string.IsNullOrEmpty(text) || !text.StartsWith("[[") || !text.EndsWith("]]"))
            {
                return text ?? string.Empty;
            }
            string id = StringFunctions.RemoveTranslationTags(text);
            string translated;
            if (Translations != null && (Translations.TryGetValue(text, out translated) || Translations.TryGetValue(id, out translated)) && !string.IsNullOrEmpty(translated))
            {
                return translated;
            }
            FlatTranslation flat = FlatTranslations?.FirstOrDefault(t => (t.Id == text || t.Id == id) && string.Equals(t.Lang, LanguageCode, StringComparison.OrdinalIgnoreCase));
            return flat != null && !string.IsNullOrEmpty(flat.Text) ? flat.Text : id;
        }
    }
}
