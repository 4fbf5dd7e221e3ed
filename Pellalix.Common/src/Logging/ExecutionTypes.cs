/*
 * Names kinds of execution as string constants, each equal to its own name, so a value written to
 * a log reads the same as the constant. Because they are const, the strings are compiled into the
 * calling code.
 */
using Newtonsoft.Json;


namespace Pellalix.Common.Logging
{
    public static class ExecutionTypes
    {
        public const string Unknown = "Unknown";
        public const string ExecuteReportMdx = "ExecuteReportMdx";
        public const string ExecuteReportDrillDownMdx = "ExecuteReportDrillDownMdx";
        public const string ExecuteReportSortMdx = "ExecuteReportSortMdx";
        public const string ExecuteFilterMdx = "ExecuteFilterMdx";
        public const string ExecuteFilterDrillDownMdx = "ExecuteFilterDrillDownMdx";
        public const string ResolveSqlKeys = "ResolveSqlKeys";
        public const string ExportReportToPdf = "ExportReportToPdf";
        public const string ExportReportContainerToPdf = "ExportReportContainerToPdf";
        public const string ExportReportToExcel = "ExportReportToExcel";
        public const string ExportReportContainerToExcel = "ExportReportContainerToExcel";
    }
}
