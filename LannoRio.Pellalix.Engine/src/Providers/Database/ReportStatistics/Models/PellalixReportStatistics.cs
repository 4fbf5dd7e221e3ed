/*
 * Holds one report-request statistics record and turns it into a single INSERT for the
 * dbo.PellalixReportStatistics table. The caller fills the properties, then reads
 * SqlInsertStatement, which builds the column list and the value list side by side. Only string
 * properties that are non-null and non-empty get a column, and RequestDuration always gets one.
 * Each string value is wrapped in single quotes after SQLStatements.RemoveHarmfulSQLCharacters
 * doubles any quotes inside it.
 */
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;
using System.Text;

namespace LannoRio.Pellalix.Engine.Providers.Database.ReportStatistics.Models
{
    public class PellalixReportStatistics
    {
        public string? InteractionGUID { get; set; }
        public string? UserName { get; set; }
        public string? LoginUserName { get; set; }
        public string? ReportContainerId { get; set; }
        public string? ReportContainerName { get; set; }
        public string? ReportContainerCaption { get; set; }
        public string? ReportName { get; set; }
        public string? ReportId { get; set; }
        public string? QueryId { get; set; }
        public string? ReportCaption { get; set; }
        /// <summary>
        /// Written unquoted to the Duration column on every build, including when it is 0.
        /// </summary>
        public long RequestDuration { get; set; }
        public string? CustomerID { get; set; }
        public string? SiteName { get; set; }
        public string? RequestName { get; set; }
        public string? MachineName { get; set; }
        public string? ApplicationVersion { get; set; }
        public string? UserAgent { get; set; }
        public string? ClientBrowser { get; set; }
        public string? ClientBrowserVersion { get; set; }

        /// <summary>
        /// Rebuilt on every read, so changes to the properties show up in the next read.
        /// </summary>
        public string SqlInsertStatement
        {
            get { return BuildSqlStatement(); }
        }

        /// <summary>
        /// Two builders run in step: each included field appends its column name to sbFirst and its
        /// value to sbSecond in the same order, so the nth column lines up with the nth value. A
        /// null or empty string is treated as absent and its column is left out of the statement.
        /// Reordering one builder's appends without the other would misalign columns and values.
        /// </summary>
        private string BuildSqlStatement()
        {
            StringBuilder sbFirst = new StringBuilder();
            StringBuilder sbSecond = new StringBuilder();
            sbFirst.AppendLine("INSERT INTO [dbo].[PellalixReportStatistics] ( ");
            sbSecond.AppendLine(" VALUES ( ");

            if (!string.IsNullOrEmpty(InteractionGUID))
            {
                sbFirst.AppendLine("InteractionGUID,");
                // Quotes inside the value are doubled before it is wrapped, so a value of it's
                // becomes 'it''s' in the SQL.
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(InteractionGUID) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(UserName))
            {
                sbFirst.AppendLine("UserName,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(UserName) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(LoginUserName))
            {
                sbFirst.AppendLine("LoginUserName,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(LoginUserName) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(ReportContainerId))
            {
                sbFirst.AppendLine("ReportContainerId,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(ReportContainerId) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(ReportContainerName))
            {
                sbFirst.AppendLine("ReportContainerName,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(ReportContainerName) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(ReportContainerCaption))
            {
                sbFirst.AppendLine("ReportContainerCaption,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(ReportContainerCaption) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(ReportId))
            {
                sbFirst.AppendLine("ReportId,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(ReportId) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(ReportName))
            {
                sbFirst.AppendLine("ReportName,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(ReportName) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(ReportCaption))
            {
                sbFirst.AppendLine("ReportCaption,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(ReportCaption) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(QueryId))
            {
                sbFirst.AppendLine("QueryId,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(QueryId) + "'" + ",");
            }
            // Duration is added whatever the other fields hold, so the column list is never empty
            // and the parentheses always enclose at least one column.
            sbFirst.AppendLine("Duration,");
            sbSecond.AppendLine(RequestDuration.ToString() + ",");
            if (!string.IsNullOrEmpty(CustomerID))
            {
                sbFirst.AppendLine("CustomerID,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(CustomerID) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(SiteName))
            {
                sbFirst.AppendLine("SiteName,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(SiteName) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(RequestName))
            {
                sbFirst.AppendLine("RequestName,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(RequestName) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(MachineName))
            {
                sbFirst.AppendLine("MachineName,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(MachineName) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(UserAgent))
            {
                sbFirst.AppendLine("UserAgent,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(UserAgent) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(ClientBrowser))
            {
                sbFirst.AppendLine("ClientBrowser,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(ClientBrowser) + "'" + ",");
            }
            if (!string.IsNullOrEmpty(ClientBrowserVersion))
            {
                sbFirst.AppendLine("ClientBrowserVersion,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(ClientBrowserVersion) + "'" + ",");
            }
            // ApplicationVersion is appended last even though it is declared earlier; only the
            // matching order of the two builders matters, not the property order.
            if (!string.IsNullOrEmpty(ApplicationVersion))
            {
                sbFirst.AppendLine("ApplicationVersion,");
                sbSecond.AppendLine("'" + SQLStatements.RemoveHarmfulSQLCharacters(ApplicationVersion) + "'" + ",");
            }

            // AppendLine leaves a newline after the last comma, so Trim must run first for
            // TrimEnd(',') to reach it: "...MachineName,\r\n" becomes "...MachineName" and then
            // "...MachineName ) ".
            var firstPart = sbFirst.ToString().Trim().TrimEnd(',') + " ) ";
            var secondPart = sbSecond.ToString().Trim().TrimEnd(',') + " ) ";

            // With only RequestDuration = 120 set, the result is "INSERT INTO
            // [dbo].[PellalixReportStatistics] ( \r\nDuration )  VALUES ( \r\n120 ) ".
            return firstPart + " " + secondPart;
        }
    }
}
