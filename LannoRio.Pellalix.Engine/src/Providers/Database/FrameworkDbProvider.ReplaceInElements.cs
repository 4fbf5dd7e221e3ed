/*
 * Performs a case-insensitive find-and-replace of one string across a single stored folder, menu
 * group, filter, image, menu or template group row. It covers the row's name or caption,
 * description, internal name and, for filters, menus and template groups, its XML body. Each id
 * overload reads the row, rewrites the text through ReplaceCaseInsensitive and the XML through
 * ReplaceNodeValueAndAttributes, then writes the row back. All kinds but menus also get a new
 * update timestamp. The element overloads log start and end, delegate by the element's ID, and
 * store any escaping exception in SQLErrorMessage before rethrowing. All id overloads need
 * QueryConnection set, and they share one set of result rules. They return false on an empty
 * statement, a null table, more than one row or any failure while rewriting; otherwise they return
 * true, including when no row matches.
 */
using Microsoft.Extensions.Logging;
using LannoRio.Pellalix.Engine.Schemas.Database;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using Pellalix.Engine.Providers.Database;
using System.Data.SqlTypes;

namespace LannoRio.Pellalix.Engine.Providers.Database;

public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
{
    /// <summary>
    /// Reads the folder row by id, rewrites caption, description and internal name, and returns the
    /// new caption through the out parameter; caption stays empty unless the write call returns.
    /// </summary>
    private bool ReplaceInFolder(string folderId, string from, string to, out string caption)
    {
        caption = string.Empty;
        DataTable dt;
        string sql = string.Empty;

        // Thrown instead of returned as false, and outside the try below, so it reaches the caller
        // rather than becoming a false result.
        if (this.QueryConnection == null)
            throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");

        sql = SQLStatements.GetFolders(folderId, PellalixEntityType.Unknown);

        if (string.IsNullOrEmpty(sql))
        {
            log.LogError("SQLStatements returned null or empty SQL statement");
            return false;
        }

        // Runs outside the try in the loop, so anything this call throws leaves the method instead
        // of being logged and turned into false.
        dt = this.sqlQuery.ExecuteReadSQL(sql, this.QueryConnection);

        if (dt == null)
        {
            log.LogError("ExecuteReadSQL returned null table");
            return false;
        }

        // A duplicate id is refused before anything is written; a result with zero rows passes
        // this check and simply skips the loop.
        if (dt.Rows.Count > 1)
        {
            log.LogError($"Found more than one match for id {folderId}");
            return false;
        }

        // The body runs at most once because it returns on both success and failure; with no rows
        // the method falls through to the final true with caption empty and no update sent.
        foreach (DataRow row in dt.Rows)
        {
            try
            {
                string FolderCaption = GetDataRowField<string>(row, "FolderCaption");
                string FolderDescription = GetDataRowField<string>(row, "FolderDescription");
                string InternalName = GetDataRowField<string>(row, "InternalName");
                string UpdatedDate = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}", GetDateTimeDataRowField(row, "UpdatedDate"));

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read folder " + folderId + " from the database.");

                // Null columns stay null instead of being passed on, because
                // ReplaceCaseInsensitive dereferences its input whenever from is non-empty; the
                // nulls then go into the update as they are.
                FolderCaption = FolderCaption != null ? ReplaceCaseInsensitive(FolderCaption, from, to) : null;
                FolderDescription = FolderDescription != null ? ReplaceCaseInsensitive(FolderDescription, from, to) : null;
                InternalName = InternalName != null ? ReplaceCaseInsensitive(InternalName, from, to) : null;
                // The timestamp written is the current local time; wrapping it in SqlDateTime
                // rounds it to SQL Server datetime precision (steps of about 3.33 ms), and an
                // out-of-range value throws into the catch below.
                UpdatedDate = Utilities.CreateDBDateStringValue(new SqlDateTime(DateTime.Now).Value);

                string statement = SQLStatements.UpdateFolderByColumns(folderId, FolderCaption, FolderDescription, InternalName, UpdatedDate);
                this.sqlQuery.ExecuteWriteSQL(statement, this.QueryConnection, true);
                // Set only after the write call has returned, so a failed write leaves caption
                // empty.
                caption = FolderCaption;

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Saved changed folder " + folderId + " to the database.");

                return true;
            }
            catch (Exception ex)
            {
                // Any failure while reading fields, replacing or writing is logged and reported as
                // false, with no message stored in SQLErrorMessage.
                log.LogError(ex, string.Empty);
                return false;
            }            
        }

        return true;
    }

    /// <summary>
    /// Element overload for menu groups: delegates by elem.ID and wraps the call with debug logging
    /// and error capture.
    /// </summary>
    private bool ReplaceInMenuGroup(IPellalixBaseElement elem, string from, string to, out string caption)
    {
        if (log.IsEnabled(LogLevel.Debug))
            log.LogDebug("Start ReplaceInMenuGroup");
        try
        {
            return ReplaceInMenuGroup(elem.ID, from, to, out caption);
        }
        catch (Exception exception)
        {
            // Only exceptions that escape the id overload get here, such as the null connection
            // check; the message is stored, and the bare throw keeps the original stack trace.
            this.SQLErrorMessage = exception.GetExceptionMessage();
            throw;
        }
        finally
        {
            // In finally so the end entry is logged whether the call returns true, returns false
            // or throws.
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("End ReplaceInMenuGroup");        
        }
    }

    /// <summary>
    /// Same read, replace and write sequence as folders, applied to the menu group's name,
    /// description and internal name; caption receives the replaced name.
    /// </summary>
    private bool ReplaceInMenuGroup(string menuGroupId, string from, string to, out string caption)
    {
        caption = string.Empty;
        DataTable dt;
        string sql = string.Empty;

        if (this.QueryConnection == null)
            throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");

        sql = SQLStatements.GetMenuGroup(menuGroupId);

        if (string.IsNullOrEmpty(sql))
        {
            log.LogError("SQLStatements returned null or empty SQL statement");
            return false;
        }

        dt = this.sqlQuery.ExecuteReadSQL(sql, this.QueryConnection);

        if (dt == null)
        {
            log.LogError("ExecuteReadSQL returned null table");
            return false;
        }

        // Refuses an ambiguous id before any write; zero rows skip the loop and end in true with
        // nothing changed.
        if (dt.Rows.Count > 1)
        {
            log.LogError($"Found more than one match for id {menuGroupId}");
            return false;
        }

        foreach (DataRow row in dt.Rows)
        {
            try
            {
                string MenuGroupName = GetDataRowField<string>(row, "MenuGroupName");
                string MenuGroupDescription = GetDataRowField<string>(row, "MenuGroupDescription");
                string InternalName = GetDataRowField<string>(row, "InternalName");
                string UpdatedDate = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}", GetDateTimeDataRowField(row, "UpdatedDate"));

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read menugroup " + menuGroupId + " from the database.");

                MenuGroupName = MenuGroupName != null ? ReplaceCaseInsensitive(MenuGroupName, from, to) : null;
                MenuGroupDescription = MenuGroupDescription != null ? ReplaceCaseInsensitive(MenuGroupDescription, from, to) : null;
                InternalName = InternalName != null ? ReplaceCaseInsensitive(InternalName, from, to) : null;
                // Current local time rounded to SQL Server datetime precision; it is the only
                // timestamp that reaches the update statement.
                UpdatedDate = Utilities.CreateDBDateStringValue(new SqlDateTime(DateTime.Now).Value);

                string statement = SQLStatements.UpdateMenuGroupByColumns(menuGroupId, MenuGroupName, MenuGroupDescription, InternalName, UpdatedDate);
                this.sqlQuery.ExecuteWriteSQL(statement, this.QueryConnection, true);
                caption = MenuGroupName;

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Saved changed menugroup " + menuGroupId + " to the database.");

                return true;
            }
            catch (Exception ex)
            {
                // Failures inside the rewrite become false here and never reach the element
                // overload, so its catch and SQLErrorMessage only see failures thrown before the
                // loop.
                log.LogError(ex, string.Empty);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Element overload for filters, adding the original and resulting XML to the out values; same
    /// logging, error capture and rethrow as the other element overloads.
    /// </summary>
    private bool ReplaceInFilter(IPellalixBaseElement elem, string from, string to, out string originalXml, out string resultingXml, out string caption)
    {
        if (log.IsEnabled(LogLevel.Debug))
            log.LogDebug("Start ReplaceInFilter");
        try
        {
            return ReplaceInFilter(elem.ID, from, to, out originalXml, out resultingXml, out caption);
        }
        catch (Exception exception)
        {
            // Stores the message of exceptions thrown before the id overload's loop, such as the
            // null connection check, then rethrows them unchanged.
            this.SQLErrorMessage = exception.GetExceptionMessage();
            throw;
        }
        finally
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("End ReplaceInFilter");
        }
    }

    /// <summary>
    /// Reads one filter row and rewrites its XML, name, description and internal name; originalXml,
    /// resultingXml and caption all start empty so every early return leaves them defined.
    /// </summary>
    private bool ReplaceInFilter(string filterId, string from, string to, out string originalXml, out string resultingXml, out string caption)
    {
        originalXml = resultingXml = caption = string.Empty;
        DataTable dt;
        string sql = string.Empty;

        if (this.QueryConnection == null)
            throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");

        sql = SQLStatements.GetFilter(filterId);

        if (string.IsNullOrEmpty(sql))
        {
            log.LogError("SQLStatements returned null or empty SQL statement");
            return false;
        }

        dt = this.sqlQuery.ExecuteReadSQL(sql, this.QueryConnection);

        if (dt == null)
        {
            log.LogError("ExecuteReadSQL returned null table");
            return false;
        }

        if (dt.Rows.Count > 1)
        {
            log.LogError($"Found more than one match for id {filterId}");
            return false;
        }

        foreach (DataRow row in dt.Rows)
        {
            try
            {
                // Unlike the text fields below, this value is not null-checked before use.
                string FilterXML = GetDataRowField<string>(row, "FilterXML");
                string FilterName = GetDataRowField<string>(row, "FilterName");
                string FilterDescription = GetDataRowField<string>(row, "FilterDescription");
                string InternalName = GetDataRowField<string>(row, "InternalName");
                string UpdatedDate = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}", GetDateTimeDataRowField(row, "UpdatedDate"));

                // Captured before the rewrite so the caller can compare both versions; it stays
                // set even when a later step fails and false is returned, while resultingXml then
                // stays empty.
                originalXml = FilterXML;

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read filter " + filterId + " from the database.");

                // A null or malformed FilterXML makes XDocument.Parse throw, which the catch below
                // turns into false before any update is sent.
                FilterXML = ReplaceNodeValueAndAttributes(FilterXML, from, to);
                FilterName = FilterName != null ? ReplaceCaseInsensitive(FilterName, from, to) : null;
                FilterDescription = FilterDescription != null ? ReplaceCaseInsensitive(FilterDescription, from, to) : null;
                InternalName = InternalName != null ? ReplaceCaseInsensitive(InternalName, from, to) : null;
                UpdatedDate = Utilities.CreateDBDateStringValue(new SqlDateTime(DateTime.Now).Value);

                // The filter update also carries UserName alongside the replaced columns and the
                // new timestamp.
                string statement = SQLStatements.UpdateFilterByColumns(filterId, FilterName, FilterXML, FilterDescription, InternalName, UpdatedDate, UserName);
                this.sqlQuery.ExecuteWriteSQL(statement, this.QueryConnection, true);
                // Assigned only after the write call returns, so a non-empty resultingXml means
                // the update was sent.
                resultingXml = FilterXML;
                caption = FilterName;

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Saved changed filter " + filterId + " to the database.");

                return true;
            }
            catch (Exception ex)
            {
                log.LogError(ex, string.Empty);
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// Element overload for images: delegates by elem.ID, logs start and end, and records escaping
    /// exceptions in SQLErrorMessage before rethrowing.
    /// </summary>
    private bool ReplaceInImage(IPellalixBaseElement elem, string from, string to, out string caption)
    {
        if (log.IsEnabled(LogLevel.Debug))
            log.LogDebug("Start ReplaceInImage");
        try
        {
            return ReplaceInImage(elem.ID, from, to, out caption);
        }
        catch (Exception exception)
        {
            this.SQLErrorMessage = exception.GetExceptionMessage();
            throw;
        }
        finally
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("End ReplaceInImage");
        }
    }

    /// <summary>
    /// Rewrites the image row's name, description and internal name; no image content is touched,
    /// and caption receives the replaced name.
    /// </summary>
    private bool ReplaceInImage(string imageId, string from, string to, out string caption)
    {
        caption = string.Empty;
        DataTable dt;
        string sql = string.Empty;

        if (this.QueryConnection == null)
            throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");

        sql = SQLStatements.GetImage(imageId);

        if (string.IsNullOrEmpty(sql))
        {
            log.LogError("SQLStatements returned null or empty SQL statement");
            return false;
        }

        dt = this.sqlQuery.ExecuteReadSQL(sql, this.QueryConnection);

        if (dt == null)
        {
            log.LogError("ExecuteReadSQL returned null table");
            return false;
        }

        // Stops on a duplicate id before writing; an unknown id yields zero rows and a true result
        // with caption empty.
        if (dt.Rows.Count > 1)
        {
            log.LogError($"Found more than one match for id {imageId}");
            return false;
        }

        foreach (DataRow row in dt.Rows)
        {
            try
            {
                string ImageName = GetDataRowField<string>(row, "ImageName");
                string ImageDescription = GetDataRowField<string>(row, "ImageDescription");
                string InternalName = GetDataRowField<string>(row, "InternalName");
                string UpdatedDate = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}", GetDateTimeDataRowField(row, "UpdatedDate"));

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read image " + imageId + " from the database.");

                ImageName = ImageName != null ? ReplaceCaseInsensitive(ImageName, from, to) : null;
                ImageDescription = ImageDescription != null ? ReplaceCaseInsensitive(ImageDescription, from, to) : null;
                InternalName = InternalName != null ? ReplaceCaseInsensitive(InternalName, from, to) : null;
                UpdatedDate = Utilities.CreateDBDateStringValue(new SqlDateTime(DateTime.Now).Value);

                // Like filters and template groups, the image update passes UserName with the
                // replaced columns and new timestamp.
                string statement = SQLStatements.UpdateImageByColumns(imageId, ImageName, ImageDescription, InternalName, UpdatedDate, UserName);
                this.sqlQuery.ExecuteWriteSQL(statement, this.QueryConnection, true);
                caption = ImageName;

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Saved changed image " + imageId + " to the database.");

                return true;
            }
            catch (Exception ex)
            {
                // Logged and turned into false, so callers see only the boolean and the log entry
                // for these failures.
                log.LogError(ex, string.Empty);
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// Element overload for menus; it takes the menu type rather than the base element interface
    /// but otherwise follows the same logging and rethrow pattern.
    /// </summary>
    private bool ReplaceInMenu(ReportDefinition.Menu.Menu elem, string from, string to, out string originalXml, out string resultingXml, out string caption)
    {
        if (log.IsEnabled(LogLevel.Debug))
            log.LogDebug("Start ReplaceInMenu");
        try
        {
            return ReplaceInMenu(elem.ID, from, to, out originalXml, out resultingXml, out caption);
        }
        catch (Exception exception)
        {
            this.SQLErrorMessage = exception.GetExceptionMessage();
            throw;
        }
        finally
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("End ReplaceInMenu");
        }
    }

    /// <summary>
    /// Reads only the menu's XML, name and description, so the update sends no internal name,
    /// timestamp or user name for menus.
    /// </summary>
    private bool ReplaceInMenu(string menuId, string from, string to, out string originalXml, out string resultingXml, out string caption)
    {
        originalXml = resultingXml = caption = string.Empty;
        DataTable dt;
        string sql = string.Empty;

        if (this.QueryConnection == null)
            throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");

        sql = SQLStatements.GetMenu(menuId);

        if (string.IsNullOrEmpty(sql))
        {
            log.LogError("SQLStatements returned null or empty SQL statement");
            return false;
        }

        dt = this.sqlQuery.ExecuteReadSQL(sql, this.QueryConnection);

        if (dt == null)
        {
            log.LogError("ExecuteReadSQL returned null table");
            return false;
        }

        // Ambiguous ids are rejected before the XML is parsed or anything is written.
        if (dt.Rows.Count > 1)
        {
            log.LogError($"Found more than one match for id {menuId}");
            return false;
        }

        foreach (DataRow row in dt.Rows)
        {
            try
            {
                string MenuXML = GetDataRowField<string>(row, "MenuXML");
                string MenuName = GetDataRowField<string>(row, "MenuName");
                string MenuDescription = GetDataRowField<string>(row, "MenuDescription");

                // Kept before the rewrite; if parsing or the write later fails, the caller still
                // gets this value with false.
                originalXml = MenuXML;

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read menu " + menuId + " from the database.");

                // Parsed and re-serialized even when from does not occur, so the stored XML may
                // change formatting on every call.
                MenuXML = ReplaceNodeValueAndAttributes(MenuXML, from, to);

                MenuName = MenuName != null ? ReplaceCaseInsensitive(MenuName, from, to) : null;
                MenuDescription = MenuDescription != null ? ReplaceCaseInsensitive(MenuDescription, from, to) : null;

                string statement = SQLStatements.UpdateMenuByColumns(menuId, MenuName, MenuXML, MenuDescription);
                this.sqlQuery.ExecuteWriteSQL(statement, this.QueryConnection, true);
                resultingXml = MenuXML;
                caption = MenuName;

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Saved changed menu " + menuId + " to the database.");

                return true;
            }
            catch (Exception ex)
            {
                log.LogError(ex, string.Empty);
                return false;
            }            
        }

        return true;
    }

    /// <summary>
    /// Element overload for template groups, passing the XML out values through from the id
    /// overload.
    /// </summary>
    private bool ReplaceInTemplateGroup(IPellalixBaseElement elem, string from, string to, out string originalXml, out string resultingXml, out string caption)
    {
        if (log.IsEnabled(LogLevel.Debug))
            log.LogDebug("Start ReplaceInTemplateGroup");
        try
        {
            return ReplaceInTemplateGroup(elem.ID, from, to, out originalXml, out resultingXml, out caption);
        }
        catch (Exception exception)
        {
            this.SQLErrorMessage = exception.GetExceptionMessage();
            throw;
        }
        finally
        {
            if (log.IsEnabled(LogLevel.Debug))
                log.LogDebug("End ReplaceInTemplateGroup");
        }
    }

    /// <summary>
    /// Same XML-and-text rewrite as filters, applied to the template group's XML, name, description
    /// and internal name, with UserName and a new timestamp in the update.
    /// </summary>
    private bool ReplaceInTemplateGroup(string templateGroupId, string from, string to, out string originalXml, out string resultingXml, out string caption)
    {
        originalXml = resultingXml = caption = string.Empty;
        DataTable dt;
        string sql = string.Empty;

        if (this.QueryConnection == null)
            throw new Exception("Cannot execute SQL without a valid query connection. The query connection is null.");

        sql = SQLStatements.GetTemplateGroup(templateGroupId);

        if (string.IsNullOrEmpty(sql))
        {
            log.LogError("SQLStatements returned null or empty SQL statement");
            return false;
        }

        dt = this.sqlQuery.ExecuteReadSQL(sql, this.QueryConnection);

        if (dt == null)
        {
            log.LogError("ExecuteReadSQL returned null table");
            return false;
        }

        if (dt.Rows.Count > 1)
        {
            log.LogError($"Found more than one match for id {templateGroupId}");
            return false;
        }

        foreach (DataRow row in dt.Rows)
        {
            try
            {
                string TemplateGroupXML = GetDataRowField<string>(row, "TemplateGroupXML");
                string TemplateGroupName = GetDataRowField<string>(row, "TemplateGroupName");
                string TemplateGroupDescription = GetDataRowField<string>(row, "TemplateGroupDescription");
                string InternalName = GetDataRowField<string>(row, "InternalName");
                string UpdatedDate = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}", GetDateTimeDataRowField(row, "UpdatedDate"));

                originalXml = TemplateGroupXML;

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Read TemplateGroup " + templateGroupId + " from the database.");

                // Throws for null or malformed XML; the catch below reports that as false, and
                // originalXml stays set while resultingXml stays empty.
                TemplateGroupXML = ReplaceNodeValueAndAttributes(TemplateGroupXML, from, to);

                TemplateGroupName = TemplateGroupName != null ? ReplaceCaseInsensitive(TemplateGroupName, from, to) : null;
                TemplateGroupDescription = TemplateGroupDescription != null ? ReplaceCaseInsensitive(TemplateGroupDescription, from, to) : null;
                InternalName = InternalName != null ? ReplaceCaseInsensitive(InternalName, from, to) : null;
                UpdatedDate = Utilities.CreateDBDateStringValue(new SqlDateTime(DateTime.Now).Value);

                // Only the column values produced above reach this statement; the timestamp read
                // from the row is replaced before it.
                string statement = SQLStatements.UpdateTemplateGroupByColumns(templateGroupId, TemplateGroupName, TemplateGroupXML, TemplateGroupDescription, InternalName, UpdatedDate, UserName);
                this.sqlQuery.ExecuteWriteSQL(statement, this.QueryConnection, true);
                resultingXml = TemplateGroupXML;
                caption = TemplateGroupName;

                if (log.IsEnabled(LogLevel.Debug))
                    log.LogDebug("Saved changed TemplateGroup " + templateGroupId + " to the database.");

                return true;
            }
            catch (Exception ex)
            {
                log.LogError(ex, string.Empty);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Rewrites matching text inside element text nodes and attribute values of an XML string;
    /// element and attribute names are never changed. Returns the document re-serialized, and
    /// throws for null or unparsable input.
    /// </summary>
    private string ReplaceNodeValueAndAttributes(string xml, string from, string to)
    {
        XDocument xdoc = XDocument.Parse(xml);

        // Only nodes whose NodeType is Text are visited; CDATA sections report their own node type
        // and are left as they are, as are comments and processing instructions.
        foreach (XNode node in xdoc.DescendantNodes())
        {
            if (node.NodeType == XmlNodeType.Text)
            {
                // A node is rewritten only when a match is found under the current culture; the
                // rewrite itself matches under the invariant culture.
                if ((node as XText).Value.IndexOf(from, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    (node as XText).Value = ReplaceCaseInsensitive((node as XText).Value, from, to);
                }
            }
        }

        // Descendants includes the root element. Namespace declarations are attributes in LINQ to
        // XML, so a matching namespace URI is rewritten too.
        foreach (var xElement in xdoc.Descendants())
        {
            // Assigning attribute values changes no attribute list, so the lazy Where filter can
            // keep enumerating while values are replaced.
            foreach (var attribute in xElement.Attributes().Where(x => x.Value.IndexOf(from, StringComparison.CurrentCultureIgnoreCase) >= 0))
            {
                attribute.Value = ReplaceCaseInsensitive(attribute.Value, from, to);
            }
        }

        // ToString writes indented output without the XML declaration, so the result can differ
        // from the input even when nothing matched.
        return xdoc.ToString();
    }

    /// <summary>
    /// Replaces every case-insensitive occurrence of oldValue, scanning left to right. Example:
    /// "Sales sales" with "sales" to "Revenue" finds position 0, giving "Revenue sales", then
    /// position 8, giving "Revenue Revenue". A null str with a non-empty oldValue, or a null
    /// newValue when a match exists, throws.
    /// </summary>
    public static string ReplaceCaseInsensitive(string str, string oldValue, string newValue)
    {
        int prevPos = 0;
        string retval = str;

        // Needed to end the loop: IndexOf with an empty search string matches at the start index,
        // so the loop would never end.
        if (string.IsNullOrEmpty(oldValue))
            return retval;

        // find the first occurence of oldValue
        int pos = retval.IndexOf(oldValue, StringComparison.InvariantCultureIgnoreCase);

        // Each pass removes the match and inserts newValue at the same position, so later
        // positions shift by the length difference before the next search.
        while (pos > -1)
        {
            // remove oldValue from the string
            retval = retval.Remove(pos, oldValue.Length);

            // insert newValue in its place
            retval = retval.Insert(pos, newValue);

            // check to see if there are any more matches
            prevPos = pos + newValue.Length;
            // The search resumes after the inserted text, so a newValue containing oldValue is not
            // re-matched: "ab" with "a" to "aa" becomes "aab", then searching from 2 finds
            // nothing.
            pos = retval.IndexOf(oldValue, prevPos, StringComparison.InvariantCultureIgnoreCase);
        }

        // return the resulting string
        return retval;
    }

    /// <summary>
    /// Returns the column as invariant text such as "2020-01-31 13:05:07.250". A missing column
    /// gives an empty string and a database null gives null, so callers can tell the two apart.
    /// </summary>
    static private string GetDateTimeDataRowField(DataRow row, string fieldName)
    {
        if (!row.Table.Columns.Contains(fieldName))
            return string.Empty;

        if (row[fieldName] is DBNull)
            return null;

        // Unboxes directly, so a column holding anything but DateTime throws InvalidCastException.
        DateTime value = (DateTime)row[fieldName];
        return string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff}", value);
    }

    /// <summary>
    /// Returns default for a missing column or a database null, which is null for string. Otherwise
    /// it casts the stored value to T.
    /// </summary>
    static private T? GetDataRowField<T>(DataRow row, string fieldName)
    {
        if (!row.Table.Columns.Contains(fieldName))
            return default;

        if (row[fieldName] is DBNull)
            return default;

        // For value types this is an unboxing cast that needs the exact stored type, so reading an
        // int column as long throws InvalidCastException.
        return (T)row[fieldName];
    }
}
