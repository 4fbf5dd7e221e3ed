using Pellalix.Common;

namespace LannoRio.Pellalix.Designer.Modules.CompareFrameworks
{
    /// <summary>
    /// The statuses FrameworkDbProvider.GetCompareFrameworksElements gives a compared element, named
    /// for the compare; DB1 is this framework (the source), DB2 the target. They are element
    /// statuses, so that an element's Status compares with them.
    /// </summary>
    public static class CompareFrameworkElementStatus
    {
        public const PellalixBaseElementStatus NewestDB1 = PellalixBaseElementStatus.NewestDB1;
        public const PellalixBaseElementStatus NewestDB2 = PellalixBaseElementStatus.NewestDB2;
        public const PellalixBaseElementStatus MissingDB1 = PellalixBaseElementStatus.MissingDB1;
        public const PellalixBaseElementStatus MissingDB2 = PellalixBaseElementStatus.MissingDB2;
    }
}
