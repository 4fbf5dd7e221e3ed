/*
 * Tests the framework repository provider and the SQL report provider against a recording
 * ISqlQuery. Each test builds a provider on it, sets Answer to map statement text to a DataTable,
 * calls one provider method, then checks the recorded Reads and Writes and the objects built from
 * the rows. Answer chooses a table by substrings of the SQL, so a read that matches no branch gets
 * an empty table. Setting WriteFault makes ExecuteWriteSQL throw after it records the statement,
 * which shows how a provider handles a failed write. Table lays out rows in the column order each
 * SELECT is expected to return.
 */
using System.Data;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.MyPellalix.Filtersets;
using LannoRio.Pellalix.Engine.Providers;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using Pellalix.Common;
using Pellalix.Common.Database;
using Pellalix.Common.Logging;
using Pellalix.Common.Models;
using Pellalix.Common.Olap;
using Pellalix.Common.Utilities;
using Xunit;

namespace Pellalix.Tests;

/// <summary>
/// The framework repository and report-query providers, through an ISqlQuery that stands where
/// the program reaches SQL Server: it records the statements and answers reads with the rows the
/// test builds, in the shape the provider's SELECTs give.
/// </summary>
public class ProviderTests
{
    /// <summary>
    /// Each framework provider gets a new FrameworkQueryConnection and the user name that the tests
    /// later expect in UpdatedBy and LastSavedBy.
    /// </summary>
    private static FrameworkDbProvider Provider(FakeSqlQuery sql) =>
        new FrameworkDbProvider(new FrameworkQueryConnection(), sql, "anna");

    /// <summary>
    /// The recording query never reads the connection, so its values reach only the provider.
    /// </summary>
    private static QueryConnection SalesDatabase() =>
        new QueryConnection { ServerType = ServerTypes.DatabaseEngine, Server = "sql1", InitialCatalog = "Sales" };

    [Fact]
    public void SavingAReportSendsItsXmlAndAnUpdateCarriesTheConcurrencyGuard()
    {
        var sql = new FakeSqlQuery();
        var provider = Provider(sql);
        var report = new Report { ID = "r-1", Name = "sales", Caption = "Sales by city", IsNew = true };

        // A new report is inserted. The insert must carry the report's XML exactly as
        // StringFunctions.Serialize produces it, and the saving user is stamped on the report
        // object.
        Assert.True(provider.SaveReport(report));
        string insert = Assert.Single(sql.Writes);
        Assert.StartsWith("INSERT INTO Reports", insert);
        Assert.Contains(StringFunctions.Serialize(report), insert);
        Assert.Equal("anna", report.LastSavedBy);

        // Clearing Writes lets the next Assert.Single check the update statement alone.
        sql.Writes.Clear();
        report.IsNew = false;
        // LastSaved is the value the update compares with UpdatedDate converted with style 121, so
        // the row changes only if its stored date still equals what was read.
        report.LastSaved = "2024-05-06 07:08:09.120";
        Assert.True(provider.SaveReport(report));
        string update = Assert.Single(sql.Writes);
        Assert.StartsWith("UPDATE Reports", update);
        Assert.Contains("WHERE ReportID = 'r-1'" + Environment.NewLine + "AND Convert(DateTime,UpdatedDate,121) = '2024-05-06 07:08:09.120'", update);
        // The update tests the affected row count and raises an error when the guard matched no
        // row; the assertion pins the literal text, including its "\n\r" separators.
        Assert.Contains("if @@ROWCOUNT < 1 \n\r BEGIN \n\r RAISERROR (N'Data has changed", update);
        Assert.Contains("UpdatedBy = 'anna'", update);
    }

