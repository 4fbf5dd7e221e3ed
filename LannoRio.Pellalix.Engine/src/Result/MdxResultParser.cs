/*
 * Converts an ADOMD.NET CellSet into the caller's QueryResult. Axis 0 tuples become columns, axis
 * 1 tuples become rows, and each row and column intersection becomes a flat cell with X and Y
 * coordinates. A column tuple whose last member's unique name carries double-underscore markers is
 * a helper column: it produces no column, its cells become row properties, and later column
 * indexes and cell X values shift left to stay contiguous. FillQueryResult resets the per-parse
 * state and then runs Parse, which handles columns before rows because the row and cell steps read
 * the helper-column lists that the column step fills. Parent unique names, level captions and
 * dimensions come from the text of unique names and from per-hierarchy arrays that remember
 * earlier members.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Microsoft.AnalysisServices.AdomdClient;

namespace LannoRio.Pellalix.Engine.Result
{
    /// <summary>
    /// FillQueryResult resets the per-parse fields at the start of each call, so one instance can
    /// parse successive cellsets but not several at once.
    /// </summary>
    public class MdxResultParser
    {
        private List<DataTable> resultTables = new List<DataTable>();
        private CellSet cellSet;
        /// <summary>
        /// FillQueryResult replaces this with the caller's object, so every column, row, cell and
        /// status is written straight into the caller's result.
        /// </summary>
        private QueryResult queryResult = new QueryResult();

        /// <summary>
        /// When false, every column tuple becomes an ordinary column and every cell an ordinary
        /// cell; the constructor sets it true.
        /// </summary>
        private bool lookForSpecialityColumns;

        /// <summary>
        /// Keyed by the axis-0 tuple index of each helper column; IsSpecialCell compares the value
        /// with parentuniquename.
        /// </summary>
        private Dictionary<int, string> nameOfSpecialityColumns;
        private List<SpecialColumnEntry> specialColumnEntries;
        /// <summary>
        /// Holds axis-0 tuple indexes of helper columns in ascending order, because AddColumns
        /// visits tuples in order. Counting the entries below an index gives the shift applied to
        /// later columns and cells.
        /// </summary>
        private List<int> colIndexesForSpecialityColumns;

        /// <summary>
        /// Indexed by hierarchy position on the axis and level depth; each slot keeps the unique
        /// name of the last member seen at that depth. Only depths 0 to 9 fit, and a deeper member
        /// throws, which FillQueryResult records as a parsing error.
        /// </summary>
        private string[,] columnsParentUniqueName;
        private string[,] rowsParentUniqueName;

        /// <summary>
        /// Row-only caches, filled by the first member that needs them and reused for later rows:
        /// the level caption at [position, depth - 1] and the dimension per position.
        /// </summary>
        private string[,] rowsLevelCaption;
        private string[] rowsDimension;



        /// <summary>
        /// Describes one helper column: Type 1 is a standalone name taken from a [__name__]
        /// segment, and Type 2 is a name attached to the master member given in MasterUniqueName.
        /// </summary>
        private class SpecialColumnEntry
        {
            public int Type;
            public string MasterUniqueName;
            public int ColumnIndex;
            public int OwnerColumnIndex;
            public int MastIndex;
            public string Name;
        }


        public MdxResultParser()
        {
            lookForSpecialityColumns = true;
        }


        public void FillQueryResult(CellSet cellSet, ref QueryResult qResult)
        {
            Stopwatch sw = new Stopwatch();
            queryResult = qResult;
            queryResult.ParsingStarted = System.DateTime.Now;

            try
            {
                sw.Start();

                this.cellSet = cellSet;

                nameOfSpecialityColumns = new Dictionary<int, string>();

                specialColumnEntries = new List<SpecialColumnEntry>();
                colIndexesForSpecialityColumns = new List<int>();

                // A missing axis gives a count of 0 and zero-sized arrays; with no axes, Parse
                // adds nothing.
                int columnHierarchyCount = cellSet.Axes.Count > 0 ? cellSet.Axes[0].Set.Hierarchies.Count : 0;
                int rowHierarchyCount = cellSet.Axes.Count > 1 ? cellSet.Axes[1].Set.Hierarchies.Count : 0;
                columnsParentUniqueName = new string[columnHierarchyCount, 10];
                rowsParentUniqueName = new string[rowHierarchyCount, 10];

                rowsLevelCaption = new string[rowHierarchyCount, 10];
                rowsDimension = new string[rowHierarchyCount];

                this.Parse();

                GetLastUpdatedDates();
            }
            catch (System.Exception ex)
            {
                // Whatever Parse added before the failure stays in queryResult, so a result marked
                // ParsingError can be partly filled.
                queryResult.ParsingErrorMessage = "Query executed successfully, but a parsing error occured: " + ex.Message;
                queryResult.ExecutionStatus = global::Pellalix.Common.Logging.ExecutionStatus.ParsingError;
            }
            finally
            {
                sw.Stop();
                queryResult.ParsingDuration = sw.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// A quick and a little hack-like way to get some details on LastDataUpdate as it is not actually exposed by the ADOMD.NET data provider
        /// </summary>
        private void GetLastUpdatedDates()
        {
            // Reads the first cube listed in OlapInfo and stores both timestamps converted to UTC.
            // Any failure, such as no cube being listed, is swallowed and leaves those fields
            // unchanged without affecting ExecutionStatus.
            try
            {
                DateTime lastDataUpdate = System.DateTime.SpecifyKind(cellSet.OlapInfo.CubeInfo.Cubes[0].LastDataUpdate, System.DateTimeKind.Unspecified);
                DateTime lastSchemaUpdate = System.DateTime.SpecifyKind(cellSet.OlapInfo.CubeInfo.Cubes[0].LastSchemaUpdate, System.DateTimeKind.Unspecified);

                System.DateTimeOffset itDataUpdate = new System.DateTimeOffset(lastDataUpdate, System.TimeSpan.FromHours(2));
                System.DateTimeOffset itSchemaUpdate = new System.DateTimeOffset(lastSchemaUpdate, System.TimeSpan.FromHours(2));

                queryResult.LastDataUpdate = cellSet.OlapInfo.CubeInfo.Cubes[0].LastDataUpdate.ToUniversalTime(); ;
                queryResult.LastSchemaUpdate = cellSet.OlapInfo.CubeInfo.Cubes[0].LastSchemaUpdate.ToUniversalTime(); ;
            }
            catch (System.Exception)
            {
                
            }
        }


        private void Parse()
        {
            // AddColumns must run before AddRows, because it fills colIndexesForSpecialityColumns,
            // specialColumnEntries and nameOfSpecialityColumns, which AddCells, IsSpecialCell and
            // AddCell read for every row.
            this.AddXAxisHierarchies();

            this.AddColumns();
            this.AddRows();
        }

        private void AddColumns()
        {
            if (cellSet.Axes.Count == 0)
            {
                return;
            }

            for (int tuplesCounter = 0; tuplesCounter < cellSet.Axes[0].Set.Tuples.Count; tuplesCounter++)
            {
                Microsoft.AnalysisServices.AdomdClient.Tuple adomdTuple = cellSet.Axes[0].Set.Tuples[tuplesCounter];

                // A helper column is recorded by IsSpecialColumn and emits no QueryColumn;
                // IsSpecialCell handles its cells row by row.
                if (this.lookForSpecialityColumns && this.IsSpecialColumn(adomdTuple, tuplesCounter))
                {
                }
                else
                {
                    this.AddColumn(tuplesCounter);
                }
            }
        }


        private void AddColumn(int tuplesCounter)
        {
            QueryColumn qColumn = new QueryColumn();

            // Helper columns to the left are already recorded, so subtracting their count closes
            // the gaps: with a helper at tuple 1, tuple 3 gets Index 2.
            qColumn.Index = tuplesCounter - colIndexesForSpecialityColumns.Count();


            for (int memberCounter = 0; memberCounter < cellSet.Axes[0].Set.Tuples[tuplesCounter].Members.Count; memberCounter++)
            {
                Microsoft.AnalysisServices.AdomdClient.Member adomdMember = cellSet.Axes[0].Set.Tuples[tuplesCounter].Members[memberCounter];

                QueryMember qMember = new QueryMember();

                qMember.Caption = adomdMember.Caption;
                qMember.UniqueName = adomdMember.UniqueName;
                qMember.ChildCount = adomdMember.ChildCount;
                qMember.Description = adomdMember.Description;


                qMember.LevelName = adomdMember.LevelName;
                // Takes the last bracketed part of the level name, so
                // [Product].[Category].[Subcategory] gives Subcategory.
                qMember.LevelCaption = GetFriendlyLevelNameFromUniqueName(qMember.LevelName);

                qMember.LevelDepth = adomdMember.LevelDepth;


                // The member is recorded before resolving so that later tuples can find it as a
                // parent. For example, an All member at depth 0 stored in [0,0] is returned as the
                // parent of a depth-1 member at the same position in a later tuple.
                this.columnsParentUniqueName[memberCounter, adomdMember.LevelDepth] = adomdMember.UniqueName;
                qMember.ParentUniqueName = TryResolveParentUniqueName(memberCounter, qMember.LevelDepth, this.columnsParentUniqueName);

                // Members are matched to hierarchies by position, so memberCounter must stay
                // within the axis hierarchy count.
                qMember.Hierarchy = cellSet.Axes[0].Set.Hierarchies[memberCounter].UniqueName;
                qMember.Dimension = GetDimensionFromUniqueName(qMember.Hierarchy);


                qColumn.Members.Add(qMember);
            }

            this.queryResult.Columns.Add(qColumn);
        }


        private void AddXAxisHierarchies()
        {
            if (cellSet.Axes.Count > 0)
            {
                for (int counter = 0; counter < cellSet.Axes[0].Set.Hierarchies.Count; counter++)
                {
                    // Index is the hierarchy's position on axis 0, the same position used as
                    // memberCounter when members are read.
                    queryResult.ColumnHierarchies.Add(
                        new QueryHierarchy
                        {
                            ParentDimension = "NO NEED?",
                            UniqueName = cellSet.Axes[0].Set.Hierarchies[counter].UniqueName,
                            Caption = "NO NEED?",
                            Index = counter
                        }
                    );
                }
            }
        }

        private void AddYAxisHierarchies()
        {

            for (int counter = 0; counter < cellSet.Axes[1].Set.Hierarchies.Count; counter++)
            {
                queryResult.RowHierarchies.Add
                    (new QueryHierarchy
                    {
                        ParentDimension = "NO NEED?",
                        UniqueName = cellSet.Axes[1].Set.Hierarchies[counter].UniqueName,
                        Caption = "NO NEED?",
                        Index = counter
                    }
                );
            }

        }

        private void AddRows()
        {
            // Without a row axis no rows are added, and because cells are produced only through
            // AddRow, no cells are added either.
            if (cellSet.Axes.Count > 1)
            {
                this.AddYAxisHierarchies();
                

                for (int rowTupleCounter = 0; rowTupleCounter < cellSet.Axes[1].Set.Tuples.Count; rowTupleCounter++)
                {
                    Microsoft.AnalysisServices.AdomdClient.Tuple adomdTuple = cellSet.Axes[1].Set.Tuples[rowTupleCounter];
                    this.AddRow(adomdTuple, rowTupleCounter);
                }
            }
        }

        private void AddRow(Microsoft.AnalysisServices.AdomdClient.Tuple adomdTuple, int rowTupleCounter)
        {
            QueryRow qRow = new QueryRow();
            qRow.Index = rowTupleCounter;


            for (int memberCounter = 0; memberCounter < cellSet.Axes[1].Set.Tuples[rowTupleCounter].Members.Count; memberCounter++)
            {

                Microsoft.AnalysisServices.AdomdClient.Member adomdMember = cellSet.Axes[1].Set.Tuples[rowTupleCounter].Members[memberCounter];

                QueryMember pbMember = new QueryMember();

                pbMember.Caption = adomdMember.Caption;
                pbMember.UniqueName = adomdMember.UniqueName;
                pbMember.ChildCount = adomdMember.ChildCount;
                pbMember.Description = adomdMember.Description;

                pbMember.LevelName = adomdMember.LevelName;
                pbMember.LevelDepth = adomdMember.LevelDepth;


                // Uses the same parent tracking as columns, but in the separate rows array so
                // column and row hierarchies never share slots.
                this.rowsParentUniqueName[memberCounter, adomdMember.LevelDepth] = adomdMember.UniqueName;
                pbMember.ParentUniqueName = TryResolveParentUniqueName(memberCounter, adomdMember.LevelDepth, this.rowsParentUniqueName);


                //only calculate if not already in cache
                if (adomdMember.LevelDepth > 0 && adomdMember.LevelDepth <= 10)
                {
                    // Depths 1 to 10 are cached at slot depth - 1, so the first member seen at a
                    // given position and depth supplies the caption for all later ones. Depth-0
                    // members take the else branch and compute their caption every time.
                    if (this.rowsLevelCaption[memberCounter, adomdMember.LevelDepth - 1] == null)
                    {
                        this.rowsLevelCaption[memberCounter, adomdMember.LevelDepth - 1] = GetFriendlyLevelNameFromUniqueName(pbMember.LevelName);
                    }
                    pbMember.LevelCaption = this.rowsLevelCaption[memberCounter, adomdMember.LevelDepth - 1];
                    
                    if (this.rowsDimension[memberCounter] == null)
                    {
                        this.rowsDimension[memberCounter] = GetDimensionFromUniqueName(cellSet.Axes[1].Set.Hierarchies[memberCounter].UniqueName);
                    }
                    pbMember.Dimension = this.rowsDimension[memberCounter];
                }
                else
                {
                    pbMember.LevelCaption = GetFriendlyLevelNameFromUniqueName(pbMember.LevelName);
                }

                pbMember.Hierarchy = cellSet.Axes[1].Set.Hierarchies[memberCounter].UniqueName;




                //Improvement: Only calculate if not already in cache
                if (this.rowsDimension[memberCounter] == null)
                {
                    // This second check also covers depth-0 members, which skip the cached block
                    // above, so every member gets a dimension.
                    this.rowsDimension[memberCounter] = GetDimensionFromUniqueName(cellSet.Axes[1].Set.Hierarchies[memberCounter].UniqueName);
                }
                pbMember.Dimension = this.rowsDimension[memberCounter];

                qRow.Members.Add(pbMember);
            }


            // Cells are added only after the members are filled, because IsSpecialCell can add row
            // properties and overwrite Members[0].ParentUniqueName on this row before it is
            // stored.
            this.AddCells(qRow, rowTupleCounter);

            queryResult.Rows.Add(qRow);

            return;

        }

        /// <summary>
        /// Tries to resolve the ParentUniqueName for a given memberCounter, levelDepth and an array somehow containing the possible ParentUniqueNames
        /// </summary>
        /// <param name="memberCounter"></param>
        /// <param name="levelDepth"></param>
        /// <param name="arr"></param>
        /// <returns></returns>
        private string TryResolveParentUniqueName(int memberCounter, int levelDepth, string[,] arr)
        {
            string ret = string.Empty;
            // Searches from depth - 1 down to 0 and returns the nearest shallower unique name
            // recorded for this position. Depth 0, or no recorded ancestor, gives an empty string.
            // Slots are never cleared within a parse, so the value can come from any earlier
            // tuple.
            if (levelDepth > 0)
            {
                for (int i = levelDepth - 1; i >= 0; i--)
                {
                    if (arr[memberCounter, i] != null)
                    {
                        ret = arr[memberCounter, i];
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Resolves the [LevelName] from a given member UniqueName.
        /// </summary>
        /// <param name="UniqueName"></param>
        /// <returns></returns>
        private string GetFriendlyLevelNameFromUniqueName(string UniqueName)
        {
            string ret = string.Empty;

            if (!string.IsNullOrEmpty(UniqueName))
            {
                // Uses the last '[' and the last ']'; if the last ']' comes before the last '[',
                // as in [a].[b, the result is empty.
                var bi = UniqueName.LastIndexOf('[');
                var index2 = UniqueName.LastIndexOf(']');

                if (bi >= 0 && index2 >= 0 && bi < index2)
                {
                    ret = UniqueName.Substring(bi + 1, index2 - bi - 1);
                }
            }

            return ret;
        }

        /// <summary>
        /// Resolves the [Dimension] from a given Hierarchy or Level UniqueName.
        /// </summary>
        /// <param name="UniqueName"></param>
        /// <returns></returns>
        private string GetDimensionFromUniqueName(string UniqueName)
        {
            string ret = "";

            if (!string.IsNullOrEmpty(UniqueName))
            {
                // Uses the first bracket pair and keeps the brackets, so [Product].[Category]
                // gives [Product], unlike the level caption, which drops them.
                var bi = UniqueName.IndexOf('[');
                var index2 = UniqueName.IndexOf(']');

                if (bi >= 0 && index2 >= 0 && bi < index2)
                {
                    ret = UniqueName.Substring(bi, index2 - bi + 1);
                }
            }

            return ret;
        }

        private void AddCells(QueryRow qRow, int rowTupleCounter)
        {

            // Visits every column tuple, helper ones included; Cells[column, row] addresses the
            // cell by its tuple indexes on axis 0 and axis 1.
            for (int columnTupleCounter = 0; columnTupleCounter < cellSet.Axes[0].Set.Tuples.Count; columnTupleCounter++)
            {
                var cell = cellSet.Cells[columnTupleCounter, rowTupleCounter];
                // Cells in helper columns go to row properties instead of the cell list.
                if (lookForSpecialityColumns && this.IsSpecialCell(qRow, columnTupleCounter, cell))
                {

                }
                else
                {
                    this.AddCell(columnTupleCounter, rowTupleCounter, cell);
                }
            }
        }

        private void AddCell(int columnTupleCounter, int rowTupleCounter, Microsoft.AnalysisServices.AdomdClient.Cell adomdCell)
        {
            int specialityColumnsBefore = 0;
            if (lookForSpecialityColumns && this.colIndexesForSpecialityColumns.Count > 0)
            {
                // specialityColumnsBefore counts the helper columns to the left of this one, so that a cell's X
                // matches the gap-free QueryColumn.Index.
                specialityColumnsBefore = this.colIndexesForSpecialityColumns.Where(p => p < columnTupleCounter).Count();
            }


            QueryCell qCell = new QueryCell();

            try
            {
                if (adomdCell.Value != null)
                {
                    double outValue = 0;
                    // Parses the value's string form with the current culture. Numeric text
                    // becomes Value, with infinity shown as '-'; non-numeric text leaves Value
                    // null and keeps the provider's formatted string.
                    if (double.TryParse(adomdCell.Value.ToString(), out outValue))
                    {
                        qCell.Value = outValue;

                        if (double.IsInfinity(outValue))
                        {
                            qCell.FormattedValue = "-";
                        }
                        else
                        {
                            qCell.FormattedValue = adomdCell.FormattedValue;
                        }

                    }
                    else
                    {
                        qCell.Value = null;
                        qCell.FormattedValue = adomdCell.FormattedValue;
                    }
                }
                else
                {
                    qCell.Value = null;
                    qCell.FormattedValue = adomdCell.FormattedValue;
                }

                //CELLPROPERTIES
                if (adomdCell.CellProperties.Count > 3)
                {
                    // Extra properties are copied only when more than three came back; VALUE and
                    // FORMATTED_VALUE are skipped because Value and FormattedValue already hold
                    // them. The list is created on first use, so it stays null when nothing is
                    // copied, and a failure partway keeps what was added so far.
                    try
                    {
                        foreach (Microsoft.AnalysisServices.AdomdClient.CellProperty cellProperty in adomdCell.CellProperties)
                        {
                            if (cellProperty.Name.ToLower() == "formatted_value" || cellProperty.Name.ToLower() == "value")
                            {
                                continue;
                            }
                            else
                            {
                                if (qCell.CellProperties == null)
                                {
                                    qCell.CellProperties = new List<CellProperty>();
                                }
                                qCell.CellProperties.Add(new CellProperty() { Name = cellProperty.Name, Value = cellProperty.Value?.ToString() ?? "" });

                            }
                        }
                    }
                    catch (System.Exception ex)
                    {

                    }
                }
            }
            catch (System.Exception ex)
            {
                // A cell that fails to read is still added, showing '-', and the failure is
                // counted in CellErrors.
                qCell.FormattedValue = "-";
                queryResult.CellErrors++;
            }

            qCell.X = columnTupleCounter - specialityColumnsBefore;
            qCell.Y = rowTupleCounter;

            queryResult.Cells.Add(qCell);
        }

        private bool IsSpecialCell(QueryRow qRow, int columnTupleCounter, Microsoft.AnalysisServices.AdomdClient.Cell adomdCell)
        {

            // Returns true for every helper column index, even when no entry matches or the
            // property already exists, so such cells never reach the cell list.
            if (this.lookForSpecialityColumns && this.colIndexesForSpecialityColumns.Contains(columnTupleCounter))
            {
                var entry = this.specialColumnEntries.Find(p => p.ColumnIndex == columnTupleCounter);
                if (entry != null)
                {
                    // Each row gets one property per name and owner; OwnerColumn is the master
                    // unique name for Type 2 entries and null for Type 1.
                    if (!qRow.HasRowProperty(entry.Name, entry.MasterUniqueName))
                    {
                        if (qRow.RowProperties == null)
                        {
                            qRow.RowProperties = new List<RowProperty>();
                        }

                        qRow.RowProperties.Add(new RowProperty()
                            {
                                Name = entry.Name,
                                Value = adomdCell.Value?.ToString() ?? "",
                                OwnerColumn = entry.MasterUniqueName
                            });

                        queryResult.HasRowProperties = true;

                        // Reads nameOfSpecialityColumns, which for Type 1 equals the entry name,
                        // so [__parentuniquename__] gives parentuniquename. A Type 2 column such
                        // as [sales__parentuniquename__] is stored as sales__parentuniquename and
                        // does not match. On a match, the cell value replaces the first row
                        // member's parent.
                        if (this.nameOfSpecialityColumns[columnTupleCounter].ToLower() == "parentuniquename")
                        {
                            qRow.Members[0].ParentUniqueName = adomdCell.Value != null ? adomdCell.Value.ToString() : "";
                        }
                    }
                }

                return true;
            }

            return false;
        }

        private bool IsSpecialColumn(Microsoft.AnalysisServices.AdomdClient.Tuple adomdTuple, int tuplesCounter)
        {
            // Only the tuple's last member is inspected, in lowercase, so every derived name and
            // master is lowercase.
            string uniqueName = adomdTuple.Members[adomdTuple.Members.Count - 1].UniqueName.ToLower();

            // Type 1 example: [Measures].[__Note__] becomes [measures].[__note__] and gives the
            // name note. This test runs first, so a name containing both [__ and __] never becomes
            // Type 2.
            if (uniqueName.Contains("[" + "__") && uniqueName.Contains("__" + "]"))
            {
                this.colIndexesForSpecialityColumns.Add(tuplesCounter);
                string uName = uniqueName.Substring(uniqueName.IndexOf("[" + "__") + 3);
                uName = uName.TrimEnd(new char[] { '_', ']' });
                // Tuple indexes are unique within one parse and the dictionary is recreated by
                // each FillQueryResult, so Add never meets a duplicate key.
                this.nameOfSpecialityColumns.Add(tuplesCounter, uName);

                SpecialColumnEntry sce = new SpecialColumnEntry()
                {
                    Type = 1, //speaking of content type
                    ColumnIndex = tuplesCounter,
                    Name = uName
                };
                specialColumnEntries.Add(sce);

                return true;
            }
            // Type 2 example: [measures].[sales__note__] gives member note and master
            // [measures].[sales]. nameOfSpecialityColumns gets sales__note, the last dotted
            // segment trimmed of brackets and underscores.
            if (uniqueName.Contains("__") && uniqueName.Contains("__" + "]"))
            {
                this.colIndexesForSpecialityColumns.Add(tuplesCounter);
                string member = uniqueName.Substring(uniqueName.IndexOf("__") + 2);
                member = member.TrimEnd(new char[] { '_', ']' });

                //handle the master memebr UniqueName
                string masterUniqueName = uniqueName.Replace("__" + member + "__", "");

                // With several members, the master becomes a parenthesised list of the other
                // members' lowercased Name values followed by the master, such as
                // (x,[measures].[sales]) when the first member is named x.
                if (adomdTuple.Members.Count > 1)
                {
                    string mUName = "(";
                    for (var x = 0; x < adomdTuple.Members.Count - 1; x++)
                    {
                        mUName += adomdTuple.Members[x].Name.ToLower() + ",";
                    }
                    mUName += masterUniqueName + ")";
                    masterUniqueName = mUName;
                }

                int lastDotIndex = uniqueName.LastIndexOf(".");
                string specialityColumnName = uniqueName.Substring(lastDotIndex + 1);
                specialityColumnName = specialityColumnName.Trim(new char[] { '[', ']', '_' });

                this.nameOfSpecialityColumns.Add(tuplesCounter, specialityColumnName);

                SpecialColumnEntry sce = new SpecialColumnEntry()
                {
                    Type = 2, //speaking of content type
                    MasterUniqueName = masterUniqueName,
                    ColumnIndex = tuplesCounter,
                    Name = member
                };

                specialColumnEntries.Add(sce);

                return true;
            }

            return false;
        }

    }
}
