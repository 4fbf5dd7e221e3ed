/*
 * Names how one element relates to another: none, uses, usedBy.
 */
namespace LannoRio.Pellalix.Engine.ElementDependencies
{
    public enum DependencyType
    { 
        None = 0,
        Uses = 10,
        UsedBy = 20
    }
}
