/*
 * Turns the result of an ADOMD query into the engine's QueryResult grid, or into a plain
 * DataTable. The reader is first copied into a DataSet, one DataTable for each result set. Only
 * the first table is then mapped: one synthetic X and Y axis, a QueryColumn for each ordinary
 * column, and a QueryRow whose member and row properties come from specially named columns. Every
 * remaining value becomes a QueryCell holding a parsed double. An optional maxRows value caps how
 * many rows are turned into QueryRows.
 */
using Microsoft.AnalysisServices.AdomdClient;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using LannoRio.Pellalix.Engine.Result;
using Microsoft.Extensions.Logging.Abstractions;
using Pellalix.Common.Logging;

namespace LannoRio.Pellalix.Engine.Providers.OLAP;

public class PellalixDataReader
{
    /// <summary>
    /// Logs under the BaseSqlProvider category, so warnings and errors from this reader appear
    /// alongside that provider's entries.
    /// </summary>
    ILogger<BaseSqlProvider> log;
    private AdomdDataReader dataReader;
    private QueryResult qResult;
    /// <summary>
    /// A value of 0 or less means no row limit; a positive value only limits how many rows
    /// PopulateQueryResult maps, since ConvertToDataSet still reads every row.
    /// </summary>
    private int maxRows;


    public PellalixDataReader(AdomdDataReader dataReader, int maxRows = 0)
    {
        this.dataReader = dataReader;
        this.maxRows = maxRows;
        log = global::Pellalix.Common.Logging.Logging.LoggerFactory.CreateLogger<BaseSqlProvider>();
    }

    /// <summary>
    /// When a previous result is passed in, its clone is filled in, so the new rows, columns and
    /// cells are appended to whatever the clone already holds, and the caller's object is left
    /// untouched.
    /// </summary>
    public QueryResult ToQueryResult(QueryResult existingQueryResult = null)
    {
        QueryResult queryResult;
        if (existingQueryResult != null) queryResult = existingQueryResult.Clone();
        else
            queryResult = new QueryResult();


        DataSet dataSet = ConvertToDataSet();
        PopulateQueryResult(dataSet.Tables[0], ref queryResult);
        return queryResult;
    }

    public DataTable ToDataTable()
    {
        DataSet ds = ConvertToDataSet();
        if (ds is not null && ds.Tables.Count > 0)
        {
            return ds.Tables[0];
        }

        return null;
    }

    /// <summary>
    /// Reads result sets in order until NextResult returns false, so the reader ends up consumed;
    /// the loop body always runs at least once, so the DataSet holds at least one table.
    /// </summary>
    private DataSet ConvertToDataSet()
    {
        DataSet dataSet = new DataSet();
        bool hasData = true;
        int tableCounter = 1;
        while (hasData)
        {
            // Tables are named by position, "1", "2" and so on, matching the order of the result
            // sets.
            DataTable dataTable = new DataTable(tableCounter.ToString());

            List<DataColumn> dataColumnsToRead = new List<DataColumn>();
            DataTable schemaTable = dataReader.GetSchemaTable();

            foreach (DataRow schemaRow in schemaTable.Rows)
            {
                string columnName = Convert.ToString(schemaRow["ColumnName"]);
                Type dataType = (Type)schemaRow["DataType"];
                // A column whose type is a nested XmlaDataReader is stored as a string column,
                // since a live reader cannot be kept as a DataTable value.
                if (dataType.Name == "XmlaDataReader")
                {
                    dataType = typeof(string);
                }

                DataColumn dataColumn = new DataColumn(columnName, dataType);

                // These flags are copied from the schema, so a duplicate value in a column marked
                // unique, or a null in a column that disallows nulls, makes Rows.Add throw.
                dataColumn.Unique = (bool)schemaRow["IsUnique"];
                dataColumn.AllowDBNull = (bool)schemaRow["AllowDBNull"];

                dataColumnsToRead.Add(dataColumn);

                dataTable.Columns.Add(dataColumn);

                // Writes every schema attribute of each column to trace output, one "name = value"
                // line per attribute.
                foreach (DataColumn c in schemaTable.Columns)
                {
                    Trace.WriteLine(string.Format("{0} = {1}", c.ColumnName, schemaRow[c]));
                }
            }

            while (dataReader.Read())
            {
                DataRow dataRow = dataTable.NewRow();

                for (int i = 0; i < dataColumnsToRead.Count; i++)
                {
                    // Values are copied by position, relying on the schema rows being in the same
                    // order as the reader's fields; a null becomes DBNull so that the DataRow
                    // accepts it.
                    dataRow[dataColumnsToRead[i]] = dataReader[i] ?? DBNull.Value;
                }

                dataTable.Rows.Add(dataRow);
            }

            dataSet.Tables.Add(dataTable);
            hasData = dataReader.NextResult();
        }

        return dataSet;
    }

