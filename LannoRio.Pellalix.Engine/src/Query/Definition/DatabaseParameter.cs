/*
 * Parameter whose copy type is set to database parameter at construction.
 */
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Query.Definition
{
    public class DatabaseParameter : Parameter
    {
        public DatabaseParameter()
        {
            CopyType = CopyableObjectType.DatabaseParameter;
        }
    }
}
