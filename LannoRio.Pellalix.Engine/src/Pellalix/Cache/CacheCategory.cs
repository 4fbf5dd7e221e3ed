namespace Pellalix.Cache
{
    /// <summary>
    /// A data cache category of a connection (or of one of its cubes), with the URL that evicts it.
    /// </summary>
    public class CacheCategory
    {
        public string Key { get; set; }
        public string Url { get; set; }
        public bool DisableCacheEvictionBasedOnDataLastUpdate { get; set; }
    }
}
