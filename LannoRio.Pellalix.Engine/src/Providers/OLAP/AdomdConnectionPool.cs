/*
 * Hands out opened ADOMD connections and takes them back, either reusing idle connections kept in
 * a per-connection-string queue or opening and disposing one per call, depending on a
 * configuration flag that is read on every call. Get and Return both go through GetQueue, which
 * stamps the entry's last-access time, so a connection string stays in the pool for as long as it
 * is in use. A background loop started by the constructor wakes every 30 seconds to report the
 * number of idle connections and to close and drop whole queues whose connection string has been
 * idle longer than the configured timeout.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AnalysisServices.AdomdClient;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.Configuration;

namespace LannoRio.Pellalix.Engine.Providers.OLAP;

/// <summary>
/// Keeps open ADOMD connections in a queue per connection string when
/// LannoRio:UseAdomdConnectionPool is "true"; otherwise every Get opens a new connection and every
/// Return disposes it.
/// </summary>
public class AdomdConnectionPool : IAdomdConnectionPool
{
    /// <summary>
    /// Keyed by the exact connection string, so two strings that differ only in spacing or key
    /// order get separate queues; each queue holds only idle, returned connections, not ones
    /// currently handed out.
    /// </summary>
    private ConcurrentDictionary<string, PoolMetadata> pool = new ConcurrentDictionary<string, PoolMetadata>();

    private readonly IConfiguration config;
    private readonly TelemetryClient telemetryClient;

    private class PoolMetadata
    {
        public DateTimeOffset LastAccess { get; set; }
        public ConcurrentQueue<AdomdConnection> Queue { get; } = new ConcurrentQueue<AdomdConnection>();
    }

    public AdomdConnectionPool(IConfiguration config, TelemetryClient telemetryClient)
    {

        this.config = config;
        this.telemetryClient = telemetryClient;

        // Starts the maintenance loop without awaiting it, so the constructor returns at once and
        // the loop runs for the lifetime of the process.
        Task.Run(async () =>
        {
            await Processor();
        });
    }

    public AdomdConnection Get(string connectionString)
    {
        AdomdConnection connection = null;

        // The flag is re-read on each call, so changing configuration at runtime switches between
        // pooled and unpooled behaviour; a connection taken while pooling was on is simply
        // disposed if it is returned after pooling is turned off.
        if (config["LannoRio:UseAdomdConnectionPool"]?.ToLowerInvariant() == "true")
        {

            // Three outcomes: an empty queue opens a new connection (Miss), a dequeued connection
            // that is no longer open is reopened (HitClosed), and an open one is handed back
            // unchanged (Hit).
            if (!GetQueue(connectionString).Queue.TryDequeue(out connection))
            {
                connection = new AdomdConnection(connectionString);
                connection.ShowHiddenObjects = true;
                connection.Open();
                telemetryClient.GetMetric("AdomdConnectionPool_Miss").TrackValue(1);
            }
            else if (connection.State != System.Data.ConnectionState.Open)
            {
                telemetryClient.GetMetric("AdomdConnectionPool_HitClosed").TrackValue(1);
                connection.ShowHiddenObjects = true;
                connection.Open();
            }
            else
            {
                telemetryClient.GetMetric("AdomdConnectionPool_Hit").TrackValue(1);
            }
        }
        else
        {
            connection = new AdomdConnection(connectionString);
            connection.ShowHiddenObjects = true;
            connection.Open();
        }

        return connection;
    }

    public void Return(string connectionString, AdomdConnection connection)
    {
        if (config["LannoRio:UseAdomdConnectionPool"]?.ToLowerInvariant() == "true")
        {
            // Only connections still open go back into the queue; a broken or closed one is
            // disposed here so that the queue never grows with dead entries.
            if (connection.State == System.Data.ConnectionState.Open)
            {
                GetQueue(connectionString).Queue.Enqueue(connection);
                telemetryClient.GetMetric("AdomdConnectionPool_Return").TrackValue(1);
            }
            else
            {
                telemetryClient.GetMetric("AdomdConnectionPool_ReturnClosed").TrackValue(1);
                connection.Close();
                connection.Dispose();
            }
        }
        else
        {
            connection.Close();
            connection.Dispose();
        }
    }

    private PoolMetadata GetQueue(string connectionString)
    {
        // Both Get and Return refresh LastAccess, so the idle timeout is measured from the most
        // recent use of that connection string in either direction.
        PoolMetadata poolMetadata = pool.GetOrAdd(connectionString, new PoolMetadata());
        poolMetadata.LastAccess = DateTimeOffset.Now;
        return poolMetadata;
    }

    private async Task Processor()
    {
        while (true)
        {

            try
            {
                await Task.Delay(30 * 1000);

                // The size metric sums idle connections across all queues; connections that are
                // checked out at the time of the snapshot are not counted.
                if (config["LannoRio:UseAdomdConnectionPool"]?.ToLowerInvariant() == "true")
                {
                    int count = 0;
                    foreach (var kvp in pool)
                    {
                        count += kvp.Value.Queue.Count;
                    }

                    telemetryClient.GetMetric("AdomdConnectionPool_Size").TrackValue(count);


                }
                // LannoRio:AdomdConnectionPoolTimeout is in minutes; a missing or non-numeric value
                // means one minute.
                if (!Int32.TryParse(config["LannoRio:AdomdConnectionPoolTimeout"], out int timeout))
                {
                    timeout = 1;
                }


                // Eviction runs whether or not pooling is enabled; with pooling off the dictionary
                // stays empty, so the loop has nothing to do.
                foreach (var kvp in pool)
                {

                    // With a timeout of 5, an entry whose last access was 6 minutes ago is older
                    // than now minus 5 minutes and is evicted, while one touched 4 minutes ago
                    // stays.
                    if (kvp.Value.LastAccess < DateTimeOffset.Now.AddMinutes(-1 * timeout))
                    {
                        // TryRemove ensures that only one caller closes a given queue; idle
                        // connections left in the removed queue are closed, and a later Get for
                        // the same string starts a fresh queue.
                        if (pool.TryRemove(kvp.Key, out PoolMetadata queue))
                        {
                            foreach (AdomdConnection conn in queue.Queue)
                            {
                                conn.Close();
                                conn.Dispose();
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {

                telemetryClient.TrackException(ex);
            }


        }
    }

    private string RemovePassword(string connectionString)
    {

        StringBuilder sb = new StringBuilder(300);
        foreach (var part in connectionString.Split(';'))
        {
            if (part.ToLower().Contains("password"))
            {
                sb.Append(" Password=***;");
            }
            else
            {
                sb.Append(part).Append(';');
            }
        }

        return sb.ToString();
    }
}
