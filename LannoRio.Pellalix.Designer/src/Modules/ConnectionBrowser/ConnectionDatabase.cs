using LannoRio.Pellalix.Engine.Schemas;
using LannoRio.Pellalix.Engine.Schemas.OLAP;
using LannoRio.Pellalix.Engine.Schemas.OLAP.Entitites;
using Pellalix.Common.Olap;
using System.Collections.Generic;

namespace LannoRio.Pellalix.Designer.Modules.ConnectionBrowser
{
    /// <summary>
    /// A connection of the connection browser, as the database it opens on. With a provider (an
    /// Analysis Services connection) it holds, once expanded, the cubes of the database, with the
    /// dimensions and measures the engine's Olap elements read beneath them, and then the tabular
    /// models; until then a placeholder shows the expander. Without a provider it holds nothing.
    /// </summary>
    public class ConnectionDatabase : Database
    {
        public ConnectionDatabase(QueryConnection connection, IProvider provider)
        {
            Caption = connection.Caption;
            QueryConnection = connection;
            Provider = provider;
        }

        public override List<object> Members
        {
            get
            {
                if (Provider == null)
                    return new List<object>();
                if (!IsExpanded)
                    return new List<object>() { new SchemaBaseElement() };

                List<object> members = base.Members;
                members.AddRange(Provider.GetDaxMetaStructure());
                return members;
            }
        }
    }
}
