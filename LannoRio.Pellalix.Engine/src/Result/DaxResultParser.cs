/*
 * Turns the tables of a DAX query's DataSet into a QueryResult of columns, rows, cells and
 * hierarchies, steered by the DaxState passed to the constructor. GetQueryResult stores each table
 * after renaming bracketed column names. It treats the last table as the data table and, when
 * exactly two tables arrive, the first as the list of cross-join column combinations.
 * BuildQueryResult runs in a fixed order: columns first, because cell placement indexes into
 * queryResult.Columns; rows next, which also create the cells; then the total-row fix; and
 * hierarchies last, since they read the first finished row and column. The table list and the
 * result are instance fields, so each call adds to what earlier calls built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LannoRio.Pellalix.Engine.Query;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using Newtonsoft.Json;
using System.Linq;

namespace LannoRio.Pellalix.Engine.Result
{
    public class DaxResultParser
    {
        public DaxResultParser(DaxState state)
        {
            this.state = state;
        }
        /// <summary>
        /// Query description read by every step: values, rollup members, row definitions and
        /// total-row options all come from it, and each value's ResolvedColumnIndex is written back
        /// into it.
        /// </summary>
        DaxState state;

        /// <summary>
        /// Tables in DataSet order; the order matters because MainResultTable takes the last one
        /// and ColumnsResultTable the first.
        /// </summary>
        List<DataTable> resultTables = new List<DataTable>();

        public bool IsCrossJoining
        {
            get
            {
                return this.state.IsCrossJoining;
            }
        }


        /// <summary>
        /// The main, data bearing table
        /// </summary>
        public DataTable MainResultTable
        {
            get
            {
                // Throws while the list is empty, so it is only usable after GetQueryResult has
                // added the tables.
                return resultTables[resultTables.Count - 1];
            }
        }

        /// <summary>
        /// When the query is a cross join, the second query wil result in a single column, containing the cross join values.
        /// </summary>
        public DataTable ColumnsResultTable
        {
            get
            {
                // Exactly two tables mean a cross join; one table, or three or more, give null,
                // and the cross-join branch of ResolveColumns needs a non-null table here.
                if (resultTables.Count == 2)
                    return resultTables[0];
                else
                    return null;
            }
        }

        /// <summary>
        /// Single result object, filled step by step by BuildQueryResult and returned as it is.
        /// </summary>
        QueryResult queryResult = new QueryResult();
        public QueryResult GetQueryResult(DataSet resultSet)
        {
            // Columns are renamed in place before storing, so later lookups use the underscored
            // forms, as ResolveDataTableColIndex does.
            foreach (DataTable table in resultSet.Tables)
            {
                resultTables.Add(SafeNameColumns(table));
            }

            this.BuildQueryResult();

            return queryResult;
        }
  

        /// <summary>
        /// -1 means not yet counted; the first read of NumberOfRollups caches
        /// RowRollupMembers.Count, so later changes to that list are not seen.
        /// </summary>
        int numOfRollups = -1;
        private int NumberOfRollups
        {
            get
            {
                if (this.numOfRollups < 0)
                    this.numOfRollups = this.state.RowRollupMembers.Count;

                return this.numOfRollups;
            }
        }

        /// <summary>
        /// Makes sure none of the column names contain brackets.
        /// </summary>
        /// <param name="resultTable"></param>
        /// <returns></returns>
        private DataTable SafeNameColumns(DataTable resultTable)
        {
            foreach (DataColumn col in resultTable.Columns)
            {
                // Renames in place on the caller's table: "[Sales]" becomes "_Sales_".
                col.ColumnName = col.ColumnName.Replace('[', '_').Replace(']', '_');
            }
            return resultTable;
        }

        /// <summary>
        /// Determines the unique content of each column
        /// </summary>
        void ResolveColumns()
        {
            // For cross joins each row of ColumnsResultTable is one column combination, repeated
            // once per value in combination-major order: with combinations A and B and values V1
            // and V2, the columns are A·V1, A·V2, B·V1 and B·V2, indexed 0 to 3.
            // ResolveCells_ColumnCrossJoin relies on that layout.
            if (IsCrossJoining)
            {
                int numOfVals = this.state.Values.Count;
                // With no values the loop still runs once per combination with dVal null, so the
                // combination alone forms a column.
                if (numOfVals == 0)
                    numOfVals = 1;

                int index = 0;
                foreach (DataRow colRow in ColumnsResultTable.Rows)
                {
                    for (int i = 0; i < numOfVals; i++) {
                        string caption = "";
                        var dVal = this.state.Values.Count > 0 ? this.state.Values[i] : null;
                        var col = new QueryColumn();

                        // Row and cell properties create no column and do not advance index, so
                        // only plain values take column slots.
                        if (dVal == null || (dVal.IsCellProperty != true && dVal.IsRowProperty != true)){
                            for (int j = 0; j < colRow.Table.Columns.Count; j++)
                            {
                                var member = new QueryMember();
                                // Column j of the combination row is paired with
                                // ColumnRollupMembers[j] by position, so that list needs at least
                                // as many entries as the combinations table has columns.
                                var rollupMember = this.state.ColumnRollupMembers[j];

                                member.Caption = colRow[j].ToString();
                                member.Dimension = rollupMember.RollupColumnDefinition.DimensionName;
                                member.Hierarchy = rollupMember.RollupColumnDefinition.HierarchyName;
                                member.LevelName = rollupMember.RollupColumnDefinition.LevelName;
                                // A definition unique name "[Date].[Year]" and a cell value 2023
                                // give "[Date].[Year].&[2023]".
                                member.UniqueName = $"{rollupMember.RollupColumnDefinition.UniqueName}.&[{colRow[j]}]";
                                member.DaxName = "";
                                member.DaxTable = rollupMember.RollupColumnDefinition.TableName;
                                member.DaxColumn = rollupMember.RollupColumnDefinition.ColumnName;
                                member.DaxContent = colRow[j].ToString();
                                // Captions are joined with commas: the values ("2023", "Q1") build
                                // "2023,Q1,".
                                caption = caption + member.Caption + ",";
                                col.Members.Add(member);
                            }

                            if (dVal != null)
                            {

                                var member = new QueryMember();

                                member.Caption = dVal.Caption;
                                member.Dimension = dVal.DimensionName;
                                member.Hierarchy = dVal.HierarchyName;
                                member.UniqueName = dVal.UniqueName;
                                member.LevelName = "";
                                member.DaxName = dVal.DaxName;
                                member.DaxTable = dVal.TableName;
                                member.DaxColumn = dVal.ColumnName;
                                member.DaxContent = dVal.Caption;
                                col.Members.Add(member);
                                // Adding the value caption gives "2023,Q1,Sales"; when dVal is
                                // null this step is skipped and the caption keeps its trailing
                                // comma.
                                caption += member.Caption;
                                caption = caption.TrimEnd(',');
                                
                            }

                            col.Caption = caption;
                            col.Index = index;
                            // With no value these metadata fields are null, and
                            // ConvertMdxFormatToStringFormat passes null through.
                            col.VisualizationType = dVal?.ColumnType;
                            col.DocTypeId = dVal?.DocTypeId;
                            col.DataFormatType = dVal?.DataTypeName;
                            col.FormatString = ConvertMdxFormatToStringFormat(dVal?.FormatString);
                            queryResult.Columns.Add(col);

                            index++;
                        }
                    }
                }
            }
            else
            {
                // Without a cross join, plain values become columns first and in Values order, so
                // the n-th non-property value sits at column n; ResolveCells uses its value
                // counter as X on that basis.
                foreach (DaxDefinitionValue daxVal in this.state.Values)
                {
                    if (daxVal.IsCellProperty != true && daxVal.IsRowProperty != true)
                    {
                        
                        QueryColumn col = new QueryColumn();
                        // A non-empty caption on the originating query measure wins over the
                        // value's own caption; Description follows the same rule.
                        string itemCaption = !string.IsNullOrEmpty(daxVal.OriginQueryMeasure?.Caption) ? daxVal.OriginQueryMeasure.Caption : daxVal.Caption;
                        // The current count equals the position this column is about to take.
                        col.Index = queryResult.Columns.Count;
                        col.Caption = !string.IsNullOrEmpty(daxVal.OriginQueryMeasure?.Caption) ? daxVal.OriginQueryMeasure.Caption : daxVal.Caption;
                        col.Description = !string.IsNullOrEmpty(daxVal.OriginQueryMeasure?.Description) ? daxVal.OriginQueryMeasure.Description : daxVal.Description;
                        col.Members.Add(new QueryMember() { Caption = itemCaption, Dimension = daxVal.DimensionName, UniqueName = daxVal.UniqueName, DaxName = daxVal.DaxName, DaxTable = daxVal.TableName, DaxColumn = daxVal.ColumnName, DaxContent = itemCaption });
                        col.VisualizationType = daxVal.ColumnType;
                        col.DocTypeId = daxVal.DocTypeId;
                        col.DataFormatType = daxVal.DataTypeName;
                        col.FormatString = ConvertMdxFormatToStringFormat(daxVal.FormatString);
                        queryResult.Columns.Add(col);
                    }
                }

                // Active column definitions are appended after the value columns, with empty
                // formatting fields and a "[Measures]." prefixed unique name; their Index is not
                // assigned here.
                foreach (DaxDefinitionColumn col in this.state.ActiveColumns)
                {
                    QueryColumn newQCol = new QueryColumn();
                    newQCol.Caption = col.Caption;
                    newQCol.Members.Add(new QueryMember() { Caption = col.Caption, Dimension = col.DimensionName, Hierarchy = col.HierarchyName, LevelName = col.LevelName, UniqueName = "[Measures]." + col.DaxName, DaxName = col.DaxName, DaxTable = col.TableName, DaxColumn = col.ColumnName, DaxContent = col.Caption });
                    newQCol.VisualizationType = "";
                    newQCol.DocTypeId = "";
                    newQCol.DataFormatType = "";
                    newQCol.FormatString = "";

                    queryResult.Columns.Add(newQCol);
                }
            }
        }

        private string ConvertMdxFormatToStringFormat(string formatString)
        {
            string resultFormat = formatString;
            // Only the literal text "percent", including its double quotes and in any letter case,
            // is mapped to "P2"; any other string, empty or null is returned unchanged.
            if (!String.IsNullOrEmpty(formatString) && formatString.ToLower() == "\"percent\"")
            {
                resultFormat = "P2";
            }
            return resultFormat;
        }


        /// <summary>
        /// Builds the hierarchies of columns
        /// </summary>
        void BuildColumnHierarchies()
        {
            QueryColumn firstCol = null;

            if (queryResult.Columns.Count > 0)
            {
                firstCol = queryResult.Columns[0];

                if (firstCol != null)
                {
                    // One hierarchy per member of the first column, named "Dimension.Hierarchy",
                    // or the dimension alone when Hierarchy is empty; in a cross join that is one
                    // per combination part plus one for the value member.
                    foreach (QueryMember member in firstCol.Members)
                    {
                        string hUniqueName = !String.IsNullOrEmpty(member.Hierarchy) ? member.Dimension + "." + member.Hierarchy : member.Dimension;
                        QueryHierarchy hier = new QueryHierarchy();
                        hier.UniqueName = hUniqueName;
                        hier.Caption = hUniqueName;
                        queryResult.ColumnHierarchies.Add(hier);
                    }
                }
            }
        }

        /// <summary>
        /// Builds hierarchies of rows
        /// </summary>
        void BuildRowHierarchies()
        {
            QueryRow firstRow = null;

            if (queryResult.Rows.Count > 0)
            {
                firstRow = queryResult.Rows[0];
            }

            if (firstRow != null)
            {
                // Same naming rule, taken from the first row; when that row is the total row,
                // HandleTotalRow has already copied its neighbour's dimension and hierarchy into
                // it.
                foreach (QueryMember member in firstRow.Members)
                {
                    string hUniqueName = !String.IsNullOrEmpty(member.Hierarchy) ? member.Dimension + "." + member.Hierarchy : member.Dimension;
                    QueryHierarchy hier = new QueryHierarchy();
                    hier.UniqueName = hUniqueName;
                    hier.Caption = hUniqueName;
                    queryResult.RowHierarchies.Add(hier);
                }
            }
        }

        /// <summary>
        /// Resolves the index of the column in the result table that contains the given DaxDefinitionValue's values
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int ResolveDataTableColIndex(DaxDefinitionValue value)
        {
            int index = -1;
            foreach (DataColumn col in MainResultTable.Columns)
            {
                // Matches the plain name or the name wrapped in underscores, because
                // SafeNameColumns turned "[Sales]" into "_Sales_". The ordinal found is cached on
                // the value for ResolveCells_ColumnCrossJoin; -1 comes back when nothing matches.
                if (col.ColumnName == value.ColumnName || col.ColumnName == "_" + value.ColumnName + "_")
                {
                    index = col.Ordinal;
                    value.ResolvedColumnIndex = index;
                    break;
                }
            }

            return index;
        }

        // Builds the result of the query.
        void BuildQueryResult()
        {
            ResolveColumns();
            ResolveRows();
            this.HandleTotalRow();
            BuildRowHierarchies();
            BuildColumnHierarchies();
        }

        //Builds the Rows
        void ResolveRows()
        {
            int numOfRollupMembetrs = this.state.RowRollupMembers.Count;
            int numOfTableRows = numOfRollupMembetrs+1; //add extra one at the end so that when we go back and forth we don't need to check if 
            int prevLevel = -1;
            int rowIndex = 0;
            // prevLevelUniqueNames[d] holds the unique name of the last row seen at depth d, so a
            // row at depth d takes the name at d-1 as parent. Depths run from 0, the row with all
            // rollups active, to the rollup count, the detail rows: with 2 rollup members the
            // array has 3 slots.
            string[] prevLevelUniqueNames = new string[numOfTableRows];

            // Cross join here is detected from a "_ColumnIndex_" column in the data table, not
            // from the state flag.
            bool crossJoining = this.MainResultTable.Columns.Contains("_ColumnIndex_");

            QueryRow prevRow = null; 
            
            string parentUniqueName = this.state.RowToDrillOn != null ? this.state.RowToDrillOn.UniqueName : null;


            QueryRow totalRow = null;
            DataRow totalDataRow = null;

            // Row-and-column query types: the same row member can arrive once per column
            // combination, and these rows are merged into one QueryRow.
            if (this.state.QueryType == InternalDaxQueryType.Rows_Values_Columns || this.state.QueryType == InternalDaxQueryType.Rows_NoValues_Columns)
            {
                foreach (DataRow row in MainResultTable.Rows)
                {
                    long columnIndex = 0;
                    if (crossJoining)
                        columnIndex = row["_ColumnIndex_"] != DBNull.Value ? (Int64)row["_ColumnIndex_"] : 0;
                    else
                        columnIndex = 0;

                    QueryRow newRow = ResolveRow(row);

                    // Rows are merged by UniqueName: a later data row for the same row member
                    // reuses the QueryRow already listed and only adds its own cells at its
                    // combination.
                    QueryRow duplicateRow = queryResult.Rows.Find(p => p.UniqueName == newRow.UniqueName);
                    bool hasDuplicateRow = duplicateRow != null;
                    if (duplicateRow != null)
                        newRow = duplicateRow;
                    

                    if (!hasDuplicateRow)
                    {
                        prevRow = newRow;
                        prevRow.Index = rowIndex;
                        prevLevel = prevRow.Members[0].LevelDepth;
                        // Parent rule: the drill target's unique name when drilling; otherwise the
                        // last name seen one level up, an empty string for a top-level first row,
                        // and "ALL_MEMBER" for a later top-level row. For example, a depth-2 row
                        // that follows a depth-1 row named X gets X as its parent.
                        if (!String.IsNullOrEmpty(parentUniqueName))
                        {
                            prevRow.Members[0].ParentUniqueName = parentUniqueName;
                        }
                        else
                            prevRow.Members[0].ParentUniqueName = prevLevel > 0 ? prevLevelUniqueNames[prevLevel - 1] : rowIndex == 0 ? "" : "ALL_MEMBER";

                        // Depth-0 rows are listed only when IncludeTotalRow is set; rowIndex
                        // advances only for listed rows, so listed indexes stay contiguous.
                        if (prevLevel > 0 || this.state.IncludeTotalRow)
                        {
                            queryResult.Rows.Add(prevRow);
                            rowIndex++;
                        }

                        prevLevelUniqueNames[prevLevel] = prevRow.Members[0].UniqueName;

                        // An unlisted depth-0 row still records its name for its children but gets
                        // no cells.
                        if (prevLevel == 0 && state.IncludeTotalRow != true)
                        {
                            continue;
                        }
                    }
                    // The row's own Index is its Y, both for a newly added row and for a
                    // duplicate row found earlier.
                    ResolveCells_ColumnCrossJoin((int)columnIndex, newRow.Index, row, newRow);

                }
            }
            else
            {
                // Other query types: one QueryRow per data row with no merging, and rowIndex
                // advances for every data row, listed or not.
                foreach (DataRow row in MainResultTable.Rows)
                {
                    prevRow = ResolveRow(row);  //also resolves Caption, DaxName, LevelDepth, ParentUniqueName
                    prevRow.Index = rowIndex;
                    prevLevel = prevRow.Members[0].LevelDepth;
                    
                    if (!String.IsNullOrEmpty(parentUniqueName))
                    {
                        prevRow.Members[0].ParentUniqueName = parentUniqueName;
                    }
                    else
                        prevRow.Members[0].ParentUniqueName = prevLevel > 0 ? prevLevelUniqueNames[prevLevel - 1] : rowIndex == 0 ? "" : "ALL_MEMBER";


                    if (prevLevel > 0 || this.state.IncludeTotalRow)
                    {
                        // With MoveTotalRowToBottom, a qualifying first data row is held back and
                        // appended after the loop, and its cells are resolved there.
                        if (rowIndex == 0 && state.MoveTotalRowToBottom)
                        {
                            totalRow = prevRow;
                            totalDataRow = row;
                        }
                        else
                        {
                            queryResult.Rows.Add(prevRow);
                            this.ResolveCells(prevRow, row);  //resolves Cells - relies on Caption and DaxName
                        }
                    }

                    rowIndex++;

                    // Recorded after the row is handled, so only later rows can name it as parent.
                    prevLevelUniqueNames[prevLevel] = prevRow.Members[0].UniqueName;
                }

                if (totalRow != null)
                {
                    queryResult.Rows.Add(totalRow);
                    this.ResolveCells(totalRow, totalDataRow);  //resolves Cells - relies on Caption and DaxName
                }
            }
            

        }

        private QueryRow ResolveRow(DataRow dr)
        {
            QueryRow result = new QueryRow();

            // The row's level is read from how many rollup flag columns are true.
            List<RollupMember> activeRollupsForRow = this.ResolveActiveRollups(dr);

            // All rollup flags true marks the grand total: it gets the configured total caption
            // and unique name, depth 0, and the table and column taken from the first tuple entry.
            if (activeRollupsForRow.Count == this.state.RowRollupMembers.Count && this.state.RowRollupMembers.Count > 0)
            {
                result.DaxTuple = this.ResolveDaxTuple(dr);

                string table = "";
                string column = "";
                if (result.DaxTuple != null && result.DaxTuple.Count > 0)
                {
                    // The first two parts from SplitTupleMember are used as table and column.
                    var splitMember = DaxHelperFunctions.SplitTupleMember(result.DaxTuple[0]);
                    table = splitMember[0];
                    column = splitMember[1];
                }

                result.Caption = "[[All]]";
                result.Members.Add(new QueryMember() { Caption = state.TotalRowCaption, Dimension = table, Hierarchy = "", LevelName = "", UniqueName = state.TotalRowUniqueName, LevelDepth = 1 - 1, ChildCount = 1, DaxColumn = column, DaxTable = table });
                result.AllowDaxDrill = true;
                // RecId is the tuple entries joined with commas.
                var recIdList = this.ResolveDaxTuple(dr);
                result.RecId = string.Join(",", recIdList);
            }
            else
            {
                result.DaxTuple = this.ResolveDaxTuple(dr);
                if (result.DaxTuple != null && result.DaxTuple.Count > 0)
                {
                    result.RecId = string.Join(",", result.DaxTuple);
                }

                // Otherwise the rollup member whose NumOfRollupsActive is one more than the true
                // flags gives this row's level; if none matches, the last rollup member is used.
                RollupMember currentRollup = this.state.RowRollupMembers.Find(p => p.NumOfRollupsActive == activeRollupsForRow.Count + 1);

                if (currentRollup == null && this.state.RowRollupMembers.Count > 0)  // when a value is not selected when a rowset query is issued
                    currentRollup = this.state.RowRollupMembers[NumberOfRollups - 1];

                // currentRollup is null only when there are no rollup members at all; the row then
                // gets an empty member and caption.
                if (currentRollup != null)
                {
                    QueryMember qMemb = this.ResolveRowQueryMember(currentRollup, dr, activeRollupsForRow.Count);  //also resolves DaxName and UniqueName
                    result.Caption = qMemb.Caption;
                    result.Members.Add(qMemb);
                    result.AllowDaxDrill = this.IsRowDrillabel(currentRollup.Index);
                }
                else
                {
                    QueryMember qMemb = new QueryMember();
                    result.Caption = "";
                    result.Members.Add(qMemb);
                }
            }
            return result;
        }

        /// <summary>
        /// True when fewer row definitions are active than are defined.
        /// </summary>
        private bool IsLowesteLevelDrillabel()
        {
            if (this.state.ActiveRows.Count < this.state.Rows.Count)
                return true;

            return false;
        }

        private bool IsRowDrillabel(int rollupIndex)
        {
            // rollupIndex is used as a position in RowRollupMembers, and that member's
            // RollupTargetColumn is looked up among Rows by DaxName. With Rows Year, Quarter and
            // Month, Year and Quarter return true and Month false. A target that is not found
            // gives -1, which counts as drillable while Rows is not empty.
            var index = this.state.Rows.FindIndex(p => p.DaxName == this.state.RowRollupMembers[rollupIndex].RollupTargetColumn);

            if (index < this.state.Rows.Count - 1)
                return true;

            return false;
        }

        private QueryMember ResolveRowQueryMember(RollupMember rollup, DataRow dr, int activeRollupsForRow)
        {
            // Caption, level depth and unique name are all read from the same data row.
            var caption = this.ResolveRowCaption(rollup, dr, activeRollupsForRow);
            
            QueryMember result = new QueryMember();
            result.Caption = caption;
            result.Dimension = DaxHelperFunctions.EnsureSquareBrackets(rollup.RollupColumnDefinition.TableName);
            result.Hierarchy = DaxHelperFunctions.EnsureSquareBrackets(rollup.RollupColumnDefinition.TableName) + "." + DaxHelperFunctions.EnsureSquareBrackets(rollup.RollupColumnDefinition.ColumnName);
            result.LevelName = rollup.RollupColumnDefinition.LevelName;
            result.LevelDepth = ResolveLevelDepth(activeRollupsForRow); 
            result.LevelCaption = rollup.RollupColumnDefinition.LevelCaption;
            result.UniqueName = ResolveUniqueName(rollup, dr);
            result.ParentUniqueName = "";   // Will be populated within ResolveRows
            result.ChildCount = 1;
            // The caption is appended in ".&[...]" form, so a caption 2023 gives the definition's
            // DaxName followed by ".&[2023]".
            result.DaxName = rollup.RollupColumnDefinition.DaxName + ".&[" + caption + "]";
            result.DaxTable = rollup.RollupColumnDefinition.TableName;
            result.DaxColumn = rollup.RollupColumnDefinition.ColumnName;
            result.DaxContent = caption;

            return result;
        }

        private int ResolveLevelDepth(int activeRollupsForRow)
        {
            int levelDepth = 0;
            // Drilled rows sit one level below the drilled row. Otherwise depth is the rollup
            // count minus the true flags: with 3 rollup members, a row with 1 true flag has depth
            // 2, and a detail row with none has depth 3.
            if (this.state.RowToDrillOn != null)
            {
                levelDepth = this.state.RowToDrillOn.LevelDepth + 1;
            }
            else
            {
                levelDepth = this.NumberOfRollups - activeRollupsForRow; //zero (0) based
            }

            return levelDepth;
        }
        private string ResolveParentUniqueName()
        {
            return "";
        }

        private string ResolveRowCaption(RollupMember rollup, DataRow dr, int activeRollupsForRow)
        {
            // A missing result column yields the marker caption "**COLUMN_MISSING**" instead of an
            // exception; a DBNull cell gives an empty caption, since DBNull converts to an empty
            // string.
            if (!dr.Table.Columns.Contains(rollup.RollupTargetResultColumnName))
            {
                return "**COLUMN_MISSING**";
            }
            return  dr[rollup.RollupTargetResultColumnName].ToString();
        }

        private string ResolveUniqueName(RollupMember rollup, DataRow dr)
        {
            // Joins table, column and row value, each passed through EnsureSquareBrackets, with
            // dots; ResolveTableColumnValue builds the same string.
            return DaxHelperFunctions.EnsureSquareBrackets(rollup.RollupColumnDefinition.TableName) + "." + DaxHelperFunctions.EnsureSquareBrackets(rollup.RollupColumnDefinition.ColumnName) + "." + DaxHelperFunctions.EnsureSquareBrackets(dr[rollup.RollupTargetResultColumnName]?.ToString() ?? string.Empty);
        }

        private string ResolveTableColumnValue(RollupMember rollup, DataRow dr)
        {
            return DaxHelperFunctions.EnsureSquareBrackets(rollup.RollupColumnDefinition.TableName) + "." + DaxHelperFunctions.EnsureSquareBrackets(rollup.RollupColumnDefinition.ColumnName) + "." + DaxHelperFunctions.EnsureSquareBrackets(dr[rollup.RollupTargetResultColumnName]?.ToString() ?? string.Empty);
        }

        private void ResolveCells(QueryRow qRow, DataRow dr)
        {
            int valueCounter = 0;
            // valueCounter counts only plain values, so property values do not shift the X of
            // later cells.
            for (int i = 0; i < this.state.Values.Count; i++)
            {
                DaxDefinitionValue daxVal = this.state.Values[i];
                int index = ResolveDataTableColIndex(daxVal);
                object value = dr[index];

                if (daxVal.IsRowProperty || daxVal.IsCellProperty)
                {
                    this.AddRowOrCellProperty(qRow, daxVal, value, daxVal.CellPropertyOwnerColumnName);
                }
                else
                {
                    QueryCell qCell = new QueryCell();
                    qCell.Y = qRow.Index;
                    qCell.X = valueCounter;
                    valueCounter++;
                    // A column without a format string takes one from the first row that reaches
                    // it and keeps it for all later rows.
                    if (string.IsNullOrEmpty(this.queryResult.Columns[qCell.X].FormatString))
                    {
                        queryResult.Columns[qCell.X].FormatString = ResolveFormatString(MainResultTable.Columns[index], dr, queryResult.Columns[qCell.X]);
                    }
                    this.ResolveCellValue(ref qCell, value, this.queryResult.Columns[qCell.X].FormatString);
                    queryResult.Cells.Add(qCell);
                }
            }
        }

        private void AddRowOrCellProperty(QueryRow qRow, DaxDefinitionValue daxVal, object value, string ownerColumn = null)
        {
            // A property is added once per name and owner column; a repeat only overwrites the
            // stored text.
            if (!qRow.HasRowProperty(daxVal.PropertyName, ownerColumn))
            {
                if (qRow.RowProperties == null)
                    qRow.RowProperties = new List<RowProperty>();

                qRow.RowProperties.Add(new RowProperty
                {
                    Name = daxVal.PropertyName,
                    Value = value?.ToString() ?? "",
                    OwnerColumn = ownerColumn
                });
            }
            else
            {
                // Existing properties are matched by name and owner. The value is stored as text,
                // as on the first insert.
                var prop = qRow.RowProperties.Find(p => p.Name == daxVal.PropertyName && p.OwnerColumn == ownerColumn);
                if (prop != null)
                {
                    prop.Value = value?.ToString() ?? "";
                }
            }
        }



        private void ResolveCells_ColumnCrossJoin(int X, int Y, DataRow dr, QueryRow queryRow)
        {
            // The combination index is read again from the row; a missing "_ColumnIndex_" column
            // or DBNull gives 0. X is used only to choose the owner column for properties.
            long columnIndex = dr.Table.Columns.Contains("_ColumnIndex_") && dr["_ColumnIndex_"] != DBNull.Value ? (long)dr["_ColumnIndex_"] : (long)0;

            if (this.state.Values.Count > 0)
            {
                int valueCounter = 0;
                for (int i = 0; i < this.state.Values.Count; i++)
                {
                    DaxDefinitionValue daxVal = this.state.Values[i];
                    // A cached ordinal is reused, otherwise it is looked up; an unmatched value
                    // falls back to data column 0.
                    int index = daxVal.ResolvedColumnIndex > -1 ? daxVal.ResolvedColumnIndex : ResolveDataTableColIndex(daxVal);
                    if (index < 0)
                    {
                        index = 0;
                    }
                    object value = dr[index];

                    if (daxVal.IsRowProperty || daxVal.IsCellProperty)
                    {
                        // Owner columns are the columns that have a member whose DaxColumn equals
                        // the property's owner column name, kept in column order. The X-th of
                        // them, matching the combination index, supplies the owner unique name;
                        // otherwise the raw owner column name is kept.
                        var colSet = new List<QueryColumn>();
                        foreach (var qCol in this.queryResult.Columns)
                        {
                            foreach (var mem in qCol.Members)
                            {
                                if (mem.DaxColumn == daxVal.CellPropertyOwnerColumnName)
                                {
                                    colSet.Add(qCol);
                                    break;
                                }
                            }
                        }
                        string ownerColUniqueName = daxVal.CellPropertyOwnerColumnName;
                        if (colSet.Count > 0 && colSet.Count > X)
                            ownerColUniqueName = colSet[X].UniqueName;

                        this.AddRowOrCellProperty(queryRow, daxVal, value, ownerColUniqueName);
                    }
                    else
                    {
                        // Follows the combination-major layout of ResolveColumns: with 2 values in
                        // the final result, combination 3 and the second plain value land at X = 3
                        // × 2 + 1 = 7.
                        int X_t = (int)columnIndex * this.state.ValuesIncludedInFinalResult.Count + valueCounter;

                        QueryCell qCell = new QueryCell();
                        qCell.Y = Y;
                        qCell.X = X_t;
                        if (string.IsNullOrEmpty(this.queryResult.Columns[qCell.X].FormatString))
                        {
                            queryResult.Columns[qCell.X].FormatString = ResolveFormatString(MainResultTable.Columns[index], dr, queryResult.Columns[qCell.X]);
                        }
                        ResolveCellValue(ref qCell, value, this.queryResult.Columns[qCell.X].FormatString);
                        queryResult.Cells.Add(qCell);
                        valueCounter++;
                    }
                }
            }
        }

        private void ResolveCellValue(ref QueryCell qCell, object value, string formatString)
        {
            try
            {
                // A null value leaves the cell untouched.
                if (value != null)
                {
                    double doubleValue;
                    // The value's text is parsed with double.TryParse, which uses the current
                    // culture. Numeric text becomes Value and is formatted with the column's
                    // format string after surrounding double quotes are removed; infinity shows
                    // "-".
                    if (double.TryParse(value.ToString(), out doubleValue))
                    {
                        qCell.Value = doubleValue;
                        if (Double.IsInfinity(doubleValue))
                        {
                            qCell.FormattedValue = "-";
                        }
                        else
                        {
                            qCell.FormattedValue = doubleValue.ToString(formatString.Trim('\"'));
                        }

                    }
                    else
                    {
                        // Non-numeric text, including the empty string that DBNull converts to,
                        // keeps a null Value and shows the text itself.
                        qCell.Value = null;
                        qCell.FormattedValue = value.ToString();
                    }
                }
            }
            catch (Exception)
            {
                // A null format string throws at Trim, so such a numeric cell keeps its Value but
                // shows "-" and counts in CellErrors.
                qCell.FormattedValue = "-";
                queryResult.CellErrors++;
            }

        }

        private List<RollupMember> ResolveActiveRollups(DataRow dr)
        {
            var result = new List<RollupMember>();
            foreach (var member in this.state.RowRollupMembers)
            {
                // A flag counts only when its column exists and holds true; the value is cast to
                // bool.
                if (dr.Table.Columns.Contains(member.RollupResultColumnName) && (bool)dr[member.RollupResultColumnName] == true)
                {
                    result.Add(member);
                }
            }
            return result;
        }

        private List<string> ResolveDaxPath(DataRow dr)
        {
            var result = new List<string>();
            foreach (var member in this.state.RowRollupMembers)
            {
                // member.Index is used as a data column ordinal, and only members whose column
                // holds a non-null, non-empty value contribute a path entry.
                if (dr[member.Index] != DBNull.Value && !String.IsNullOrEmpty(dr[member.Index].ToString()))
                {
                    var uniqueName = this.ResolveUniqueName(member, dr);
                    result.Add(uniqueName);
                }
            }
            return result;
        }

        private List<string> ResolveDaxTuple(DataRow dr)
        {
            var result = new List<string>();
            foreach (var member in this.state.RowRollupMembers)
            {
                // Same filter as ResolveDaxPath, in RowRollupMembers order; an empty tuple leaves
                // RecId unset in the non-total branch of ResolveRow.
                if (dr[member.Index] != DBNull.Value && !String.IsNullOrEmpty(dr[member.Index].ToString()))
                {
                    var columnValue = this.ResolveTableColumnValue(member, dr);
                    result.Add(columnValue);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the 'resolved' _v_fs_ column
        /// </summary>
        /// <param name="column"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private string ResolveFormatString(DataColumn column, DataRow row, QueryColumn qCol)
        {
            string result = null;
            string resolved = column.ColumnName;
            // The override column name wraps the result column name, so "_Sales_" looks for
            // "_v_Sales_FormatString_".
            string fsColumnName = "_v" + resolved + "FormatString_";

            // Callers get here only when the column's format string is null or empty; an empty
            // string is not null and comes back unchanged, so only null reaches the defaults
            // below.
            if (qCol.FormatString != null)
            {
                result = qCol.FormatString;
            }
            else
            {
                // Defaults by data type: decimals, doubles and objects get a percentage pattern
                // when the caption, which is the column name unless set, contains "%" or "Pct",
                // and "#,0.00" otherwise; Int64 gets "#,0", DateTime "yyyy-MM-dd", and other types
                // stay null.
                switch (column.DataType.Name)
                {
                    case "Decimal":
                    case "Double":
                    case "Object":
                        if (column.Caption.Contains("%") || column.Caption.Contains("Pct"))
                        {
                            result = "0.00%";
                            break;
                        }
                        else
                        {
                            result = "#,0.00";
                            break;
                        }
                    case "Int64":
                        result = "#,0";
                        break;
                    case "DateTime":
                        result = "yyyy-MM-dd";
                        break;
                   
                }
                // A matching format-string column in the data table overrides the default with
                // this row's text; a non-text or DBNull value there gives null.
                if (this.MainResultTable.Columns.Contains(fsColumnName))
                {
                    result = row[fsColumnName] as string;
                }
            }
            
            return result;
        }

        void RecursiveGetRows(ref RowHier parent, int level)
        {
            // Walks the rollup levels depth first, starting at level: each row flagged at that
            // level gets a RowHier whose caption is the level's target value, and recursion goes
            // one level deeper; it stops once level passes the last rollup member.
            RollupMember rollupMember = GetRollupMemberByIndex(level);
            if (rollupMember != null)
            {
                var nextLevelRows = GetRollupRows(rollupMember);

                if (nextLevelRows.Count > 0)
                {
                    foreach (var row in nextLevelRows)
                    {
                        RowHier hier = new RowHier();
                        hier.Caption = row[rollupMember.RollupTargetResultColumnName].ToString();
                        RecursiveGetRows(ref hier, level + 1);
                    }
                }
            }
        }


        List<DataRow> GetRollupRows(RollupMember rollupMember)
        {
            List<DataRow> rollupRows = new List<DataRow>();

            string ruRollupTargetColumn = rollupMember.RollupResultColumnName != null ? rollupMember.RollupResultColumnName : "";
            // Selects rows with the filter expression "<flag column> = 1" on the data table.
            rollupRows = new List<DataRow>(this.MainResultTable.Select(ruRollupTargetColumn + " = 1"));

            return rollupRows;
        }

        RollupMember GetRollupMemberByIndex(int index)
        {
            // Returns null for an index at or past the end, which stops RecursiveGetRows.
            if (this.state.RowRollupMembers.Count <= index)
                return null;

            return this.state.RowRollupMembers[index];
        }

        void HandleTotalRow()
        {
            // The total row's member carries only the tuple's table as Dimension and an empty
            // Hierarchy; copying both from its neighbour lets BuildRowHierarchies, which reads row
            // 0, name the real hierarchy. The code takes the total row to be the last row when it
            // is moved to the bottom and row 0 otherwise, and with fewer than two rows there is no
            // neighbour.
            if (this.state.IncludeTotalRow && this.queryResult.Rows.Count > 1)
            {
                if (this.state.MoveTotalRowToBottom)
                {
                   this.queryResult.Rows[this.queryResult.Rows.Count - 1].Members[0].Dimension = this.queryResult.Rows[this.queryResult.Rows.Count - 2].Members[0].Dimension;
                   this.queryResult.Rows[this.queryResult.Rows.Count - 1].Members[0].Hierarchy = this.queryResult.Rows[this.queryResult.Rows.Count - 2].Members[0].Hierarchy;
                }
                else
                {
                   this.queryResult.Rows[0].Members[0].Dimension = this.queryResult.Rows[1].Members[0].Dimension;
                   this.queryResult.Rows[0].Members[0].Hierarchy = this.queryResult.Rows[1].Members[0].Hierarchy;
                }
            }
        }

        #region helper classes

        /// <summary>
        /// Tree node for a row hierarchy; only Caption is set in this class.
        /// </summary>
        public class RowHier
        {
            public RowHier() { }
            public string Caption { get; set; }
            public string DaxName { get; set; }
            public string Dimension { get; set; }
            public string Hierarchy { get; set; }
            public string LevelName { get; set; }
            public int LevelNum { get; set; }
            public string UniqueName { get; set; }
            public string ParentCaption { get; set; }
            public string ParentUniqueName { get; set; }

        }
        #endregion
    }
}
