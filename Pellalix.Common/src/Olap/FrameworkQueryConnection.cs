/*
 * Defines three QueryConnection subclasses that differ only in the IndexID their constructors
 * assign: Framework 100, Activity 101, DWH 102; nothing else is overridden.
 */
namespace Pellalix.Common.Olap
{
    public class ActivityQueryConnection : QueryConnection
    {
        public ActivityQueryConnection()
        {
            IndexID = 101;
        }
    }

    public class DWHQueryConnection : QueryConnection
    {
        public DWHQueryConnection()
        {
            IndexID = 102;
        }
    }

    public class FrameworkQueryConnection : QueryConnection
    {
        public FrameworkQueryConnection()
        {
            IndexID = 100;
        }
    }
}
