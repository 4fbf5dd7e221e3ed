/*
 * Lends out ADOMD.NET connections keyed by connection string; Return takes a connection back
 * together with its connection string.
 */
using Microsoft.AnalysisServices.AdomdClient;
using LannoRio.Pellalix.Engine.Providers.OLAP;

namespace LannoRio.Pellalix.Engine.Providers.OLAP;

public interface IAdomdConnectionPool
{
    AdomdConnection Get(string connectionString);
    void Return(string connectionString, AdomdConnection connection);
}