    [Fact]
    public void AFailedUpdateKeepsTheTimestampAndAForcedUpdateHasNoGuard()
    {
        // Every write is recorded and then throws this exception, as if the concurrency guard had
        // matched no row.
        var sql = new FakeSqlQuery { WriteFault = new DBConcurrencyException("Data has changed") };
        var provider = Provider(sql);
        var report = new Report { ID = "r-1", Caption = "O'Brien's sales", LastSaved = "2024-05-06 07:08:09.120", LastSavedBy = "bob" };

        // A failed save returns false and leaves LastSaved and LastSavedBy unchanged, so a retry
        // still carries the old guard; the exception's message becomes SQLErrorMessage.
        Assert.False(provider.SaveReport(report));
        Assert.Equal("2024-05-06 07:08:09.120", report.LastSaved);
        Assert.Equal("bob", report.LastSavedBy);
        Assert.Equal("Data has changed", provider.SQLErrorMessage);
        // Each single quote in the caption is doubled inside the SQL string literal.
        Assert.Contains("ReportName = 'O''Brien''s sales'", sql.Writes[0]);

        sql.WriteFault = null;
        // With ignoreTimestamp the update is sent without the UpdatedDate comparison, so it
        // overwrites whatever row is stored.
        Assert.True(provider.SaveReport(report, ignoreTimestamp: true));
        Assert.StartsWith("UPDATE Reports", sql.Writes[1]);
        Assert.DoesNotContain("AND Convert(DateTime,UpdatedDate,121)", sql.Writes[1]);
    }

    [Fact]
    public void AnUpdatedMenuHasNoCommaBeforeItsWhereClause()
    {
        var sql = new FakeSqlQuery();
        var menu = new LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu { ID = "m-1", Caption = "Sales", GroupID = "g-1" };

        Assert.True(Provider(sql).SaveMenu(menu, false));
        string update = Assert.Single(sql.Writes);
        Assert.StartsWith("UPDATE Menus", update);
        // The pattern rejects a comma followed only by whitespace before WHERE, which SQL Server
        // refuses at the end of a SET list.
        Assert.DoesNotMatch(@",\s*WHERE", update);
    }

    [Fact]
    public async Task AFiltersetGroupIsInsertedUpdatedAndListedWithWellFormedStatements()
    {
        var sql = new FakeSqlQuery();
        var provider = Provider(sql);
        var group = new FiltersetGroup { FiltersetGroupId = Guid.NewGuid(), FiltersetParentGroupId = Guid.NewGuid(), FiltersetGroupName = "Regions", UserId = "anna", ProviderId = "ad", IsNew = true };

        Assert.True(await provider.SaveFiltersetGroupAsync(group));
        // Splitting "INSERT INTO T (a,b) VALUES (x,y)" on both parentheses gives the column list
        // at index 1 and the value list at index 3, so equal comma counts mean one value per
        // column; this holds only while no value contains a parenthesis or comma.
        string[] insert = sql.Writes[0].Split('(', ')');
        Assert.Equal(insert[1].Split(',').Length, insert[3].Split(',').Length);

        group.IsNew = false;
        Assert.True(await provider.SaveFiltersetGroupAsync(group));
        Assert.StartsWith("UPDATE FiltersetGroups", sql.Writes[1]);
        Assert.DoesNotMatch(@",\s*WHERE", sql.Writes[1]);

        // Only the user filter is given, so the read must filter on UserId and must not mention
        // ProviderId at all.
        await provider.GetFiltersetGroupsAsync(userId: "anna");
        Assert.Contains("AND UserId = 'anna'", sql.Reads[0]);
        Assert.DoesNotContain("ProviderId =", sql.Reads[0]);
    }

