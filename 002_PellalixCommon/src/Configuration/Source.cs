namespace Pellalix.Common.Configuration
{
    /// <summary>
    /// UpdateWinUsers is 90, apart from the Server and Client values.
    /// </summary>
    public enum Source
    {
        Server = 10,
        Client = 20,
        UpdateWinUsers = 90,
    }
}
