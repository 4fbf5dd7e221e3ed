/*
 * Turns a QueryResult into one ExpandoObject per result row for a client grid, and can also render
 * that list as indented JSON. Each row takes its identity, caption, hierarchy data and drill flags
 * from its last member, and each column adds a text value, a raw value and optional CSS keyed by
 * column position. Columns whose unique names contain certain marker words set row flags instead
 * of being only data. Formatting comes from the optional query definition, whose column elements
 * are looked up lazily and cached for one conversion pass.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.Serialization;
using System.Data;

using LannoRio.Pellalix.Engine.Query;
using LannoRio.Pellalix.Engine.Query.Definition;
using System.Linq;
using System.Dynamic;

namespace LannoRio.Pellalix.Engine.Result.Client
{
    public class ClientDataset
    {
        /// <summary>
        /// Rows can drill only while their level depth is strictly below this value; with 2, a
        /// member at depth 2 gets canDrill false.
        /// </summary>
        private int maxDrillDownLevel = 99;
        /// <summary>
        /// When true, every row gets canDrill false regardless of level, child count or query type.
        /// </summary>
        private bool denyDrillDown = false;
        public int MaxDrillDownLevel
        {
            get { return maxDrillDownLevel; }
            set { maxDrillDownLevel = value; }
        }

        public bool DenyDrillDown
        {
            get { return denyDrillDown; }
            set { denyDrillDown = value; }
        }

        /// <summary>
        /// With no result set, ToList and ToJsonString yield an empty list rather than failing.
        /// </summary>
        private QueryResult QueryResult = null;

        /// <summary>
        /// When null, every cell shows the FormattedValue from the result instead of a format from
        /// the definition.
        /// </summary>
        private LannoRio.Pellalix.Engine.Query.Definition.QueryDefinition queryDefinition = null;

        public ClientDataset(QueryResult queryResult, LannoRio.Pellalix.Engine.Query.Definition.QueryDefinition queryDefinition = null)
        {
            this.QueryResult = queryResult;
            this.queryDefinition = queryDefinition;
        }

        /// <summary>
        /// Each call builds the rows again from the current result and settings; nothing is cached
        /// between calls.
        /// </summary>
        public List<ExpandoObject> ToList()
        {
            return CreateExpandoRows();
        }

        public string ToJsonString()
        {
            var lst = this.ToList();
            // Expando rows serialize as plain JSON objects whose keys are the dynamic names set
            // during row building.
            return JsonConvert.SerializeObject(lst, Newtonsoft.Json.Formatting.Indented);
        }
        
        private List<ExpandoObject> CreateExpandoRows()
        {
            List<ExpandoObject> rows = new List<ExpandoObject>();
            if (this.QueryResult == null)
            {
                return rows;
            }

            // Row indices (cell Y) where the first column whose lower-cased name contains
            // "isdefmem" holds 1; a null cell value does not match.
            List<long> isDefMemList = new List<long>();
            var isDefMemCol = this.QueryResult.Columns.Where(p => p.UniqueName.ToLower().Contains("isdefmem")).FirstOrDefault();
            if(isDefMemCol != null)
            {
                var isDefMems = this.QueryResult.Cells.Where(p => p.Value == 1 && p.X == isDefMemCol.Index).ToList();
                if (isDefMems != null)
                {
                    foreach (var c in isDefMems)
                    {
                        isDefMemList.Add(c.Y);
                    }
                }
            }
            // Row indices flagged by a column whose name contains "defmempath", read the same way
            // as the list above.
            List<long> isDefMemPathList = new List<long>();
            var isDefMemPathCol = this.QueryResult.Columns.Where(p => p.UniqueName.ToLower().Contains("defmempath")).FirstOrDefault();
            if (isDefMemPathCol != null)
            {
                var isDefMems = this.QueryResult.Cells.Where(p => p.Value == 1 && p.X == isDefMemPathCol.Index).ToList();
                if (isDefMems != null)
                {
                    foreach (var c in isDefMems)
                    {
                        isDefMemPathList.Add(c.Y);
                    }
                }
            }

            // Counts emitted rows so rIdx is 1-based and follows output order, separate from
            // row.Index.
            long index = 0;
            // One slot per column, filled on the first non-null cell of that column; a lookup that
            // returns null is retried for later rows.
            QueryDefinitionBaseElement[] columnMembers = new QueryDefinitionBaseElement[this.QueryResult.Columns.Count];
            foreach (var row in this.QueryResult.Rows)
            {

                dynamic r = new ExpandoObject();
                // Same object viewed as a dictionary, needed for computed keys such as c0 or rc1.
                IDictionary<string, object> r1 = r as IDictionary<string, object>;

                // Falls back to the member unique name when RecId is null or empty.
                var recId = !string.IsNullOrEmpty(row.RecId) ? row.RecId : row.UniqueName;
                r.recid = recId;

                if (row.DaxPath != null && row.DaxPath.Count > 0)
                {
                    r.daxPath = row.DaxPath;
                }
                if (row.DaxTuple != null && row.DaxTuple.Count > 0)
                {
                    r.daxTuple = row.DaxTuple;
                }

                // The last member is the innermost one and drives all row-level fields, so every
                // row needs at least one member.
                QueryMember initiatorMember = row.Members[row.Members.Count - 1];
                // Double quotes become single quotes so the caption cannot close a quoted string;
                // a null caption becomes empty.
                string cap = initiatorMember.Caption != null ? initiatorMember.Caption.Replace("\"", "'") : "";
                cap = cap.Replace("\'", "'");
                
                // For rows with several members rc0 is replaced below by the raw caption of the
                // first member, while rc keeps the cleaned caption of the last.
                r.rc = cap;
                r.rc0 = cap;
 
                r.un = initiatorMember.UniqueName;
                r.parentUn = initiatorMember.ParentUniqueName;
                r.dim = initiatorMember.Dimension;
                r.hier = initiatorMember.Hierarchy;
                r.cc = initiatorMember.ChildCount;
                r.lvl = initiatorMember.LevelDepth;
                r.lName = initiatorMember.LevelName;
                r.lCaption = initiatorMember.LevelCaption;
                // Ordinal of the row within the output list, starting at 1.
                r.rIdx = index + 1;
                r.daxName = initiatorMember.DaxName;
                r.daxTable = initiatorMember.DaxTable;
                r.daxColumn = initiatorMember.DaxColumn;
                r.daxContent = initiatorMember.DaxContent;
                r.daxResolveStatus = row.DaxResolveStatus;


                // A default-member row starts checked, but a later "ischecked" column overrides
                // this.
                r.isChecked = false;
                if (isDefMemList.Contains(row.Index))
                {
                    r.isDefMem = 1;
                    r.isChecked = true;
                }
                if (isDefMemPathList.Contains(row.Index))
                {
                    r.isDefMemPath = true;
                }

                // Members [Year, Month] give members with two entries, rc0 = Year caption and rc1
                // = Month caption; single-member rows keep only rc and rc0.
                if (row.Members.Count > 1)
                {
                    r.members = this.PopulateClientElements(row.Members);
                    for (int i = row.Members.Count() - 1; i >= 0; i--)
                    {
                        r1[$"rc{i}"] = row.Members[i].Caption;
                    }
                }

                // Look-ahead: if the next row's member at the same depth has this member as
                // parent, the row is shown expanded. Uses row.Index as the position in Rows, so
                // indices must match list order.
                if (this.QueryResult.Rows.Count > row.Index + 1)
                {
                    if (this.QueryResult.Rows[row.Index + 1].Members[row.Members.Count - 1].ParentUniqueName == initiatorMember.UniqueName)
                    {
                        r.isExpanded = true;
                        r.canDrill = true;
                    }
                }
                // Every branch of this chain assigns canDrill, so the drill flag depends only on
                // these settings and the member.
                if (denyDrillDown || this.maxDrillDownLevel < initiatorMember.LevelDepth)
                {
                    r.canDrill = false;
                }
                else if (!string.IsNullOrEmpty(this.QueryResult.QueryType) && this.QueryResult.QueryType.ToLower() == "dax")
                {
                    // DAX rows need children and room below the depth limit, and even then drill
                    // only if the row itself allows it.
                    if (initiatorMember.ChildCount > 0 && initiatorMember.LevelDepth < maxDrillDownLevel)
                    {
                        r.canDrill = row.AllowDaxDrill;
                    }
                    else
                    {
                        r.canDrill = false;
                    }
                }
                else if (initiatorMember.ChildCount > 0 && initiatorMember.LevelDepth < maxDrillDownLevel)
                {
                    // Non-DAX rows drill whenever the member has children and sits above the depth
                    // limit.
                    r.canDrill = true;
                }
                else
                {
                    r.canDrill = false;
                }

                // Each column yields keys c{i}, c{i}V and c{i}CP, with i the column position.
                for (int i = 0; i < this.QueryResult.Columns.Count; i++)
                {
                    QueryCell cell = null;
                    string columnUniqueNameLower = this.QueryResult.Columns[i].UniqueName.ToLower();

                    // A missing cell leaves this column's keys absent from the row and does not
                    // touch the marker flags.
                    if (this.QueryResult.CellsArray.GetLength(0) > row.Index && this.QueryResult.CellsArray.GetLength(1) > i)
                    {
                        cell = this.QueryResult.CellsArray[row.Index, i];
                    }

                    string c = $"c{i}";

                    if (cell != null)
                    {
                        if(queryDefinition != null)
                        {
                            if(columnMembers[i] == null)
                            {
                                columnMembers[i] = LannoRio.Pellalix.Engine.Query.Definition.QueryDefinition.GetMemberFromQueryColumn(QueryResult.Columns[i], queryDefinition);
                            }
                        }

                        // Calculated members keep the server's FormattedValue; other members use
                        // the definition's format string when a value is present.
                        if (queryDefinition != null && columnMembers[i] != null && !(columnMembers[i] is CalculatedMember))
                        {
                            if (cell.Value != null && !string.IsNullOrWhiteSpace(columnMembers[i].FormatString))
                            {
                                // A format string of Percent with its quotes becomes "#0.00%", so
                                // 0.1234 is shown as 12.34% under the current culture.
                                if (columnMembers[i].FormatString == "\"Percent\"")
                                {
                                    r1[c] = cell.Value.Value.ToString("#0.00%");
                                }
                                else
                                {
                                    // Surrounding quotes are trimmed and the rest is used as a
                                    // .NET numeric format; "#,##0" turns 1234.5 into 1,235 in an
                                    // English culture.
                                    r1[c] = cell.Value.Value.ToString(columnMembers[i].FormatString.TrimStart('"').TrimEnd('"'));
                                }
                            }
                            else
                            {
                                r1[c] = cell.FormattedValue;
                            }
                        }
                        else
                        {
                            r1[c] = cell.FormattedValue;
                        }

                        // Raw value next to the display text, null when the cell has none.
                        r1[c + "V"] = cell.Value;

                        if (cell.CellProperties != null && cell.CellProperties.Count > 0)
                        {
                            // Only a non-empty CSS string is stored, so rows without usable
                            // properties lack the CP key.
                            string resolvedCP = this.ResolveCellProperties(cell);
                            if (!string.IsNullOrEmpty(resolvedCP))
                            {
                                r1[c + "CP"] = resolvedCP;
                            }
                        }
                    }

                    // Three-state flag: 1 sets true, 0 sets false, any other value or null sets
                    // null; this overrides the default-member check.
                    if (cell != null && columnUniqueNameLower.Contains("ischecked"))
                    {
                        if (cell.Value == 1)
                        {
                            r.isChecked = true;
                        }
                        else if (cell.Value == 0)
                        {
                            r.isChecked = false;
                        }
                        else
                        {
                            r.isChecked = null;
                        }
                    }
                    // Same three-state mapping as the checked flag, for the selection suppression
                    // marker column.
                    if (cell != null && columnUniqueNameLower.Contains("isselectionsupressed"))
                    {
                        if (cell.Value == 1)
                        {
                            r.isSelectionSupressed = true;
                        }
                        else if (cell.Value == 0)
                        {
                            r.isSelectionSupressed = false;
                        }
                        else
                        {
                            r.isSelectionSupressed = null;
                        }
                    }
                    // Same three-state mapping, for the clear-filter marker column.
                    if (cell != null && columnUniqueNameLower.Contains("isclearfilter"))
                    {
                        if (cell.Value == 1)
                        {
                            r.isClearFilter = true;
                        }
                        else if (cell.Value == 0)
                        {
                            r.isClearFilter = false;
                        }
                        else
                        {
                            r.isClearFilter = null;
                        }
                    }

                }

                // resolve row properties
                if (row.RowProperties != null && row.RowProperties.Count > 0)
                {
                    // Only rows that carry properties get a rowProperties entry.
                    r.rowProperties = this.PopulateClientRowProperties(row);
                }

                rows.Add(r);
                index++;
            }
            return rows;
        }

        /// <summary>
        /// Keeps member order, so entry n matches the caption in rc{n}.
        /// </summary>
        private List<global::Pellalix.Engine.Result.Client.ClientElement> PopulateClientElements(List<QueryMember> queryMembers)
        {
            List<global::Pellalix.Engine.Result.Client.ClientElement> elements = new List<global::Pellalix.Engine.Result.Client.ClientElement>();
            foreach (var m in queryMembers)
            {
                global::Pellalix.Engine.Result.Client.ClientElement e = new global::Pellalix.Engine.Result.Client.ClientElement();
                e.Caption = m.Caption;
                e.Dim = m.Dimension;
                e.Hier = m.Hierarchy;
                e.Un = m.UniqueName;
                elements.Add(e);
            }

            return elements;
        }

        /// <summary>
        /// Copies each property's name, owner column and value, in the row's order.
        /// </summary>
        private List<global::Pellalix.Engine.Result.Client.ClientRowProperty> PopulateClientRowProperties(QueryRow row)
        {
            List<global::Pellalix.Engine.Result.Client.ClientRowProperty> rowProperties = new List<global::Pellalix.Engine.Result.Client.ClientRowProperty>();
            foreach (var rp in row.RowProperties)
            {
                global::Pellalix.Engine.Result.Client.ClientRowProperty crp = new global::Pellalix.Engine.Result.Client.ClientRowProperty();
                crp.Name = rp.Name;
                crp.OwnerColumn = rp.OwnerColumn;
                crp.Value = rp.Value;
                rowProperties.Add(crp);
            }
            return rowProperties;
        }

        /// <summary>
        /// Builds inline CSS declarations from known cell property names; unknown names and values
        /// that fail to parse add nothing, and an empty result means no styling.
        /// </summary>
        private string ResolveCellProperties(QueryCell qc)
        {
            string result = string.Empty;

            foreach (CellProperty cp in qc.CellProperties)
            {
                // Upper-casing makes property name matching case-insensitive.
                switch (cp.Name.ToUpper())
                {
                    case "BACK_COLOR":
                        int bc = 0;
                        if (int.TryParse(cp.Value, out bc))
                        {
                            // A value of 255 yields "background-color:#FF0000;".
                            result += "background-color:" + ToRGBColor(bc) + ";";
                        }
                        break;
                    case "FORE_COLOR":
                        int fc = 0;
                        if (int.TryParse(cp.Value, out fc))
                        {
                            result += "color:" + ToRGBColor(fc) + ";";
                        }
                        break;
                    case "FONT_SIZE":
                        double fs = 0;
                        if (double.TryParse(cp.Value, out fs))
                        {
                            // Sizes outside 0 to 1000 are dropped; the comma replacement keeps CSS
                            // valid in cultures that print 10,5, giving 10.5px.
                            if (fs > 0 && fs < 1000)
                            {
                                result += "font-size:" + fs.ToString().Replace(',', '.') + "px;";
                            }
                        }
                        break;
                    case "FONT_NAME":
                        if (!string.IsNullOrEmpty(cp.Value))
                        {
                            // The font name is copied as-is without quoting.
                            result += "font-family:" + cp.Value + ";";
                        }
                        break;
                    case "FONT_FLAGS":
                        // Bit masks for the flags value; a value of 5 sets bold and underline.
                        byte DBPROPVAL_CO_BOLD = 1;
                        byte DBPROPVAL_CO_ITALIC = 2;
                        byte DBPROPVAL_CO_UNDERLINE = 4;
                        byte DBPROPVAL_CO_STRIKETHROUGH = 8;

                        // byte.TryParse rejects negatives and values above 255, so such flags add
                        // no styling.
                        byte b = 0;
                        if (byte.TryParse(cp.Value, out b))
                        {
                            bool isBold = ((DBPROPVAL_CO_BOLD & b) == DBPROPVAL_CO_BOLD);
                            bool isItalic = ((DBPROPVAL_CO_ITALIC & b) == DBPROPVAL_CO_ITALIC);
                            bool isUnderline = ((DBPROPVAL_CO_UNDERLINE & b) == DBPROPVAL_CO_UNDERLINE);
                            bool isStrikethrough = ((DBPROPVAL_CO_STRIKETHROUGH & b) == DBPROPVAL_CO_STRIKETHROUGH);
                            if (isBold)
                            {
                                result += "font-weight:bold;";
                            }
                            if (isItalic)
                            {
                                result += "font-style:italic;";
                            }
                            if (isUnderline)
                            {
                                result += "text-decoration:underline;";
                            }
                            if (isStrikethrough)
                            {
                                result += "text-decoration:line-through;";
                            }
                        }
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// The lowest byte is red, the next green and the third blue; higher bits are ignored. 255
        /// gives #FF0000 and 16711680 gives #0000FF.
        /// </summary>
        public static string ToRGBColor(long value)
        {
            byte R = (byte)((value / 1) % 256);
            byte G = (byte)((value / 256) % 256);
            byte B = (byte)((value / 256 / 256) % 256);

            var bytes = new [] { R, G, B };
            // BitConverter gives upper-case hex pairs joined by dashes, such as FF-00-00, which
            // are removed to form the hex color.
            var hexColor = BitConverter.ToString(bytes);
            return "#" + hexColor.Replace("-", string.Empty);
        }
    }

    
}
