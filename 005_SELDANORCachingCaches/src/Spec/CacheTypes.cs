namespace SELDANOR.Caching.Spec
{
    /// <summary>
    /// The store behind a CacheBase.
    /// </summary>
    public enum CacheTypes
    {
        Redis
    }
}