    /// <summary>
    /// Any exception in this method marks the whole result as failed instead of propagating, and
    /// the parsing start and end times are always recorded.
    /// </summary>
    private void PopulateQueryResult(DataTable dt, ref QueryResult qResult)
    {
        Dictionary<int, string> columnNameDictionary = new Dictionary<int, string>();
        List<int> columnsConsumed = new List<int>();

        try
        {
            qResult.ParsingStarted = DateTime.Now;

            // A single placeholder column hierarchy stands in for the column axis, because a flat
            // table has no dimension structure of its own.
            qResult.ColumnHierarchies.Add(new QueryHierarchy()
            {
                ParentDimension = string.Empty,
                UniqueName = "X-Axis",
                Caption = "X-Axis",
                Index = 0
            });

            List<BaseSqlProvider.SpecialColumnEntry> speicalColumns = new List<BaseSqlProvider.SpecialColumnEntry>();

            int captionColumnIndex = -1, uniqueNameColumnIndex = -1;

            int levelDepth = -1,
                levelName = -1,
                dimensionIndex = -1,
                hierarchyIndex = -1,
                parentUniqueNameIndex = -1,
                childCountIndex = -1;

            foreach (DataColumn dc in dt.Columns)
            {
                bool consumeColumn = false;

                bool rowSpecifySpecialCol = false;

                // Names are matched on the lowercased caption, so "__Caption__" and "__caption__"
                // behave the same; each recognised name records the index of the column that feeds
                // the matching member field.
                switch (dc.Caption.ToLower())
                {
                    case "__caption__":
                        captionColumnIndex = dt.Columns.IndexOf(dc);
                        consumeColumn = true;
                        break;
                    case "__levelno__":
                        levelDepth = dt.Columns.IndexOf(dc);
                        consumeColumn = true;
                        break;
                    case "__uniquename__":
                        uniqueNameColumnIndex = dt.Columns.IndexOf(dc);
                        consumeColumn = true;
                        break;
                    case "__childcount__":
                        childCountIndex = dt.Columns.IndexOf(dc);
                        consumeColumn = true;
                        break;
                    case "__levelname__":
                        levelName = dt.Columns.IndexOf(dc);
                        consumeColumn = true;
                        break;
                    case "__dimension__":
                        dimensionIndex = dt.Columns.IndexOf(dc);
                        consumeColumn = true;
                        break;
                    case "__hierarchy__":
                        hierarchyIndex = dt.Columns.IndexOf(dc);
                        consumeColumn = true;
                        break;
                    case "__parentuniquename__":
                        parentUniqueNameIndex = dt.Columns.IndexOf(dc);
                        consumeColumn = true;
                        break;
                    // A plain "caption" or "uniquename" column feeds the row member but is not
                    // consumed, so it also appears as an ordinary data column with cells.
                    case "caption":
                        captionColumnIndex = dt.Columns.IndexOf(dc);
                        break;
                    case "uniquename":
                        uniqueNameColumnIndex = dt.Columns.IndexOf(dc);
                        break;

                }

                // Any caption wrapped in double underscores is consumed, so unknown names such as
                // "__foo__" are hidden from the grid and kept only as row properties.
                if (dc.Caption.ToLower().StartsWith("__") && dc.Caption.ToLower().EndsWith("__"))
                {
                    consumeColumn = true;
                }
                else if (dc.Caption.ToLower().Contains("__") && dc.Caption.ToLower().EndsWith("__"))
                {
                    consumeColumn = true;

                    rowSpecifySpecialCol = true;

                    var nameIndex = dc.Caption.ToLower().IndexOf("__");

                    var name = dc.Caption.ToLower().Substring(nameIndex + 2);

                    name = name.Replace("__", "");

                    var masterUniqueName = dc.Caption.ToLower().Substring(0, nameIndex);
                    BaseSqlProvider.SpecialColumnEntry entry = new BaseSqlProvider.SpecialColumnEntry()
                    {
                        Name = name,
                        MasterUniqueName = masterUniqueName,
                        ColumnIndex = dt.Columns.IndexOf(dc)
                    };
                    speicalColumns.Add(entry);
                }

                if (consumeColumn)
                {
                    columnsConsumed.Add(dt.Columns.IndexOf(dc));

                    
                    // Plain special columns are named from ColumnName with the underscores
                    // removed, so "__levelno__" becomes "levelno"; owner-tied columns use only the
                    // part after the owner.
                    if (!rowSpecifySpecialCol)
                        columnNameDictionary.Add(dt.Columns.IndexOf(dc), dc.ColumnName.Replace("__", ""));
                    else
                    {
                        var nameIndex = dc.Caption.ToLower().IndexOf("__");

                        var name = dc.Caption.ToLower().Substring(nameIndex + 2);

                        name = name.Replace("__", "");
                        columnNameDictionary.Add(dt.Columns.IndexOf(dc), name);
                    }

                }
            }

            // Without a caption column, the first column supplies the row captions and is hidden
            // from the grid under the name "caption", unless it was already consumed as a special
            // column.
            if (captionColumnIndex == -1)
            {
                captionColumnIndex = 0;
                if (!columnsConsumed.Contains(0))
                {
                    columnsConsumed.Add(0);
                    columnNameDictionary.Add(0, "caption");
                }
            }

            // colIndex counts only unconsumed columns, so QueryColumn indexes are contiguous and
            // match the X values given to the cells below.
            int colIndex = 0;
            for (var colx = 0; colx < dt.Columns.Count; colx++)
            {
                if (columnsConsumed.Contains(colx))
                    continue;

                var dc = dt.Columns[colx];

                QueryColumn queryColumn = new QueryColumn();
                queryColumn.Index = colIndex;

                QueryMember queryMember = new QueryMember();
                queryMember.Caption = dc.Caption;
                queryMember.UniqueName = dc.ColumnName;

                queryColumn.Members.Add(queryMember);
                qResult.Columns.Add(queryColumn);
                colIndex++;
            }


            qResult.RowHierarchies.Add(new QueryHierarchy()
            {
                ParentDimension = string.Empty,
                UniqueName = "Y-Axis",
                Caption = "Y-axis",
                Index = 0
            });

            int resultRowCount = dt.Rows.Count;

            // For example, with maxRows 100 and 250 rows in the table, only the first 100 rows
            // become QueryRows and a warning is logged.
            if(maxRows > 0 && resultRowCount > maxRows)
            {
                if (log.IsEnabled(LogLevel.Warning))
                {
                    log.LogWarning($"ExecuteSql detected that maxRows was set to {maxRows}, and the result has {resultRowCount} rows, limiting the QueryResult when building Row result!");
                }
                resultRowCount = maxRows;
            }

            for (int r = 0; r < resultRowCount; r++)
            {

                DataRow row = dt.Rows[r];

                QueryRow queryRow = new QueryRow();
                queryRow.Index = r;

                QueryMember rowInfoMember = new QueryMember();

                if (captionColumnIndex >= 0)
                {
                    rowInfoMember.Caption = row.ItemArray[captionColumnIndex].ToString();
                }
                else
                {
                    rowInfoMember.Caption = (r + 1).ToString();
                }

                if (uniqueNameColumnIndex >= 0)
                {
                    rowInfoMember.UniqueName = row.ItemArray[uniqueNameColumnIndex].ToString();
                }
                else
                {
                    rowInfoMember.UniqueName = r.ToString();
                }

                // Level depth and child count are unboxed as int, so a column of any other numeric
                // type throws here and the outer catch marks the result as failed.
                if (levelDepth >= 0)
                {
                    rowInfoMember.LevelDepth = (int)row.ItemArray[levelDepth];
                }
                if (levelName >= 0)
                {
                    rowInfoMember.LevelName = row.ItemArray[levelName].ToString();
                }
                if (dimensionIndex >= 0)
                {
                    rowInfoMember.Dimension = row.ItemArray[dimensionIndex].ToString();
                }
                if (hierarchyIndex >= 0)
                {
                    rowInfoMember.Hierarchy = row.ItemArray[hierarchyIndex].ToString();
                }
                if (parentUniqueNameIndex >= 0)
                {
                    rowInfoMember.ParentUniqueName = row.ItemArray[parentUniqueNameIndex].ToString();
                }
                if (childCountIndex >= 0)
                {
                    rowInfoMember.ChildCount = (int)row.ItemArray[childCountIndex];
                }
                queryRow.Members.Add(rowInfoMember);


                int colCntr = 0;
                for (int c = 0; c < dt.Columns.Count; c++)
                {

                    // Consumed columns become row properties instead of cells, so the cell loop
                    // never counts them in colCntr.
                    if (columnsConsumed.Contains(c))
                    {
                        var name = columnNameDictionary[c];
                        var rppName = columnNameDictionary[c];

                        // The caption column is already carried by the row member and is not
                        // repeated as a property.
                        if (name == "caption")
                            continue;

                        // Column-tied properties are matched by their column index, so two owners
                        // sharing a property name each resolve to their own entry.
                        BaseSqlProvider.SpecialColumnEntry sce = speicalColumns.Find((p) => p.ColumnIndex == c);

                        // A property that the row reports it already has for the same owner is
                        // skipped, so the first matching column wins.
                        if (queryRow.HasRowProperty(rppName, sce?.MasterUniqueName))
                            continue;

                        if (queryRow.RowProperties == null)
                            queryRow.RowProperties = new List<RowProperty>();

                        // Owner-tied columns carry their owner in OwnerColumn; other consumed
                        // columns have no owner.
                        if(sce == null)
                        queryRow.RowProperties.Add(new RowProperty()
                        {
                           Name = rppName.ToLower(),
                            Value = row[c].ToString(),
                        });
                        else
                        queryRow.RowProperties.Add(new RowProperty()
                        {
                            Name = sce.Name.ToLower(),
                            Value = row[c].ToString(),
                            OwnerColumn = sce.MasterUniqueName
                        });
                        continue;

                    }

                    object cellValue = row[c];

                    QueryCell queryCell = new QueryCell();

                    try
                    {
                        // A DBNull value is not null: its string form is empty, which fails to
                        // parse, so the cell ends up with a null Value and an empty
                        // FormattedValue.
                        if (cellValue != null)
                        {
                            string cellValueStr = cellValue.ToString();
                            double cellValueDouble;

                            // Parsing uses the current culture, so for example "12.5" becomes 12.5
                            // under a culture with "." as the decimal separator, and the raw text
                            // is kept as the formatted value.
                            if (double.TryParse(cellValueStr, out cellValueDouble))
                            {
                                queryCell.Value = cellValueDouble;
                                // Infinite values keep their numeric Value but are shown as "-".
                                if (double.IsInfinity(cellValueDouble))
                                {
                                    queryCell.FormattedValue = "-";
                                }
                                else
                                    queryCell.FormattedValue = cellValue.ToString();
                            }
                            else
                            {
                                queryCell.Value = (double?)null;
                                queryCell.FormattedValue = cellValue.ToString();
                            }
                        }
                        else
                        {
                            queryCell.Value = (double?)null;
                            queryCell.FormattedValue = string.Empty;
                        }

                    }
                    catch (Exception)
                    {
                        queryCell.FormattedValue = "-";
                        qResult.CellErrors++;
                    }


                    // X is the position among grid columns, not the DataTable column index; Y is
                    // the source row index.
                    queryCell.X = colCntr;
                    queryCell.Y = r;

                    qResult.Cells.Add(queryCell);
                    colCntr++;
                }
                qResult.Rows.Add(queryRow);
            }

            qResult.ExecutionStatus = ExecutionStatus.OK;
        }
        catch (Exception ex)
        {
            log.LogError(ex, "An error occured while parsing the result returned from a query:" + ex.Message);
            qResult.MdxErrorMessage = ex.Message;
            qResult.ExecutionStatus = ExecutionStatus.Exception;
        }
        finally
        {
            // ParsingEnded is set on success and failure alike, so ParsingStarted and ParsingEnded
            // always bracket the attempt.
            qResult.ParsingEnded = DateTime.Now;
        }
    }
}
