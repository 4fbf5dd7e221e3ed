/*
 * Kinds of global variable, numbered in steps of ten apart.
 */
using Newtonsoft.Json;

namespace LannoRio.Pellalix.Engine.General
{
    public enum GlobalVariableType
    {
        Color = 10,
        QueryConstant = 20,
        Custom = 30
    }
}
