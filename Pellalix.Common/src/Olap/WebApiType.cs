/*
 * Unknown takes 0 implicitly, and BestPractice carries the Description text "Operations".
 */
using System.ComponentModel;

namespace Pellalix.Common.Olap
{
    public enum WebApiType
    {
        Unknown,
        Identity = 10,
        Entity = 20,
        [Description("Operations")]
        BestPractice = 30,
        Segments = 40,
        Authorization = 50,
        Pellalix = 60
    }
}