    [Fact]
    public void AReportIsReadBackFromItsRows()
    {
        // The description holds a variable token that GetReport replaces from the GlobalVariables
        // rows, and LastSaved in the XML is overwritten by the row's UpdatedDate.
        var stored = new Report { ID = "r-1", Caption = "Sales", Description = "Owned by {{Owner}}", LastSaved = "2000-01-01 00:00:00.000" };
        // One association names a filter with no ReportFilterLinks row, the other the date picker
        // filter, which has no row either.
        stored.FilterAssociations.Add(new FilterAssociation { FilterID = "f-gone" });
        stored.FilterAssociations.Add(new FilterAssociation { FilterID = GlobalConstants.DATE_PICKER_FILTER_ID });
        var filter = new Filter { ID = "f-1", Caption = "City", Name = "city" };
        // Each branch answers one SELECT that GetReport sends, recognised by the table alias in
        // its FROM clause; ReportXML is the serialized stored report, and QueryXML is a query
        // definition with query type MDX.
        var sql = new FakeSqlQuery
        {
            Answer = s =>
                s.Contains("FROM Reports rep") ? Table("ReportID, ReportXML, FolderID, UpdatedDate, ReportIsSystemElement, ReportSystemElementNoOverride, Hidden, QueryXML, QueryTypeID, QueryIsSystemElement, QuerySystemElementNoOverride",
                    new object[] { "r-1", StringFunctions.Serialize(stored), "fo-1", new DateTime(2024, 5, 6, 7, 8, 9, 120), false, null, true,
                        StringFunctions.Serialize(new QueryDefinition { ID = "q-1" }), "MDX", true, null })
                : s.Contains("FROM ReportFilterLinks rf") ? Table("FilterID, FilterXML, FilterSortOrder, FilterGroupSortOrder",
                    new object[] { "f-1", StringFunctions.Serialize(filter), (short)1, (short)0 })
                : s.Contains("FROM ReportContainers a") ? Table("ReportContainerID, ReportContainerName, InternalName, Hidden",
                    new object[] { "rc-1", "Dashboard", "dash", false })
                : s.Contains("FROM [GlobalVariables]") ? Table("VariableID, VariableValue, VariableType",
                    new object[] { "{{Owner}}", "Anna", null })
                : null
        };

        Report report = Provider(sql).GetReport("r-1");

        // The first read is the report's own row, selected by its ID.
        Assert.Contains("WHERE ReportID = 'r-1'", sql.Reads[0]);
        Assert.Equal("Sales", report.Caption);
        Assert.Equal("Owned by Anna", report.Description);
        Assert.Equal("fo-1", report.Folder);
        // UpdatedDate comes back as yyyy-MM-dd HH:mm:ss.fff text, the same form the save guard
        // compares.
        Assert.Equal("2024-05-06 07:08:09.120", report.LastSaved);
        Assert.True(report.Hidden);
        Assert.Equal("q-1", Assert.IsType<QueryDefinition>(report.Query).ID);
        Assert.True(report.Query.IsSystemElement);
        // The association whose filter has no row is dropped, the date picker one is kept and
        // comes first, and the linked filter follows.
        Assert.Equal(new[] { GlobalConstants.DATE_PICKER_FILTER_ID, "f-1" }, report.FilterAssociations.Select(x => x.FilterID));
        // The linked filter's caption comes from its FilterXML, and its Report points back to the
        // loaded report.
        Assert.Equal("City", report.FilterAssociations[1].Caption);
        Assert.Same(report, report.FilterAssociations[1].Report);
        var container = Assert.Single(report.ReportContainers);
        Assert.Equal(("rc-1", "Dashboard", "dash"), (container.ID, container.Caption, container.Name));
    }

    [Fact]
    public void AFilterIsReadBackFromItsRow()
    {
        // The group caption inside the stored XML is expected to be replaced by the group columns
        // of the row.
        var stored = new Filter { ID = "f-1", Caption = "City", FilterGroup = new FilterGroup { Caption = "old" } };
        // The first branch answers the filter's own row; the second lists the reports that link to
        // the filter.
        var sql = new FakeSqlQuery
        {
            Answer = s =>
                s.Contains("FROM Filters filt") ? Table("FilterID, FilterXML, FolderID, UpdatedDate, UpdatedBy, CustomerID, FilterGroupId, FilterGroupName, FilterGroupSortOrder, FilterGroupOpenByDefault, FilterIsSystemElement, FilterSystemElementNoOverride, FilterHidden, QueryXML, QueryTypeID, QueryIsSystemElement, QuerySystemElementNoOverride",
                    new object[] { "f-1", StringFunctions.Serialize(stored), "fo-2", new DateTime(2024, 1, 2, 3, 4, 5, 60), "bob", "c-9", "g-1", "Geography", (short)3, true, false, null, true,
                        StringFunctions.Serialize(new DatabaseQueryDefinition { ID = "q-2" }), "SQL", false, null })
                : s.Contains("FROM ReportFilterLinks a") ? Table("ReportID, ReportName, InternalName, IsSystemElement, UpdatedDate",
                    new object[] { "r-1", "Sales", "sales", false, new DateTime(2024, 1, 1) })
                : null
        };

        Filter filter = Provider(sql).GetFilter("f-1");

        Assert.Contains("WHERE FilterID = 'f-1'", sql.Reads[0]);
        Assert.Equal(("City", "fo-2", "2024-01-02 03:04:05.060", "c-9"), (filter.Caption, filter.Folder, filter.LastSaved, filter.CustomerID));
        Assert.True(filter.Hidden);
        // FilterGroupName, FilterGroupSortOrder and FilterGroupOpenByDefault become the filter's
        // group.
        Assert.Equal(("Geography", (short)3, true), (filter.FilterGroup.Name, filter.FilterGroup.SortOrder, filter.FilterGroup.OpenByDefault));
        Assert.Equal("q-2", Assert.IsType<DatabaseQueryDefinition>(filter.Query).ID);
        // The QuerySystemElementNoOverride cell is DBNull and is expected to read as false.
        Assert.False(filter.Query.SystemElementNoOverride);
        // Each ReportFilterLinks row becomes a report that uses the filter, carrying its ID,
        // caption and internal name.
        Report user = Assert.Single(filter.Reports);
        Assert.Equal(("r-1", "Sales", "sales"), (user.ID, user.Caption, user.Name));
    }

