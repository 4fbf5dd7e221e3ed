/*
 * Query languages or sources a query can target; All is 0.
 */
namespace LannoRio.Pellalix.Engine.Schemas.Database;

public enum QueryType
{
    All = 0,
    MDX = 10,
    SQL = 20,
    API = 30,
    AppInsight = 40,
    DAX = 50,
}
