namespace LannoRio.Pellalix.Designer.Modules.CompareFrameworks
{
    /// <summary>
    /// The orders in which the compared elements can be listed.
    /// </summary>
    public enum CompareSortBy
    {
        ChangeDate,
        Name,
        Status,
        Type,
        User
    }
}