    [Fact]
    public void AGlobalVariableIsReadBackWithItsType()
    {
        // Every read gets this one row, whatever its statement.
        var sql = new FakeSqlQuery
        {
            Answer = s => Table("VariableID, VariableValue, VariableType", new object[] { "{{Accent}}", "#C00000", "Color" })
        };

        GlobalVariable variable = Provider(sql).GetGlobalVariable("{{Accent}}");

        Assert.Contains("AND VariableID = '{{Accent}}'", Assert.Single(sql.Reads));
        // The VariableType text is parsed into GlobalVariableType.
        Assert.Equal(("#C00000", GlobalVariableType.Color), (variable.VariableValue, variable.VariableType));
    }

    [Fact]
    public void TheTemplateGroupFolderTreeIsBuiltFromTheFolderRows()
    {
        // Column order of the folder structure view as the provider reads it.
        const string columns = "EntityType, FolderID, FolderCaption, FolderName, ParentFolder, DefaultFolder";
        // DefaultFolder marks the two top-level folders. Three folders name f-root as their
        // parent, one in upper case, so the parent link is expected to ignore case.
        var folders = new[]
        {
            new object[] { "Folder", "f-root", "Templates", "Templates", null, "TemplateGroup" },
            new object[] { "Folder", "f-reports", "Reports", "Reports", null, "Report" },
            new object[] { "Folder", "f-pub", "Public", "Public", "f-root", null },
            new object[] { "Folder", "f-anna", "anna's", "anna's", "F-ROOT", null },
            new object[] { "Folder", "f-bob", "bob's", "bob's", "f-root", null },
        };
        // A template group row that lives in the public folder.
        var templateGroup = new object[] { "TemplateGroup", "tg-1", "Budget", null, "f-pub", null };
        var sql = new FakeSqlQuery
        {
            Answer = s => !s.Contains("vPellalix_FolderStructure") ? null
                : s.Contains("'TemplateGroup'") ? Table(columns, folders.Append(templateGroup).ToArray())
                : Table(columns, folders)
        };

        PellalixFolder root = Provider(sql).GetTemplateGroupFolder("anna");

        // The second read is the one that lists both folders and template groups.
        Assert.Contains("WHERE EntityType IN ('Folder', 'TemplateGroup')", sql.Reads[1]);
        // The root is the folder whose DefaultFolder is TemplateGroup.
        Assert.Equal("f-root", root.ID);
        // Of the three child folders, only the public one and the one named after the user passed
        // in are expected.
        Assert.Equal(new[] { "Public", "anna's" }, root.Folders.Select(x => x.Name));
        var group = Assert.IsType<TemplateGroup>(Assert.Single(root.Folders[0].Children));
        Assert.Equal(("tg-1", "Budget", "f-pub"), (group.ID, group.Caption, group.Folder));
        // Child folders are expected not to link back to their parent.
        Assert.All(root.Folders, x => Assert.Null(x.ParentFolder));
        // Building the tree only reads.
        Assert.Empty(sql.Writes);
    }

