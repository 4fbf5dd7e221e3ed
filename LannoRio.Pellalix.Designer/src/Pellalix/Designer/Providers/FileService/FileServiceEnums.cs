namespace Pellalix.Designer.Providers.FileService
{
    /// <summary>
    /// The caller's access to a folder, as the file service names it.
    /// </summary>
    public enum AccessLevel
    {
    }

    /// <summary>
    /// The kind of a folder, as the file service names it.
    /// </summary>
    public enum FolderType
    {
    }

    /// <summary>
    /// The system folder a file belongs to, if any.
    /// </summary>
    public enum SystemFolder
    {
    }
}
