/*
 * Builds T-SQL query text for reports, palettes, colors, actors, followers, languages, variables
 * and system parameters, and returns each statement as a string for a caller to run; nothing here
 * opens a connection or executes anything. The methods share no state apart from the logger and do
 * not depend on call order. String arguments are written into the text as quoted literals after
 * passing through EscapeSqlLiteral or RemoveHarmfulSQLCharacters, while numeric arguments are
 * written unquoted. Several statements read inside XML columns with the xml type's value() and
 * nodes() methods, and most methods log their start and end at debug level.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Text;
using Pellalix.Common;
using static LannoRio.Pellalix.Engine.General.SysParam;
using System.Linq;

namespace LannoRio.Pellalix.Engine.Providers.Database {
  public static partial class SQLStatements {

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' literal, e.g. O'Brien becomes
    /// O''Brien. A null input returns null, and string concatenation writes that null as nothing,
    /// so a null id ends up as the empty literal ''.
    /// </summary>
    private static string EscapeSqlLiteral(string value) {
      return value?.Replace("'", "''");
    }

    /// <summary>
    /// Finds reports whose XML references an input definition, either from an InputPresenter or
    /// from a column definition of a TablePresenter. Each arm uses CROSS APPLY nodes() to make one
    /// row per matching element and value() to read its InputDefinitionId attribute, and the outer
    /// WHERE keeps only rows equal to the given id. UNION removes duplicate rows, so a report that
    /// references the id from several elements comes back once.
    /// </summary>
    public static string GetReportsUsingInputDefinition(string inputDefinitionId) {
      // The IsEnabled check skips the LogDebug call entirely when debug logging is off.
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetReportsUsingInputDefinition"); }
      try {
        // The outer SELECT fixes the returned order as ReportId, InternalName, ReportName,
        // InputDefinitionId, which differs from the order inside the derived table.
        return "SELECT ReportId, InternalName, ReportName, InputDefinitionId FROM " +
               "(SELECT ReportId, ReportName, InternalName, " +
               "xmlData.value('(@InputDefinitionId)[1]', 'VARCHAR(8000)') as InputDefinitionId FROM Reports CROSS APPLY " +
               "ReportXML.nodes('/Report/Regions/ReportRegion/Presenter[@xsi:type=\"InputPresenter\"]') as ReportRows(xmlData)" +
               "UNION " +
               "SELECT ReportId, ReportName, InternalName, " +
               "xmlData.value('(@InputDefinitionId)[1]', 'VARCHAR(8000)') as InputDefinitionId FROM Reports CROSS APPLY " +
               "ReportXML.nodes('/Report/Regions/ReportRegion/Presenter[@xsi:type=\"TablePresenter\"]/TableColumnDefinitions/TableColumnDefinition') as ReportRows(xmlData) " +
               ") temp " +
               "WHERE InputDefinitionId = '" + EscapeSqlLiteral(inputDefinitionId) + "'";
      } catch (Exception) {
        // throw; rethrows the same exception with its stack intact, and the finally block below
        // still logs the end message, so Start and End pair up even when building fails.
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetReportsUsingInputDefinition"); }
      }
    }

    /// <summary>
    /// Lists every map presenter layer sorted by Caption; the columns are added with Append, so
    /// they share one line after SELECT, and the trailing space after UpdatedBy keeps it apart from
    /// FROM.
    /// </summary>
    public static string GetMapPresenterLayers() {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetMapPresenterLayers"); }
      try {
        StringBuilder strb = new StringBuilder();
        strb.AppendLine("SELECT");
        strb.Append("MapPresenterLayerId, ");
        strb.Append("Caption, ");
        strb.Append("Description, ");
        strb.Append("GeoJson, ");
        strb.Append("MappingId, ");
        strb.Append("MappingName, ");
        strb.Append("Dimension, ");
        strb.Append("Hierarchy, ");
        strb.Append("UniqueNameTemplate, ");
        strb.Append("CreatedDate, ");
        strb.Append("UpdatedDate, ");
        strb.Append("UpdatedBy ");

        strb.AppendLine("FROM [MapPresenterLayers]");
        strb.AppendLine("ORDER BY Caption");
        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetMapPresenterLayers"); }
      }
    }

    /// <summary>
    /// Finds reports whose MapPresenter lists the given layer under Layers/MapPresenterLayer,
    /// matching on each layer element's ID attribute. There is no UNION here, so a report that
    /// holds the same layer twice yields two rows.
    /// </summary>
    public static string GetReportsUsingMapPresenterLayer(string mapPresenterLayerId) {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetReportsUsingMapPresenterLayer"); }
      try {
        return "SELECT ReportId, InternalName, ReportName, MapPresenterLayerId FROM " +
               "(SELECT ReportId, ReportName, InternalName, " +
               "xmlData.value('(@ID)[1]', 'VARCHAR(8000)') as MapPresenterLayerId FROM Reports CROSS APPLY " +
               "ReportXML.nodes('/Report/Regions/ReportRegion/Presenter[@xsi:type=\"MapPresenter\"]/Layers/MapPresenterLayer') as ReportRows(xmlData)" +
               ") temp " +
               "WHERE MapPresenterLayerId = '" + EscapeSqlLiteral(mapPresenterLayerId) + "'";
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetReportsUsingMapPresenterLayer"); }
      }
    }

    /// <summary>
    /// Lists text styles with their system-element flags, ordered by ID.
    /// </summary>
    public static string GetTextStyles() {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetTextStyles"); }
      try {
        StringBuilder strb = new StringBuilder();
        strb.AppendLine("SELECT");
        strb.Append("ID, ");
        strb.Append("Description, ");
        strb.Append("IsSystemElement, ");
        strb.Append("SystemElementNoOverride, ");
        strb.Append("CreatedDate, ");
        strb.Append("UpdatedDate, ");
        strb.Append("UpdatedBy ");
        strb.AppendLine("FROM [TextStyles] ");
        strb.AppendLine("ORDER BY ID");
        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetTextStyles"); }
      }
    }

    /// <summary>
    /// Finds reports with a TextPresenter whose TextStyle attribute equals the given style; each
    /// matching presenter gives its own row, so one report can appear more than once.
    /// </summary>
    public static string GetReportsUsingTextStyle(string textStyle) {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetReportsUsingTextStyle"); }
      try {
        return "SELECT ReportId, InternalName, ReportName, TextStyle FROM " +
               "(SELECT ReportId, ReportName, InternalName, " +
               "xmlData.value('(@TextStyle)[1]', 'VARCHAR(8000)') as TextStyle FROM Reports CROSS APPLY " +
               "ReportXML.nodes('/Report/Regions/ReportRegion/Presenter[@xsi:type=\"TextPresenter\"]') as ReportRows(xmlData)" +
               ") temp " +
               "WHERE TextStyle = '" + EscapeSqlLiteral(textStyle) + "'";
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetReportsUsingTextStyle"); }
      }
    }

    /// <summary>
    /// Returns Followers rows whose Follows column equals Actor, ordered by Actor then Follows.
    /// </summary>
    public static string GetStoresFollowingMe(string Actor) {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetStoresFollowingMe"); }
      try {
        StringBuilder strb = new StringBuilder();
        strb.AppendLine("SELECT");
        strb.Append("Actor, ");
        strb.Append("Follows ");
        strb.AppendLine("FROM [Followers]");
        // Null and empty both skip the WHERE, so the result then covers every follower pair rather
        // than none.
        if (!String.IsNullOrEmpty(Actor)) {
          // This value goes through RemoveHarmfulSQLCharacters, not EscapeSqlLiteral, before it is
          // quoted.
          strb.AppendLine($"WHERE Follows = '{RemoveHarmfulSQLCharacters(Actor)}'");
        }
        strb.AppendLine("ORDER BY Actor, Follows");
        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetStoresFollowingMe"); }
      }
    }

    /// <summary>
    /// Counterpart of GetStoresFollowingMe that filters on the Actor column instead of Follows; a
    /// null or empty Actor again returns every pair.
    /// </summary>
    public static string GetStoresIFollow(string Actor) {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetStoresIFollow"); }
      try {
        StringBuilder strb = new StringBuilder();
        strb.AppendLine("SELECT");
        strb.Append("Actor, ");
        strb.Append("Follows ");
        strb.AppendLine("FROM [Followers]");
        if (!String.IsNullOrEmpty(Actor)) {
          strb.AppendLine($"WHERE Actor = '{RemoveHarmfulSQLCharacters(Actor)}'");
        }
        strb.AppendLine("ORDER BY Actor, Follows");
        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetStoresIFollow"); }
      }
    }

    /// <summary>
    /// Lists the distinct ConnectionID and CubeName pairs read from the Queries XML for one
    /// connection id. The XML root element differs by server type, so the XPath has to be built per
    /// type.
    /// </summary>
    internal static string GetCacheCategories(string connectionId, ServerTypes serverType) {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetCacheCategories"); }
      try {
        StringBuilder strb = new StringBuilder();

        string queryDefinitionTag;

        // Chooses the root element name spliced into every XPath below, e.g. DatabaseEngine gives
        // '(/DatabaseQueryDefinition/ConnectionID)[1]'.
        switch (serverType) {

          case ServerTypes.AnalysisServices:
            queryDefinitionTag = "QueryDefinition";
            break;

          case ServerTypes.DatabaseEngine:
            queryDefinitionTag = "DatabaseQueryDefinition";
            break;

          default:
            // Any other server type returns null instead of a statement, so callers must handle a
            // null result; the finally block still logs the end message.
            return null;
        }

        // DISTINCT collapses the queries that share one connection and cube into a single row per
        // pair.
        strb.AppendLine("SELECT DISTINCT");
        strb.Append($"QueryXML.value('(/{queryDefinitionTag}/ConnectionID)[1]', 'VARCHAR(8000)') as ConnectionID, ");
        strb.Append($"QueryXML.value('(/{queryDefinitionTag}/CubeName)[1]', 'VARCHAR(8000)') as CubeName ");
        strb.AppendLine("FROM [Queries]");
        // Repeats the value() expression rather than using the ConnectionID alias, because T-SQL
        // does not allow a select-list alias in WHERE.
        strb.AppendLine($"WHERE QueryXML.value('(/{queryDefinitionTag}/ConnectionID)[1]', 'VARCHAR(8000)') = '{EscapeSqlLiteral(connectionId)}'");
        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetCacheCategories"); }
      }
    }

    /// <summary>
    /// Returns each palette color with the Start and End values of its color, ordered by palette
    /// and then PaletteColorID. The LEFT OUTER JOIN keeps palette colors whose ColorID has no row
    /// in Colors; their Start and End come back as NULL.
    /// </summary>
    public static string GetPaletteColors() {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetPaletteColors"); }
      try {

        StringBuilder strb = new StringBuilder();

        strb.AppendLine("SELECT");
        strb.Append("a.PaletteID, ");
        strb.Append("a.ColorID, ");
        strb.Append("a.CreatedDate, ");
        strb.Append("a.CreatedBy, ");
        strb.Append("a.UpdatedDate, ");
        strb.Append("a.UpdatedBy,");
        // [End] must stay bracketed because END is a reserved word in T-SQL; [Start] is bracketed
        // the same way.
        strb.Append("b.[Start],");
        strb.AppendLine("b.[End]");
        strb.AppendLine("FROM [PaletteColors] a");
        strb.AppendLine("LEFT OUTER JOIN Colors b");
        strb.AppendLine("ON a.ColorID = b.ColorID");
        strb.AppendLine("ORDER BY PaletteID, [PaletteColorID]");
        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetPaletteColors"); }
      }
    }

    /// <summary>
    /// Plain read of every PaletteColors row, without joining Colors.
    /// </summary>
    public static string GetPaletteColorsSimple() {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetPaletteColorsSimple"); }
      try {
        StringBuilder strb = new StringBuilder();
        strb.AppendLine("SELECT");
        strb.Append("PaletteColorID, ");
        strb.Append("PaletteID, ");
        strb.Append("ColorID, ");
        strb.Append("CreatedDate, ");
        strb.Append("CreatedBy, ");
        strb.Append("UpdatedDate, ");
        strb.Append("UpdatedBy ");

        // There is no ORDER BY, so the row order is left to the database.
        strb.AppendLine("FROM PaletteColors");
        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetPaletteColorsSimple"); }
      }
    }

    /// <summary>
    /// Lists all palettes, including the IsStandardPalette flag, ordered by PaletteID.
    /// </summary>
    public static string GetPalettes() {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetPalettes"); }
      try {
        StringBuilder strb = new StringBuilder();
        strb.AppendLine("SELECT");
        strb.Append("PaletteID, ");
        strb.Append("PaletteDescription, ");
        strb.Append("IsStandardPalette, ");
        strb.Append("CreatedDate, ");
        strb.Append("CreatedBy, ");
        strb.Append("UpdatedDate, ");
        strb.Append("UpdatedBy ");
        strb.AppendLine("FROM [Palettes]");
        strb.AppendLine("ORDER BY PaletteID");
        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetPalettes"); }
      }
    }

    /// <summary>
    /// Reads one palette by id; unlike GetPalettes, this column list has no IsStandardPalette.
    /// </summary>
    public static string GetPalette(string PaletteID) {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetPalette"); }
      try {
        StringBuilder strb = new StringBuilder();
        strb.AppendLine("SELECT");
        strb.Append("PaletteID, ");
        strb.Append("PaletteDescription, ");
        strb.Append("CreatedDate, ");
        strb.Append("CreatedBy, ");
        strb.Append("UpdatedDate, ");
        strb.Append("UpdatedBy ");
        strb.AppendLine("FROM [Palettes]");
        // A null PaletteID escapes to null and string.Format writes it as empty, giving WHERE
        // PaletteID = ''.
        strb.AppendLine(string.Format("WHERE PaletteID = '{0}'", EscapeSqlLiteral(PaletteID)));
        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetPalette"); }
      }
    }

    /// <summary>
    /// Lists every row of Colors, including the bracketed [Start] and [End] columns, ordered by
    /// ColorID.
    /// </summary>
    public static string GetSystemColors() {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetSystemColors"); }
      try {
        StringBuilder strb = new StringBuilder();
        strb.AppendLine("SELECT");
        strb.Append("ColorID, ");
        strb.Append("ColorDescription, ");
        strb.Append("[Start], ");
        strb.Append("[End], ");
        strb.Append("CreatedDate, ");
        strb.Append("CreatedBy, ");
        strb.Append("UpdatedDate, ");
        strb.Append("UpdatedBy ");
        strb.AppendLine("FROM [Colors]");
        strb.AppendLine("ORDER BY ColorID");
        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetSystemColors"); }
      }
    }

    /// <summary>
    /// Reads one color by its numeric id.
    /// </summary>
    public static string GetSystemColor(short SystemColorID) {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetSystemColor"); }
      try {
        StringBuilder strb = new StringBuilder();
        strb.AppendLine("SELECT");
        strb.Append("ColorID, ");
        strb.Append("ColorDescription, ");
        strb.Append("[Start], ");
        strb.Append("[End], ");
        strb.Append("CreatedDate, ");
        strb.Append("CreatedBy, ");
        strb.Append("UpdatedDate, ");
        strb.Append("UpdatedBy ");
        strb.AppendLine("FROM [Colors]");
        // The short is written unquoted as digits, so it needs no escaping; e.g. 7 yields WHERE
        // ColorID = 7.
        strb.AppendLine(string.Format("WHERE ColorID = {0}", SystemColorID.ToString()));
        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetSystemColor"); }
      }
    }

    /// <summary>
    /// Reads the comparable-period deviation rows: each date range with its Offset.
    /// </summary>
    public static string GetComparablePeriodeDeviations() {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetComparablePeriodeDeviations"); }
      try {
        StringBuilder strb = new StringBuilder();
        strb.AppendLine("SELECT");
        strb.Append("[ComparablePeriodeDeviationID], ");
        strb.Append("[FromDate], ");
        strb.Append("[ToDate], ");
        strb.Append("[Offset] ");
        // With no WHERE and no ORDER BY, every row comes back in no set order.
        strb.AppendLine("FROM [ComparablePeriodeDeviations]");
        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetComparablePeriodeDeviations"); }
      }
    }

    /// <summary>
    /// Builds a filtered actor list from [bp].[Actors] joined to its cube reference. Each optional
    /// argument adds one condition only when given, and all of them combine with AND after the
    /// deleted-row filter, so passing nothing returns every actor without a DeletedDate, ordered by
    /// name and id.
    /// </summary>
    internal static string GetActors(string Id = null, string Name = null, int? CubeReferenceNo = null, List<string> ActorUniqueNames = null, int? WhoFollows = null, int? BeeingFollowedBy = null) {
      try {
        StringBuilder strb = new StringBuilder();
        strb.AppendLine("SELECT");
        strb.Append("a.ActorId, ");
        strb.Append("a.Name, ");
        strb.Append("a.Description, ");
        strb.Append("a.UniqueName, ");
        strb.Append("a.ActorNo, ");
        strb.Append("a.CubeReferenceNo, ");
        strb.Append("cr.CubeName as CubeReferenceName, ");
        strb.Append("cr.Name as CubeReferenceCube, ");
        strb.Append("cr.CubeDimension as CubeReferenceDimension, ");
        strb.Append("cr.CubeHierarchy as CubeReferenceHierarchy, ");
        strb.Append("cr.ConnectionId as CubeReferenceConnectionId, ");
        strb.Append("a.LastUpdatedBy, ");
        strb.Append("a.CreatedDate, ");
        strb.Append("a.UpdatedDate, ");
        strb.Append("a.DeletedDate ");

        strb.AppendLine("FROM [bp].[Actors] a");
        // The LEFT OUTER JOIN keeps actors with no cube reference; their CubeReference columns are
        // then NULL.
        strb.AppendLine("left outer join [bp].[CubeReferences] cr on (cr.CubeReferenceNo = a.CubeReferenceNo)");
        if (WhoFollows != null) {
          // Keeps only actors a for which a Followers row has ActorNo equal to WhoFollows and
          // ActorNo_FollowedBy equal to a.ActorNo; the number is written unquoted.
          strb.AppendLine($"inner join [bp].[Followers] follows on (follows.ActorNo = {WhoFollows.Value.ToString()} and follows.ActorNo_FollowedBy = a.ActorNo)");
        }
        if (BeeingFollowedBy != null) {
          // Reverse of the join above: keeps actors a that have a Followers row with a as ActorNo
          // and BeeingFollowedBy as ActorNo_FollowedBy. Both joins can be active at once, and
          // their separate aliases keep them from clashing.
          strb.AppendLine($"inner join [bp].[Followers] beeingFollowedBy on (beeingFollowedBy.ActorNo_FollowedBy = {BeeingFollowedBy.Value.ToString()} and beeingFollowedBy.ActorNo = a.ActorNo)");
        }

        // This WHERE is added unconditionally, which is why every later filter can start with AND.
        strb.AppendLine("WHERE a.DeletedDate is null");

        // A null or empty Id adds no filter rather than matching an empty id.
        if (!String.IsNullOrEmpty(Id)) { strb.AppendLine("AND a.ActorId = '" + EscapeSqlLiteral(Id) + "'"); }
        // Name is a substring match: Ann becomes LIKE '%Ann%', so Joanna matches too.
        if (!String.IsNullOrEmpty(Name)) { strb.AppendLine("AND a.Name LIKE '%" + EscapeSqlLiteral(Name) + "%'"); }
        // This line is reached only when CubeReferenceNo has a value, so the 0 fallback cannot
        // apply here.
        if (CubeReferenceNo != null) { strb.AppendLine("AND a.CubeReferenceNo = " + CubeReferenceNo.GetValueOrDefault(0).ToString()); }
        // A null list adds no filter, but an empty list still adds a condition.
        if (ActorUniqueNames != null) {
          StringBuilder names = new StringBuilder();
          foreach (string unName in ActorUniqueNames) {
            names.Append(string.Format("'{0}',", EscapeSqlLiteral(unName)));
          }
          string nameList = names.ToString();
          // Each name is quoted and followed by a comma, then the last comma is trimmed: ["A",
          // "O'B"] gives 'A','O''B'. An empty list becomes IN (NULL), which matches no row because
          // a comparison with NULL is never true; a null element is written as ''.
          strb.AppendLine("AND a.UniqueName IN (" + (ActorUniqueNames.Count == 0 ? "NULL" : nameList.Trim().TrimEnd(',')) + ")");
        }

        strb.AppendLine("ORDER BY a.Name, a.ActorId");

        return strb.ToString();
      } catch (Exception) {
        throw;
      }
    }

    /// <summary>
    /// Lists languages without a DeletedDate, with their IsEnabled and IsDefault flags, ordered by
    /// LanguageID.
    /// </summary>
    public static string GetLanguages() {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetLanguages"); }
      try {
        StringBuilder strb = new StringBuilder();
        strb.AppendLine("SELECT");
        strb.Append("LanguageID, ");
        strb.Append("LanguageName, ");
        strb.Append("IsEnabled, ");
        strb.Append("IsDefault, ");
        strb.Append("CreatedDate, ");
        strb.Append("UpdatedDate, ");
        strb.Append("UpdatedBy ");
        strb.AppendLine("FROM [Languages]");
        strb.AppendLine("WHERE DeletedDate is null");
        strb.AppendLine("ORDER BY LanguageID");

        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetLanguages"); }
      }
    }

    /// <summary>
    /// Returns a query yielding one column, unused: 0 when the translation id occurs as text in any
    /// of the aggregated XML values, 1 otherwise. The id is first escaped for the quoted literal,
    /// then REPLACE turns each [ into [[] so LIKE reads the bracket literally; e.g. [A] becomes the
    /// pattern %[[]A]% and matches the text [A]. This method does no logging and has no try block.
    /// </summary>
    public static string IsTranslationUnused(string translationId) {
      // Matches any of the translation's child id's TranslationPropertyID (e.g. [IDunitedkingdom_CHART_XAXIS1])
      string safeTranslationId = EscapeSqlLiteral(translationId);
      // Each table's XML is concatenated with string_agg into one NVARCHAR(MAX) value, so each
      // table needs one LIKE test instead of one per row. string_agg over an empty table yields
      // NULL. A NULL operand makes its LIKE unknown, and if nothing matches, the condition is not
      // true and CASE falls through to 1.
      string sql =
        $"DECLARE @totalReportXml NVARCHAR(MAX) = (SELECT string_agg(CAST(ReportXml AS NVARCHAR(MAX)), '') FROM Reports) " +
        $"DECLARE @totalReportContainerXml NVARCHAR(MAX) = (SELECT string_agg(CAST(ReportContainerXml AS NVARCHAR(MAX)), '') FROM ReportContainers) " +
        $"DECLARE @totalQueryXml NVARCHAR(MAX) = (SELECT string_agg(CAST(QueryXml AS NVARCHAR(MAX)), '') FROM Queries) " +
        $"DECLARE @totalFilterXml NVARCHAR(MAX) = (SELECT string_agg(CAST(QueryXml AS NVARCHAR(MAX)), '') FROM Queries) " +
        $"DECLARE @totalMenuXml NVARCHAR(MAX) = (SELECT string_agg(CAST(MenuXml AS NVARCHAR(MAX)), '') FROM Menus) " +
        $"DECLARE @totalTileTemplateXml NVARCHAR(MAX) = (SELECT string_agg(CAST(TileTemplateXML AS NVARCHAR(MAX)), '') FROM TileTemplates) " +
        $"DECLARE @totalTemplateGroupXml NVARCHAR(MAX) = (SELECT string_agg(CAST(TemplateGroupXML AS NVARCHAR(MAX)), '') FROM TemplateGroups) " +
        $"DECLARE @totalInputXML NVARCHAR(MAX) = (SELECT string_agg(CAST(InputXML AS NVARCHAR(MAX)), '') FROM InputDefinitions) " +
        $"SELECT CASE " +
        $"WHEN (@totalReportXml LIKE CONCAT('%', REPLACE('{safeTranslationId}', '[', '[[]'), '%') " +
        $"OR @totalReportContainerXml LIKE CONCAT('%', REPLACE('{safeTranslationId}', '[', '[[]'), '%') " +
        $"OR @totalQueryXml LIKE CONCAT('%', REPLACE('{safeTranslationId}', '[', '[[]'), '%') " +
        $"OR @totalFilterXml LIKE CONCAT('%', REPLACE('{safeTranslationId}', '[', '[[]'), '%') " +
        $"OR @totalmenuXml LIKE CONCAT('%', REPLACE('{safeTranslationId}', '[', '[[]'), '%') " +
        $"OR @totalTileTemplateXml LIKE CONCAT('%', REPLACE('{safeTranslationId}', '[', '[[]'), '%') " +
        $"OR @totalTemplateGroupXml LIKE CONCAT('%', REPLACE('{safeTranslationId}', '[', '[[]'), '%') " +
        $"OR @totalInputXML LIKE CONCAT('%', REPLACE('{safeTranslationId}', '[', '[[]'), '%') " +
        $")" +
        $" THEN 0 ELSE 1 END AS unused";

      // The text is returned unexecuted; the caller runs it and reads the unused column.
      return sql;
    }

    /// <summary>
    /// Reads global variables without a DeletedDate, narrowed to one VariableID when given; a null
    /// or empty id returns all of them, ordered by VariableID.
    /// </summary>
    public static string GetGlobalVariables(string variableID) {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetGlobalVariables"); }
      try {
        StringBuilder strb = new StringBuilder();

        strb.AppendLine("SELECT");
        strb.Append("VariableID, ");
        strb.Append("VariableDescription, ");
        strb.Append("VariableValue, ");
        strb.Append("VariableType, ");
        strb.Append("CreatedDate, ");
        strb.Append("CreatedBy, ");
        strb.Append("UpdatedDate, ");
        strb.Append("UpdatedBy ");
        strb.AppendLine("FROM [GlobalVariables]");
        strb.AppendLine("WHERE DeletedDate is null");
        // Joined with AND because the DeletedDate condition above has already opened the WHERE.
        if (!String.IsNullOrEmpty(variableID)) { strb.AppendLine("AND VariableID = '" + EscapeSqlLiteral(variableID) + "'"); }
        strb.AppendLine("ORDER BY VariableID");

        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetGlobalVariables"); }
      }
    }

    /// <summary>
    /// Reads reporting elements including their XML, all of them when the id is null or empty,
    /// otherwise the one with that id, ordered by name.
    /// </summary>
    public static string GetReportingElements(string reportingElementID) {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetReportingElements"); }
      try {
        StringBuilder strb = new StringBuilder();

        strb.AppendLine("SELECT");
        strb.Append("ReportingElementID, ");
        strb.Append("ReportingElementName, ");
        strb.Append("ReportingElementDescription, ");
        strb.Append("ReportingElementXML, ");
        strb.Append("ReportingElementType, ");
        strb.Append("CreatedDate, ");
        strb.Append("UpdatedDate ");
        strb.AppendLine("FROM ReportingElements");
        // Here the id filter is the first condition, so it opens the WHERE itself.
        if (!String.IsNullOrEmpty(reportingElementID)) { strb.AppendLine("WHERE ReportingElementID = '" + EscapeSqlLiteral(reportingElementID) + "'"); }
        strb.AppendLine("ORDER BY ReportingElementName");

        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetReportingElements"); }
      }
    }

    /// <summary>
    /// SysParamType.All means no type filter. The ParameterID filter must then open its own
    /// WHERE; otherwise it is joined with AND.
    /// </summary>
    public static string GetSystemParameters(SysParamType paramType, string paramId) {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetSystemParameters"); }
      try {
        StringBuilder strb = new StringBuilder();

        strb.AppendLine("SELECT");
        strb.Append("ParameterID, ");
        strb.Append("ParameterValue, ");
        strb.Append("ParameterType, ");
        strb.Append("ParameterEdittype, ");
        strb.Append("ParameterTooltip, ");
        strb.Append("HiddenInList ");
        strb.AppendLine("FROM SystemParameters");
        // paramType.ToString() gives the enum member's name, which is compared as text with the
        // ParameterType column.
        if (paramType != SysParamType.All) { strb.AppendLine("WHERE ParameterType = '" + paramType.ToString() + "'"); }
        if (!String.IsNullOrEmpty(paramId)) {
          if (paramType != SysParamType.All) { strb.AppendLine("AND "); } else { strb.AppendLine("WHERE "); }
          // Append adds no line break, so the trailing space keeps the closing quote apart from
          // the ORDER BY that follows.
          strb.Append(" ParameterID = '" + SQLStatements.RemoveHarmfulSQLCharacters(paramId) + "' ");
        }
        strb.AppendLine("ORDER BY ParameterID");

        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetSystemParameters"); }
      }
    }

    /// <summary>
    /// Reads one report by id together with the XML, type and system-element flags of its query.
    /// Most columns carry a rep. or quer. prefix, and the two IsSystemElement and
    /// SystemElementNoOverride pairs get Report and Query aliases so they stay distinct in the
    /// result.
    /// </summary>
    public static string GetReport(string reportID) {
      if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start GetReport"); }
      try {
        StringBuilder strb = new StringBuilder();

        strb.AppendLine("SELECT");
        strb.Append("ReportID, ");
        strb.Append("ReportName, ");
        strb.Append("rep.InternalName, ");
        strb.Append("rep.CachePolicy, ");
        strb.Append("rep.Hidden, ");
        strb.Append("ReportXML, ");
        strb.Append("rep.IsSystemElement as ReportIsSystemElement, ");
        strb.Append("rep.SystemElementNoOverride as ReportSystemElementNoOverride, ");
        strb.Append("rep.CreatedDate, ");
        strb.Append("rep.DeletedDate, ");
        // Style 121 is the ODBC canonical format with milliseconds, yyyy-mm-dd hh:mi:ss.mmm,
        // applied when UpdatedDate is converted to DateTime.
        strb.Append("Convert(DateTime,rep.UpdatedDate,121) AS UpdatedDate, ");
        strb.Append("ReportTypeID, ");
        strb.Append("rep.FolderID, ");
        strb.Append("ReportLastPublished, ");
        strb.Append("rep.QueryID, ");
        strb.Append("rep.ReportDescription, ");
        strb.AppendLine("quer.QueryXML,");
        strb.AppendLine("quer.QueryTypeID, ");
        strb.Append("quer.IsSystemElement as QueryIsSystemElement, ");
        strb.Append("quer.SystemElementNoOverride as QuerySystemElementNoOverride ");
        strb.AppendLine("FROM Reports rep");
        // The LEFT OUTER JOIN keeps a report whose QueryID matches no query; the quer. columns are
        // then NULL.
        strb.AppendLine("LEFT OUTER JOIN Queries quer");
        strb.AppendLine("ON rep.QueryID = quer.QueryID");
        // The escaped id sits in a quoted literal, so the statement selects at most the reports
        // with exactly that ReportID.
        strb.AppendLine("WHERE ReportID = '" + EscapeSqlLiteral(reportID) + "'");

        return strb.ToString();
      } catch (Exception) {
        throw;
      } finally {
        if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End GetReport"); }
      }
    }

  }
}
