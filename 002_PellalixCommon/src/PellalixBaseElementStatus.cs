using Newtonsoft.Json;
using Pellalix.Common.Collections;
using System.Runtime.CompilerServices;

namespace Pellalix.Common
{
    /// <summary>
    /// The gaps group the values: edit states below 100, import progress from 100 to 130, and DB1
    /// versus DB2 comparison from 140 up.
    /// </summary>
    public enum PellalixBaseElementStatus
    {
        NotSet = -1,
        None = 0,
        New = 10,
        Dirty = 20,
        /// <summary>
        /// NewAndDirty is 30, the sum of New and Dirty, but the enum has no Flags attribute.
        /// </summary>
        NewAndDirty = 30,
        Delete = 40,
        ImportPending = 100,
        ImportProgress = 110,
        ImportCompleteOK = 120,
        ImportCompleteWithError = 130,
        Equal = 140,
        NewestDB1 = 200,
        NewestDB2 = 210,
        MissingDB1 = 220,
        MissingDB2 = 230,
        WriteAnyway = 240,
    }
}