    [Fact]
    public void ACopyRestoredFromTheHistoryOfASqlQueryKeepsItsKind()
    {
        var revision = new DateTime(2024, 3, 4, 5, 6, 7);
        var stored = new DatabaseQueryDefinition { ID = "q-2", Name = "sales", Expression = "SELECT City FROM Sales" };
        var sql = new FakeSqlQuery
        {
            Answer = s => s.StartsWith("SELECT * FROM QueriesHistory") ? Table("RevisionDate, RevisionBy, IsPublishRevision, QueryXML, FolderID, QueryTypeID",
                new object[] { revision, "bob", false, StringFunctions.Serialize(stored), "fo-1", "SQL" }) : null
        };

        // Restoring a revision reads the history row with the given date and inserts a new query
        // built from its XML, returning the new ID.
        string copyId = Provider(sql).RestoreQueryCopyFromHistory("q-2", revision);

        Assert.Contains(sql.Reads, s => s.Contains("FROM QueriesHistory WHERE QueryID = 'q-2'"));
        string insert = Assert.Single(sql.Writes);
        Assert.StartsWith("INSERT INTO Queries", insert);
        // The query XML is the literal between "QueryTypeID, '" and "', FolderID" in the insert;
        // deserializing it shows the copy is still a DatabaseQueryDefinition with the new ID and
        // the old expression.
        var copy = insert.Split("QueryTypeID, '")[1].Split("', FolderID")[0].Deserialize<DatabaseQueryDefinition>();
        Assert.Equal((copyId, "SELECT City FROM Sales"), (copy.ID, copy.Expression));
        Assert.StartsWith("sales_Copy_", copy.Name);
        // The insert takes its remaining columns from an INSERT ... SELECT, with only the new ID
        // and name written as literals.
        Assert.Contains($"SELECT '{copyId}', '{copy.Name}', QueryDescription, QueryTypeID,", insert);
    }

    [Fact]
    public void ExecuteSqlTurnsCaptionAndUniqueNameColumnsIntoRowMembers()
    {
        // The __caption__ and __uniquename__ columns describe the row member, so only Sales
        // remains as a data column.
        var sql = new FakeSqlQuery
        {
            Answer = s => Table("__caption__, __uniquename__, Sales",
                new object[] { "Oslo", "[City].[Oslo]", 1200 },
                new object[] { "Bergen", "[City].[Bergen]", 800 })
        };

        var result = new BaseSqlProvider(SalesDatabase(), sql).ExecuteSql("SELECT * FROM CitySales", null);

        Assert.Equal("SELECT * FROM CitySales", Assert.Single(sql.Reads));
        Assert.Equal(ExecutionStatus.OK, result.ExecutionStatus);
        Assert.Equal("Sales", Assert.Single(result.Columns).Members[0].Caption);
        // Each row member takes its caption and unique name from those two columns.
        Assert.Equal(new[] { ("Oslo", "[City].[Oslo]"), ("Bergen", "[City].[Bergen]") }, result.Rows.Select(x => (x.Members[0].Caption, x.Members[0].UniqueName)));
        Assert.Equal(new double?[] { 1200, 800 }, result.Cells.Select(x => x.Value));
        // Cells are numbered by column X and row Y, so two rows of one column give (0,0) and
        // (0,1).
        Assert.Equal(new[] { (0, 0), (0, 1) }, result.Cells.Select(x => (x.X, x.Y)));
    }

    [Fact]
    public void ExecuteSqlReportsAnEmptyStatementAndAFailedRead()
    {
        // Every read throws, which stands for a read that fails while converting a column.
        var sql = new FakeSqlQuery { Answer = s => throw new InvalidCastException("bad column") };
        var provider = new BaseSqlProvider(SalesDatabase(), sql);

        // An empty statement is refused before any read is sent.
        var empty = provider.ExecuteSql("", null);
        Assert.Equal(ExecutionStatus.NullOrEmptySQLString, empty.ExecutionStatus);
        Assert.Empty(sql.Reads);

        var failed = provider.ExecuteSql("SELECT 1", null);
        // An exception from the read becomes UnspecifiedError, with its message in
        // MdxErrorMessage.
        Assert.Equal(ExecutionStatus.UnspecifiedError, failed.ExecutionStatus);
        Assert.Equal("bad column", failed.MdxErrorMessage);
    }

    [Fact]
    public void IsObjectInUseFindsTheReportsAndFiltersThatUseAQuery()
    {
        var sql = new FakeSqlQuery
        {
            Answer = s => Table("ObjectID, ObjectType",
                new object[] { "City", "Filter" },
                new object[] { "Sales by city", "Report" })
        };

        // The result maps each using object's name to its type.
        var users = Provider(sql).IsObjectInUse(PellalixEntityType.Query, "q-1");

        Assert.Contains("WHERE QueryID = 'q-1'", Assert.Single(sql.Reads));
        Assert.Equal(new Dictionary<string, string> { ["City"] = "Filter", ["Sales by city"] = "Report" }, users);
    }

