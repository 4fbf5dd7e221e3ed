/*
 * Turns a DataTable from a SQL query into the shared QueryResult model of columns, rows, cells and
 * row properties. FillQueryResult stores the table and the result, resets the per-call state and
 * runs Parse. Parse adds one fixed hierarchy per axis and sorts helper columns by name. It then
 * builds the column headers and one row per data row, up to MaxRows. Helper columns either feed
 * the row's single member (caption, uniquename, level data and similar) or its property list, and
 * they never become QueryColumns or cells. The lists and dictionaries filled by
 * ResolveSpecialityColumns and AddColumns are read by the row loop, so they must be built first.
 * Exceptions are turned into a parsing status on the result instead of being thrown.
 */
using Microsoft.AnalysisServices.AdomdClient;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;

namespace LannoRio.Pellalix.Engine.Result
{

    public class SqlResultParser
    {
        #region props
        private DataTable resultTable;
        private QueryResult queryResult;
        private Stopwatch swParsing = new Stopwatch();
        /// <summary>
        /// Caps how many data rows become QueryRows; columns and hierarchies are still built from
        /// the whole table.
        /// </summary>
        public int MaxRows { get; set; }

        /// <summary>
        /// Running index of non-helper columns in AddColumns, giving QueryColumn.Index values 0, 1,
        /// 2 and so on without gaps.
        /// </summary>
        private int columnCounterWithoutSpecialityColumns;

        private string[] columnsParentUniqueName;

        /// <summary>
        /// One flag per table column, true when the column's data type is a byte array; CreateCell
        /// reads it by raw column index.
        /// </summary>
        private List<bool> colIndexesWithByteArrays;
        
        /// <summary>
        /// One flag per table column, true when the column's data type is Boolean; read by raw
        /// column index like the byte array flags.
        /// </summary>
        private List<bool> colIndexesWithBits;

        /// <summary>
        /// Entries for helper columns of the form master__name__, carrying the property name and
        /// the owning master name.
        /// </summary>
        private List<SpecialColumnEntry> specialColumnEntries;

        /// <summary>
        /// Helper column index mapped to its property name without underscores; IsSpecialityColumn
        /// reads it for every helper column it meets.
        /// </summary>
        private Dictionary<int, string> nameOfSpecialityColumns;
        /// <summary>
        /// Raw indexes of all helper columns, covering both member property columns and row
        /// property columns.
        /// </summary>
        private List<int> colIndexesForSpecialityColumns;

        /// <summary>
        /// Member property name, such as caption or leveldepth, mapped to the column index it is
        /// read from; only the first column that maps to a name is kept.
        /// </summary>
        private Dictionary<string, int> queryMemberColumnIndexes;
        #endregion props


        #region special comumn entry
        /// <summary>
        /// This parser fills only Name, MasterUniqueName and ColumnIndex; the other fields keep
        /// their defaults.
        /// </summary>
        public class SpecialColumnEntry
        {
            public int Type;
            public string MasterUniqueName;
            public int ColumnIndex;
            public int OwnerColumnIndex;
            public int MastIndex;
            public string Name; //propName
        }
        #endregion special comumn entry



        #region constructor

        public SqlResultParser()
        {
            
        }


        #endregion constructor


        #region public functions


        /// <summary>
        /// Only the fields of queryResult are changed; the reference itself is never reassigned.
        /// The stopwatch starts before the try, so setup time is included.
        /// </summary>
        public void FillQueryResult(DataTable resultTable, ref QueryResult queryResult)
        {
            this.swParsing.Start();

            this.queryResult = queryResult;
            this.resultTable = resultTable;

            try
            {
                // The parse state is rebuilt on every call, so one instance can be reused.
                // ParsingDurationStopWatched is not reset, though, so elapsed time builds up
                // across calls.
                this.columnsParentUniqueName = new string[10];
                this.columnCounterWithoutSpecialityColumns = 0;

                this.colIndexesWithByteArrays = new List<bool>();
                this.colIndexesWithBits = new List<bool>();
                specialColumnEntries = new List<SpecialColumnEntry>();

                this.nameOfSpecialityColumns = new Dictionary<int, string>();
                this.colIndexesForSpecialityColumns = new List<int>();

                this.queryMemberColumnIndexes = new Dictionary<string, int>();

                this.Parse();
            }
            catch (Exception ex)
            {
                // Only the exception text is stored; columns, rows and cells added before the
                // failure stay in the result.
                queryResult.ParsingErrorMessage = ex.Message;
                queryResult.ExecutionStatus = global::Pellalix.Common.Logging.ExecutionStatus.ParsingError;
            }
            finally
            {
                this.swParsing.Stop();
                this.queryResult.ParsingDurationStopWatched = this.swParsing.ElapsedMilliseconds;
            }
        }

