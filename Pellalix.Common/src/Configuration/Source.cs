/*
 * Lists where a configuration value comes from, numbered with gaps between the codes.
 */
namespace Pellalix.Common.Configuration
{
    public enum Source
    {
        Server = 10,
        Client = 20,
        User = 30,
        UserConfiguration = 40,
        DesignServer = 50,
        UpdateWinUsers = 90,
    }
}