    [Fact]
    public void TheEntityUpdatesHoldTheAttributeModelMerge()
    {
        // The entity update statements are expected to hold exactly one entry, the AttributeModels
        // merge.
        Assert.Contains("merge [dbo].[AttributeModels]", Assert.Single(SQLStatements.GetEntityUpdateStatements()).Value);
    }

    [Fact]
    public void ComparedElementsAreMissingNewestOrEqualAsTheirRowsMatch()
    {
        DateTime older = new DateTime(2024, 1, 1), newer = new DateTime(2024, 2, 1);
        // A row of the extended folder view, with the same date in LastDate, CreatedDate and
        // UpdatedDate.
        object[] Row(string id, DateTime date) => new object[] { "Report", id, id, null, 1, null, null, date, date, date, "anna" };
        // Only the exact extended view statement gets rows; any other read gets an empty table.
        FakeSqlQuery Framework(params object[][] rows) => new FakeSqlQuery
        {
            Answer = s => s == "SELECT * FROM dbo.vPellalix_FolderStructure_Ext1"
                ? Table("EntityType, FolderID, FolderCaption, ParentFolder, Level, FolderSortOrder, ContentName, LastDate, CreatedDate, UpdatedDate, UpdatedBy", rows)
                : null
        };

        // The provider called is DB1 and the argument is DB2: an ID only in DB1 is MissingDB2, one
        // only in DB2 is MissingDB1, a later date in DB2 is NewestDB2, and matching rows are
        // Equal.
        var elements = Provider(Framework(Row("only-here", older), Row("newer-there", older), Row("same", older)))
            .GetCompareFrameworksElements(Provider(Framework(Row("only-there", older), Row("newer-there", newer), Row("same", older))));

        Assert.Equal(new[] { PellalixBaseElementStatus.MissingDB2, PellalixBaseElementStatus.MissingDB1, PellalixBaseElementStatus.NewestDB2, PellalixBaseElementStatus.Equal },
            new[] { "only-here", "only-there", "newer-there", "same" }.Select(id => elements.Single(x => x.ID == id).Status));
    }

    /// <summary>
    /// SqlQuery here is the real ISqlQuery, so the test needs no recording query.
    /// </summary>
    [Fact]
    public async Task SqlQuerySendsNoActivityRecordsWhenThereAreNone()
    {
        // No connection is opened for an empty batch, so even a missing connection does not fail.
        await new SqlQuery().StoreActivityLogRecords(new List<ActivityLogRecord>(), null);
    }

    /// <summary>
    /// One table with the named columns, typed by the first value of each column; null is DBNull.
    /// </summary>
    private static DataTable Table(string columns, params object[][] rows)
    {
        // Column names are separated by a comma and a space, matching how the tests write them.
        string[] names = columns.Split(", ");
        var table = new DataTable();
        for (int i = 0; i < names.Length; i++)
            table.Columns.Add(names[i], rows.Select(x => x[i]).FirstOrDefault(x => x != null)?.GetType() ?? typeof(string));
        foreach (object[] row in rows)
            table.Rows.Add(row.Select(x => x ?? DBNull.Value).ToArray());
        return table;
    }

    /// <summary>
    /// Records every statement it receives and answers only the members the tests reach.
    /// </summary>
    private sealed class FakeSqlQuery : ISqlQuery
    {
        /// <summary>
        /// Reads and Writes keep statements in the order they were sent, so tests can index them.
        /// </summary>
        public readonly List<string> Reads = new();
        public readonly List<string> Writes = new();
        /// <summary>
        /// By default every read gets no table, and ExecuteReadSQL turns that into an empty one.
        /// </summary>
        public Func<string, DataTable> Answer = _ => null;
        public Exception WriteFault;

        public DataTable ExecuteReadSQL(string sqlStatement, QueryConnection queryConnection, string interactionGUID = null, int executionTimeout = 0)
        {
            Reads.Add(sqlStatement);
            return Answer(sqlStatement) ?? new DataTable();
        }

