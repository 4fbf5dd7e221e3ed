namespace Pellalix.Designer.Common
{
    /// <summary>
    /// Tells whether this designer build is a debug build.
    /// </summary>
    public static class VersionCheck
    {
#if DEBUG
        public static bool IsDebugVersion => true;
#else
        public static bool IsDebugVersion => false;
#endif
    }
}
