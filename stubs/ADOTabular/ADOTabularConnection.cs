// Stand-in for DAX Studio's ADOTabular library, which no package registry serves: a small
// working replacement holding only the members SSASProviderDirect calls (GetDaxMetaStructure,
// BuildDaxMetaTree and AddColumnNode in LannoRio.Pellalix.Engine/src/Providers/OLAP).
using System.Data;
using ADOTabular.Enums;
using Microsoft.AnalysisServices.AdomdClient;

namespace ADOTabular
{
    /// <summary>
    /// An ADOMD connection to an Analysis Services database. Open lists the database's models;
    /// Visitor reads their tables. Only AnalysisServices and DISCOVER exist, so the type and
    /// discovery arguments change nothing.
    /// </summary>
    public class ADOTabularConnection : IDisposable
    {
        private readonly AdomdConnection connection;

        public ADOTabularConnection(string connectionString, AdomdType type, ADOTabularMetadataDiscovery discovery)
        {
            connection = new AdomdConnection(connectionString);
            connection.ShowHiddenObjects = true;
        }

        public ADOTabularDatabase Database { get; private set; }
        public ADOTabularVisitor Visitor { get; private set; }

        /// <summary>
        /// Opens the connection and reads the cubes of its catalog from MDSCHEMA_CUBES; rows with a
        /// BASE_CUBE_NAME are perspectives and are left out.
        /// </summary>
        public void Open()
        {
            connection.Open();

            var restrictions = new AdomdRestrictionCollection();
            restrictions.Add(new AdomdRestriction("CATALOG_NAME", connection.Database));
            DataTable cubes = connection.GetSchemaDataSet("MDSCHEMA_CUBES", restrictions).Tables[0];

            Database = new ADOTabularDatabase();
            foreach (DataRow row in cubes.Rows)
            {
                if (String.IsNullOrEmpty(row["BASE_CUBE_NAME"].ToString()))
                {
                    Database.Models.Add(new ADOTabularModel
                    {
                        Name = row["CUBE_NAME"].ToString(),
                        Caption = row["CUBE_CAPTION"].ToString(),
                        Description = row["DESCRIPTION"].ToString()
                    });
                }
            }
            Visitor = new ADOTabularVisitor(connection);
        }

        /// <summary>
        /// Closes the connection; closing it again, or before it was opened, does nothing.
        /// </summary>
        public void Close()
        {
            if (connection.State != ConnectionState.Closed)
                connection.Close();
        }

        public void Dispose()
        {
            Close();
            connection.Dispose();
        }
    }
}
