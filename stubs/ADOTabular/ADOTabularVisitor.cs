// Stand-in for DAX Studio's ADOTabular library, which no package registry serves: a small
// working replacement holding only the members SSASProviderDirect calls (GetDaxMetaStructure,
// BuildDaxMetaTree and AddColumnNode in LannoRio.Pellalix.Engine/src/Providers/OLAP).
using System.Data;
using Microsoft.AnalysisServices.AdomdClient;

namespace ADOTabular
{
    /// <summary>
    /// Reads each model's tables from the schema rowsets of the open connection, hidden objects
    /// included: dimensions become tables, attribute hierarchies columns, user hierarchies
    /// hierarchies with their levels, and measures go to the table of their measure group.
    /// </summary>
    public class ADOTabularVisitor
    {
        private const int MeasureDimensionType = 2;     // MD_DIMTYPE_MEASURE
        private const int UserDefinedHierarchy = 1;     // MD_USER_DEFINED in HIERARCHY_ORIGIN
        private const int AllLevelType = 1;             // MDLEVEL_TYPE_ALL
        private const int VisibleAndHidden = 3;         // visibility restriction: visible | not visible

        private readonly AdomdConnection connection;

        internal ADOTabularVisitor(AdomdConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Fills the tables of every model and returns the models by name.
        /// </summary>
        public SortedDictionary<string, ADOTabularModel> Visit(List<ADOTabularModel> models)
        {
            var visited = new SortedDictionary<string, ADOTabularModel>();
            foreach (var model in models)
            {
                model.Tables.Clear();
                ReadTables(model);
                visited[model.Name] = model;
            }
            return visited;
        }

        private void ReadTables(ADOTabularModel model)
        {
            // Tables by DIMENSION_UNIQUE_NAME, columns and hierarchies by HIERARCHY_UNIQUE_NAME.
            var tables = new Dictionary<string, ADOTabularTable>();
            var hierarchies = new Dictionary<string, ADOTabularColumn>();

            foreach (DataRow row in Rowset("MDSCHEMA_DIMENSIONS", "DIMENSION_VISIBILITY", model.Name).Rows)
            {
                if (Convert.ToInt32(row["DIMENSION_TYPE"]) == MeasureDimensionType)
                    continue;
                var table = NewTable(row["DIMENSION_NAME"].ToString(), row["DIMENSION_CAPTION"].ToString(), row["DESCRIPTION"].ToString(), Convert.ToBoolean(row["DIMENSION_IS_VISIBLE"]));
                tables[row["DIMENSION_UNIQUE_NAME"].ToString()] = table;
                model.Tables.Add(table);
            }

            foreach (DataRow row in Rowset("MDSCHEMA_HIERARCHIES", "HIERARCHY_VISIBILITY", model.Name).Rows)
            {
                if (!tables.TryGetValue(row["DIMENSION_UNIQUE_NAME"].ToString(), out var table))
                    continue;
                bool isUserHierarchy = (Convert.ToInt32(row["HIERARCHY_ORIGIN"]) & UserDefinedHierarchy) != 0;
                ADOTabularColumn column = isUserHierarchy
                    ? new ADOTabularHierarchy { ObjectType = ADOTabularObjectType.Hierarchy }
                    : new ADOTabularColumn { ObjectType = ADOTabularObjectType.Column };
                column.Name = row["HIERARCHY_NAME"].ToString();
                column.Caption = row["HIERARCHY_CAPTION"].ToString();
                column.DaxName = DaxName(table.InternalReference, column.Name);
                column.IsVisible = Convert.ToBoolean(row["HIERARCHY_IS_VISIBLE"]);
                column.DataTypeName = "";
                Add(table, column, row["HIERARCHY_DISPLAY_FOLDER"].ToString());
                hierarchies[row["HIERARCHY_UNIQUE_NAME"].ToString()] = column;
            }

            // The levels of a column's attribute hierarchy give its data type; those of a user
            // hierarchy its levels, each on the column named by LEVEL_ATTRIBUTE_HIERARCHY_NAME.
            foreach (DataRow row in Rowset("MDSCHEMA_LEVELS", "LEVEL_VISIBILITY", model.Name).Rows)
            {
                if (!hierarchies.TryGetValue(row["HIERARCHY_UNIQUE_NAME"].ToString(), out var owner)
                    || Convert.ToInt32(row["LEVEL_TYPE"]) == AllLevelType)
                    continue;
                if (owner is ADOTabularHierarchy hierarchy)
                {
                    var table = tables[row["DIMENSION_UNIQUE_NAME"].ToString()];
                    string columnName = row["LEVEL_ATTRIBUTE_HIERARCHY_NAME"].ToString();
                    var column = table.Columns.FirstOrDefault(c => c.ObjectType == ADOTabularObjectType.Column && c.Name == columnName)
                        ?? new ADOTabularColumn { Name = columnName, Caption = columnName, DaxName = DaxName(table.InternalReference, columnName), ObjectType = ADOTabularObjectType.Column, DataTypeName = "" };
                    hierarchy.Levels.Add(new ADOTabularLevel
                    {
                        Name = row["LEVEL_NAME"].ToString(),
                        Caption = row["LEVEL_CAPTION"].ToString(),
                        DaxName = column.DaxName,
                        IsVisible = Convert.ToBoolean(row["LEVEL_IS_VISIBLE"]),
                        Column = column
                    });
                }
                else
                {
                    owner.DataTypeName = DataTypeName(row["LEVEL_DBTYPE"]);
                }
            }

            foreach (DataRow row in Rowset("MDSCHEMA_MEASURES", "MEASURE_VISIBILITY", model.Name).Rows)
            {
                // A measure without a measure group goes to a table named Measures.
                string tableName = row["MEASUREGROUP_NAME"].ToString();
                if (tableName.Length == 0)
                    tableName = "Measures";
                var table = model.Tables.FirstOrDefault(t => t.InternalReference == tableName);
                if (table == null)
                {
                    table = NewTable(tableName, tableName, "", true);
                    model.Tables.Add(table);
                }
                var measure = new ADOTabularColumn
                {
                    Name = row["MEASURE_NAME"].ToString(),
                    Caption = row["MEASURE_CAPTION"].ToString(),
                    IsVisible = Convert.ToBoolean(row["MEASURE_IS_VISIBLE"]),
                    DataTypeName = DataTypeName(row["DATA_TYPE"]),
                    ObjectType = ADOTabularObjectType.Measure
                };
                measure.DaxName = "[" + measure.Name + "]";
                Add(table, measure, row["MEASURE_DISPLAY_FOLDER"].ToString());
            }
        }

        private DataTable Rowset(string schemaName, string visibilityRestriction, string cubeName)
        {
            var restrictions = new AdomdRestrictionCollection();
            restrictions.Add(new AdomdRestriction("CATALOG_NAME", connection.Database));
            restrictions.Add(new AdomdRestriction("CUBE_NAME", cubeName));
            restrictions.Add(new AdomdRestriction(visibilityRestriction, VisibleAndHidden));
            return connection.GetSchemaDataSet(schemaName, restrictions).Tables[0];
        }

        private static ADOTabularTable NewTable(string name, string caption, string description, bool isVisible)
        {
            return new ADOTabularTable
            {
                InternalReference = name,
                DaxName = "'" + name + "'",
                Caption = caption,
                Description = description,
                IsVisible = isVisible
            };
        }

        /// <summary>
        /// Adds the item to the table and, when it has a display folder, to the table's folder of
        /// that name.
        /// </summary>
        private static void Add(ADOTabularTable table, ADOTabularColumn item, string folderName)
        {
            table.Columns.Add(item);
            if (String.IsNullOrEmpty(folderName))
                return;

            item.IsInDisplayFolder = true;
            var folder = table.FolderItems.OfType<ADOTabularDisplayFolder>().FirstOrDefault(f => f.Name == folderName);
            if (folder == null)
            {
                folder = new ADOTabularDisplayFolder { Name = folderName };
                table.FolderItems.Add(folder);
            }
            folder.FolderItems.Add(item);
            folder.IsVisible |= item.IsVisible;
        }

        /// <summary>
        /// 'Table'[Column], as the engine's DaxHelperFunctions.CreateDaxName writes it.
        /// </summary>
        private static string DaxName(string tableName, string columnName)
        {
            return "'" + tableName + "'[" + columnName + "]";
        }

        /// <summary>
        /// The .NET name of an OLE DB type code (DBTYPE); empty for none or an unlisted code.
        /// </summary>
        private static string DataTypeName(object dbType)
        {
            if (dbType == DBNull.Value)
                return "";
            switch (Convert.ToInt32(dbType))
            {
                case 2: return "Int16";
                case 3: return "Int32";
                case 4: return "Single";
                case 5: return "Double";
                case 6:
                case 14:
                case 131: return "Decimal";
                case 7:
                case 133:
                case 135: return "DateTime";
                case 11: return "Boolean";
                case 20: return "Int64";
                case 129:
                case 130: return "String";
                default: return "";
            }
        }
    }
}
