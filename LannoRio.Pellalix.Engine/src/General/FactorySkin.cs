/*
 * Lists the selectable factory skins; values run consecutively from 0 to 7.
 */
namespace LannoRio.Pellalix.Engine.General
{
    public enum FactorySkin
    {
        Black = 0,
        BlackExtended = 1,
        BlackGradients = 2,
        White = 3,
        Light2019 = 4,
        WhiteGradients = 5,
        TightenFilters = 6,
        TightenMenus = 7

    }
}
