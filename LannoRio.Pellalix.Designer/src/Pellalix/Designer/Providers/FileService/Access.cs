namespace Pellalix.Designer.Providers.FileService
{
    /// <summary>
    /// One entry of a folder's access control list, as the file service sends it.
    /// </summary>
    public class Access
    {
    }
}
