namespace Pellalix.Common.Database
{
    /// <summary>
    /// An ISqlQuery that reaches the database through the API (proxy server).
    /// </summary>
    public interface ISqlQueryApi : ISqlQuery { }
}