        #endregion public functions


        #region private functions

        private void Parse()
        {
            // Both axes get a single placeholder hierarchy at index 0, because a flat table has no
            // hierarchies of its own.
            this.AddColumnHierarchies();
            this.AddRowHierarchies();

            // Helper columns must be resolved before AddColumns and the row loop, because both
            // skip the indexes collected here.
            this.ResolveSpecialityColumns();

            this.AddColumns();

            int maxRows = this.resultTable.Rows.Count;
            // A MaxRows of 0 or less means there is no limit.
            if (this.MaxRows > 0 && maxRows > this.MaxRows)
            {
                maxRows = this.MaxRows;
            }



            for (int rowCounter = 0; rowCounter < maxRows; rowCounter++)
            {
                DataRow dataRow = this.resultTable.Rows[rowCounter];
                QueryRow qRow = new QueryRow();
                qRow.Index = rowCounter;


                // Each row gets exactly one member, built from the member property columns of the
                // same data row.
                QueryMember qMember = CreateRowQueryMember(dataRow, rowCounter);

                qRow.Members.Add(qMember);

                // A row gets a tabular tuple only when table, column and content are all present,
                // for example "[Table].[Col].[Value]".
                if (!string.IsNullOrEmpty(qMember.DaxColumn) && !string.IsNullOrEmpty(qMember.DaxTable) && !string.IsNullOrEmpty(qMember.DaxContent))
                {
                    qRow.DaxTuple = new List<string>() { 
                        DaxHelperFunctions.EnsureSquareBrackets(qMember.DaxTable)
                        + "." + DaxHelperFunctions.EnsureSquareBrackets(qMember.DaxColumn)
                        + "." + DaxHelperFunctions.EnsureSquareBrackets(qMember.DaxContent)
                    };
                }


                int skippedColumns = 0;
                // All table columns are visited; helper columns are consumed by
                // IsSpecialityColumn, which may add row properties to qRow instead of producing a
                // cell.
                for (int columnCounter = 0; columnCounter < resultTable.Columns.Count; columnCounter++)
                {
                    if (this.IsSpecialityColumn(columnCounter, dataRow, ref qRow) == false)
                    {

                        QueryCell qCell = CreateCell(columnCounter, dataRow);

                        // X counts only the non-helper columns seen so far in this row, which
                        // matches the QueryColumn.Index given in AddColumns.
                        qCell.X = skippedColumns;
                        qCell.Y = rowCounter;


                        queryResult.Cells.Add(qCell);

                        skippedColumns++;
                    }
                }

                

                queryResult.Rows.Add(qRow);
            }

        }

        private QueryMember CreateRowQueryMember(DataRow dataRow, int rowCounter)
        {
            QueryMember qMember = new QueryMember();

            // Without caption or uniquename columns, the row number is used instead. The caption
            // is 1-based and the unique name is 0-based.
            qMember.Caption = GetQueryMemberProperty(dataRow, "caption", (rowCounter + 1).ToString());
            // DaxContent, DaxColumn and DaxTable start as copies of the caption, level name and
            // dimension, and a tabularmember value may replace them below.
            qMember.DaxContent = qMember.Caption;
            qMember.UniqueName = GetQueryMemberProperty(dataRow, "uniquename", rowCounter.ToString());
            // "leveldepth" is preferred over "levelno", and "levelname" over "level". The
            // fallbacks apply only when the first one is missing or empty.
            qMember.LevelDepth = GetQueryMemberIntProperty(dataRow, "leveldepth", -1);
            if (qMember.LevelDepth < 0)
            {
                qMember.LevelDepth = GetQueryMemberIntProperty(dataRow, "levelno", 0);
            }
            qMember.LevelName = GetQueryMemberProperty(dataRow, "levelname", "");
            if (String.IsNullOrEmpty(qMember.LevelName))
            {
                qMember.LevelName = GetQueryMemberProperty(dataRow, "level", "");
            }
            qMember.DaxColumn = qMember.LevelName;

            qMember.LevelCaption = GetQueryMemberProperty(dataRow, "levelcaption", "");
            qMember.Dimension = GetQueryMemberProperty(dataRow, "dimension", "");
            qMember.DaxTable = qMember.Dimension;
            qMember.Hierarchy = GetQueryMemberProperty(dataRow, "hierarchy", ""); 
            qMember.ParentUniqueName = GetQueryMemberProperty(dataRow, "parentuniquename", "");
            // Level depth, level number and child count go through Convert.ToInt32, so a text
            // value that is not a number throws and ends the whole parse with a parsing error.
            qMember.ChildCount = GetQueryMemberIntProperty(dataRow, "childcount", 0);

            string daxTupleMember = GetQueryMemberProperty(dataRow, "tabularmember", "");

            if (!String.IsNullOrEmpty(daxTupleMember))
            {
                string[] daxTuples = DaxHelperFunctions.SplitTupleMember(daxTupleMember);

                // A tabular member overrides table, column and content only when it splits into
                // exactly three parts.
                if (daxTuples.Length == 3)
                {
                    // The parts are used as returned; brackets are added only when the row's
                    // tabular tuple is built in Parse.
                    qMember.DaxTable = daxTuples[0];
                    qMember.DaxColumn = daxTuples[1];
                    qMember.DaxContent = daxTuples[2];
                }
            }
            return qMember;
        }

