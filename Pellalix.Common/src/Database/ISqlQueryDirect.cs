namespace Pellalix.Common.Database
{
    /// <summary>
    /// An ISqlQuery that reaches the database directly.
    /// </summary>
    public interface ISqlQueryDirect : ISqlQuery { }
}