        public int ExecuteWriteSQL(string sqlStatement, QueryConnection queryConnection, bool useTransaction = true)
        {
            // The statement is recorded before WriteFault is thrown, so a failed write can still
            // be inspected; a successful write reports one affected row.
            Writes.Add(sqlStatement);
            if (WriteFault != null)
                throw WriteFault;
            return 1;
        }

        /// <summary>
        /// Members not used by these tests throw NotSupportedException, so an unexpected call fails
        /// the test.
        /// </summary>
        public void TestConnection(QueryConnection queryConnection) => throw new NotSupportedException();
        public DataTable GetSchemaElements(QueryConnection queryConnection, string collectionName, string[] restrictions) => throw new NotSupportedException();
        /// <summary>
        /// The async read goes through the sync one, so it is recorded and answered the same way.
        /// </summary>
        public Task<DataTable> ExecuteReadSQLAsync(string sqlStatement, QueryConnection queryConnection, string interactionGuid = null, int executionTimeout = 0) => Task.FromResult(ExecuteReadSQL(sqlStatement, queryConnection));
        public DataTable ExecuteReadSQL(string sqlStatement, IDictionary<string, object> parameters, QueryConnection queryConnection) => throw new NotSupportedException();
        public int ExecuteWriteSQL(string sqlStatement, IDictionary<string, object> parameters, QueryConnection queryConnection, bool useTransaction = true) => throw new NotSupportedException();
        public Task<bool> ExecuteWriteSQLAsync(string sqlStatement, QueryConnection queryConnection, bool useTransaction = true) => throw new NotSupportedException();
        public void ExecuteWriteSQLNoRowsAffectedRequired(string sqlStatement, QueryConnection queryConnection, bool useTransaction = true) => throw new NotSupportedException();
        /// <summary>
        /// This write is recorded and always succeeds; WriteFault does not apply to it.
        /// </summary>
        public Task<bool> ExecuteWriteSQLNoRowsAffectedRequiredAsync(string sqlStatement, QueryConnection queryConnection, bool useTransaction = true, bool rejectDuplicateKey = false)
        {
            Writes.Add(sqlStatement);
            return Task.FromResult(true);
        }
        public Task StoreActivityLogRecords(IEnumerable<ActivityLogRecord> activityRecords, QueryConnection queryConnection) => throw new NotSupportedException();
        public Task UpdateFollowers(string actor, IEnumerable<string> storesToFollow, QueryConnection queryConnection) => throw new NotSupportedException();
        public Task<string> SaveInput(Input input, QueryConnection queryConnection) => throw new NotSupportedException();
        public Task<InputResult> SaveInputWithMultipleInputs(InputWithMultipleInputs input, QueryConnection queryConnection) => throw new NotSupportedException();
        public Task<InputResult> SaveInput2(InputManifest2 inputManifest, QueryConnection queryConnection) => throw new NotSupportedException();
        public Task<InputResult> SaveInputV3(InputManifestV3 inputManifest, QueryConnection queryConnection) => throw new NotSupportedException();
        public Task<InputResult> SaveInputSchemaModel(InputSchemaModel inputSchemaModel, QueryConnection queryConnection) => throw new NotSupportedException();
        public Task<InputResult> GenerateInputSchemaViewSQL(string schemaId, QueryConnection queryConnection) => throw new NotSupportedException();
        public Task ProcessInput(string processGuid, QueryConnection queryConnection) => throw new NotSupportedException();
        public Task<InputResult> ProcessInputJson(string processGuid, QueryConnection queryConnection, int version = 1, string schemaId = null) => throw new NotSupportedException();
        public IEnumerable<QueryConnection> GetConnections(ServerTypes type, QueryConnection connection) => throw new NotSupportedException();
        public Task SaveSearchIndexAsDataTable(DataTable dataTable, QueryConnection queryConnection) => throw new NotSupportedException();
        public Task<List<ReportStats>> GetReportStats(string reportId, QueryConnection connection, int? historicDays = null, string granularity = "total") => throw new NotSupportedException();
        public Task<List<TimeDate>> GetTimeDates(QueryConnection queryConnection) => throw new NotSupportedException();
        public Task<InputResult> SaveCampaignDetails(string campaignId, string campaignName, string campaignData, string userId, QueryConnection queryConnection) => throw new NotSupportedException();
    }
}