        private QueryCell CreateCell(int columnCounter, DataRow dataRow)
        {

            // A column index past the table's width gives a null value, and therefore an empty
            // cell instead of an exception.
            object value = dataRow.Table.Columns.Count > columnCounter ? dataRow[columnCounter] : null;

            QueryCell qCell = new QueryCell();

            try
            {
                if (value != null)
                {
                    // The flag lists hold one entry per table column, helper columns included, so
                    // they are indexed by the raw column number.
                    if (this.colIndexesWithByteArrays.Count > columnCounter && this.colIndexesWithByteArrays[columnCounter] == true)
                    {
                        // Byte arrays are returned as Base64 text with no numeric value.
                        string sReport = Convert.ToBase64String(value as byte[]);
                        qCell.FormattedValue = sReport;
                    }
                    else if (this.colIndexesWithBits.Count > columnCounter && this.colIndexesWithBits[columnCounter] == true)
                    {
                        // Bits become 1 or 0 for the value and keep their text form.
                        qCell.Value = (bool)value ? 1 : 0;
                        qCell.FormattedValue = value.ToString();
                    }
                    else
                    {
                        double outValue = 0;
                        // ToString and TryParse use the current culture, so whether a value counts
                        // as numeric depends on it; text that is not a number keeps only its text
                        // form.
                        if (double.TryParse(value.ToString(), out outValue))
                        {
                            qCell.Value = outValue;

                            // Infinite values are shown as "-" while Value keeps the infinity.
                            if (double.IsInfinity(outValue))
                            {
                                qCell.FormattedValue = "-";
                            }
                            else
                            {
                                qCell.FormattedValue = value.ToString();
                            }
                        }
                        else
                        {
                            qCell.Value = null;
                            qCell.FormattedValue = value.ToString();
                        }
                    }
                }
                else
                {
                    // A DBNull is not null, so it goes through the numeric branch and ends up as
                    // empty text, the same as a real null.
                    qCell.Value = null;
                    qCell.FormattedValue = string.Empty;
                }
            }
            catch (System.Exception ex)
            {
                // A failing conversion still yields a cell, so every row keeps one cell per
                // non-helper column; only CellErrors records the failure.
                qCell.FormattedValue = "-";
                queryResult.CellErrors++;
            }

            return qCell;

        }


        private bool IsSpecialityColumn(int columnCounter, DataRow dataRow, ref QueryRow qRow)
        {
            if (this.colIndexesForSpecialityColumns.Contains(columnCounter))
            {
                // Every index in colIndexesForSpecialityColumns has a name here, since
                // ResolveSpecialityColumns adds both together.
                string rpName = nameOfSpecialityColumns[columnCounter];

                // Member property columns other than caption feed the member itself and are not
                // repeated as row properties.
                if (this.IsMemberPropColumn(rpName) && rpName.ToLower() != "caption")
                {
                    return true;
                }

                SpecialColumnEntry sce = this.specialColumnEntries.Find(p => p.Name == rpName && p.ColumnIndex == columnCounter);

                // An entry is matched by both name and column, so two owners sharing a property
                // name stay apart.
                if (!qRow.HasRowProperty(rpName, sce?.MasterUniqueName))
                {
                    if (qRow.RowProperties == null) { qRow.RowProperties = new List<RowProperty>(); }

                    // With no entry the property has no owner; this is the case for "__name__"
                    // helpers and for the caption column. DBNull values become empty text through
                    // ToString.
                    if (sce == null)
                    {
                        qRow.RowProperties.Add(new RowProperty
                        {
                            Name = rpName.ToLower(),
                            Value = dataRow[columnCounter].ToString()
                        });
                    }
                    else
                    {
                        qRow.RowProperties.Add(new RowProperty
                            {
                                Name = sce.Name.ToLower(),
                                Value = dataRow[columnCounter].ToString(),
                                OwnerColumn = sce.MasterUniqueName
                            });
                    }
                }
                // Helper columns are consumed even when the property already exists on the row, so
                // they never produce a cell.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keys are the lowercase names produced in ResolveSpecialityColumns, for example "caption"
        /// or "levelno".
        /// </summary>
        private string GetQueryMemberProperty(DataRow dataRow, string propName, string defaultValue = "")
        {
            if (this.queryMemberColumnIndexes.ContainsKey(propName))
            {
                // Member property values go through ToString. The integer ones are converted
                // and fall back to the default when the value is empty.
                return dataRow.ItemArray[this.queryMemberColumnIndexes[propName]].ToString();
            }
            else
            {
                return defaultValue;
            }
        }

        private int GetQueryMemberIntProperty(DataRow dataRow, string propName, int defaultValue = 0)
        {
            if (this.queryMemberColumnIndexes.ContainsKey(propName))
            {
                object value = dataRow.ItemArray[this.queryMemberColumnIndexes[propName]];
                // Only null and DBNull give the default. For leveldepth the default of -1 lets
                // CreateRowQueryMember fall back to levelno.
                if (value == null || value == DBNull.Value)
                {
                    return defaultValue;
                }
                return Convert.ToInt32(value);
            }
            else
            {
                return defaultValue;
            }
        }

        private void ResolveSpecialityColumns()
        {

            // Runs once per parse, before any row is built, visiting columns in table order, so
            // the first-occurrence rules follow column order.
            foreach (DataColumn columnAttributeProperties in this.resultTable.Columns)
            {

                bool isSpecialityColumn = false;
                bool hasMaster = false;
                // Matching uses the lowercased column caption, while the dictionary name at the
                // bottom uses ColumnName. These differ only when a caption is set separately.
                var colname = columnAttributeProperties.Caption.ToLower();
                switch (colname)
                {
                    case "caption":
                    case "uniquename":
                    case "__caption__":
                    case "__uniquename__":
                    case "__levelno__":
                    case "__leveldepth__":
                    case "__levelname__":
                    case "__level__":
                    case "__levelcaption__":
                    case "__dimension__":
                    case "__hierarchy__":
                    case "__parentuniquename__":
                    case "__childcount__":
                    case "__tabularmember__":

                        // Removing the underscores turns for example "__levelno__" into "levelno",
                        // the key that GetQueryMemberProperty looks up.
                        string propName = colname.Replace("__", "");
                        // If several columns map to one property, the first occurrence is kept.
                        // For example, "caption" and "__caption__" both map to "caption".
                        if (!this.queryMemberColumnIndexes.ContainsKey(propName))
                        {
                            this.queryMemberColumnIndexes.Add(propName, resultTable.Columns.IndexOf(columnAttributeProperties));
                        }

                        isSpecialityColumn = true;
                        break;

                    default:

                        // A column of the form "__name__" is a helper without an owner. A column
                        // of the form "master__name__" belongs to the master column "master".
                        if (colname.StartsWith("__") && colname.EndsWith("__"))
                        {
                            // Such a column gets no SpecialColumnEntry, so its row property has no
                            // owner.
                            isSpecialityColumn = true;
                        }
                        else
                        {
                            // For example "sales__margin__": the first "__" is at 5, the text
                            // after it is "margin__", the property name becomes "margin" and the
                            // master is "sales". Names that start with "__" were already handled
                            // by the branch above.
                            if (colname.Contains("__") && colname.EndsWith("__"))
                            {
                                isSpecialityColumn = true;
                                hasMaster = true;

                                //calculate master uniquename and add entry
                                var start = colname.IndexOf("__");
                                var propertyName = colname.Substring(start + 2);

                                propertyName = propertyName.Replace("__", "");

                                // The master is the lowercased text before the first "__", because
                                // colname was lowercased.
                                string mUName = colname.Substring(0, start);

                                SpecialColumnEntry sce = new SpecialColumnEntry()
                                {
                                    Name = propertyName,
                                    MasterUniqueName = mUName,
                                    ColumnIndex = resultTable.Columns.IndexOf(columnAttributeProperties)
                                };
                                specialColumnEntries.Add(sce);
                            }
                        }
                        break;

                }

                if (isSpecialityColumn)
                {
                    // IndexOf returns the loop position here, since each DataColumn appears in the
                    // collection once.
                    this.colIndexesForSpecialityColumns.Add(resultTable.Columns.IndexOf(columnAttributeProperties));

                    if (!hasMaster)
                    {
                        // ColumnName keeps its case, so "__Color__" gives "Color";
                        // IsSpecialityColumn lowercases it when it builds the row property name.
                        nameOfSpecialityColumns.Add(resultTable.Columns.IndexOf(columnAttributeProperties), columnAttributeProperties.ColumnName.Replace("__", ""));
                    }
                    else
                    {
                        // Computed the same way as the entry's Name above, so the Name and
                        // ColumnIndex match in IsSpecialityColumn finds the entry.
                        int start = colname.IndexOf("__");
                        string propertyName = colname.Substring(start + 2);
                        propertyName = propertyName.Replace("__", "");

                        nameOfSpecialityColumns.Add(resultTable.Columns.IndexOf(columnAttributeProperties), propertyName);
                    }
                }
            }
        }

        private bool IsMemberPropColumn(string name)
        {
            // A name counts when it contains any of these words anywhere after lowercasing, not
            // only when it equals one of them.
            return (!string.IsNullOrEmpty(name) && (name.ToLower().Contains("caption")
                || name.ToLower().Contains("uniquename")
                || name.ToLower().Contains("levelno")
                || name.ToLower().Contains("levelname")
                || name.ToLower().Contains("levelcaption")
                || name.ToLower().Contains("hierarchy")
                || name.ToLower().Contains("dimension")
                || name.ToLower().Contains("parentuniquename")
                || name.ToLower().Contains("childcount")
            ));
        }

        private void AddColumns()
        {

            for (int tuplesCounter = 0; tuplesCounter < this.resultTable.Columns.Count; tuplesCounter++)
            {



                if (!colIndexesForSpecialityColumns.Contains(tuplesCounter))
                {
                    DataColumn dataColumn = this.resultTable.Columns[tuplesCounter];

                    
                    QueryColumn qColumn = new QueryColumn();

                    qColumn.Index = this.columnCounterWithoutSpecialityColumns;

                    //we can only go with a single caption in SQL (shallow query/not row)
                    QueryMember qMember = new QueryMember();

                    // The header member uses the caption for display and the column name as its
                    // unique name; its other member fields keep their defaults.
                    qMember.Caption = dataColumn.Caption;
                    qMember.UniqueName = dataColumn.ColumnName;

                    qColumn.Members.Add(qMember);

                    queryResult.Columns.Add(qColumn);

                    this.columnCounterWithoutSpecialityColumns++;




                    // Exactly one entry is added per table column, so the flag lists stay aligned
                    // with raw column indexes.
                    if (dataColumn.DataType.Name == typeof(Byte[]).Name)
                    {
                        this.colIndexesWithByteArrays.Add(true);
                    }
                    else
                    {
                        this.colIndexesWithByteArrays.Add(false);
                    }

                    // Types are compared by simple type name only, "Byte[]" above and "Boolean"
                    // here.
                    if (dataColumn.DataType.Name == typeof(Boolean).Name)
                    {
                        this.colIndexesWithBits.Add(true);
                    }
                    else
                    {
                        this.colIndexesWithBits.Add(false);
                    }
                }
                else
                {
                    this.colIndexesWithByteArrays.Add(false);
                    this.colIndexesWithBits.Add(false);
                }



                
            }
        }


        private void AddColumnHierarchies()
        {
            queryResult.ColumnHierarchies.Add(
                        new QueryHierarchy
                        {
                            ParentDimension = string.Empty,
                            UniqueName = "X-Axis",
                            Caption = "X-Axis",
                            Index = 0
                        }
                    );
        }

        private void AddRowHierarchies()
        {
            queryResult.RowHierarchies.Add(
                        new QueryHierarchy
                        {
                            ParentDimension = string.Empty,
                            UniqueName = "Y-Axis",
                            Caption = "Y-axis",
                            Index = 0
                        }
                    );
        }

        private void AddRows()
        {

        }

        #endregion private functions

    }
}
