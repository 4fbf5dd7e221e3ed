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

        /// <summary>
        /// Undefined shares 0 with None: VersionControlElement derives Status while its field
        /// still holds 0.
        /// </summary>
        Undefined = 0,
        OK = 1,
        NotChanged = 2,
        Created = 11,
        Updated = 21,
        /// <summary>
        /// Edited is 22, so New | Edited gives 30, the value of NewAndDirty.
        /// </summary>
        Edited = 22,
        MarkedForDeletion = 41,
        PendingDeletion = 42,
        ReadyToBeDeleted = 43,
        Deleted = 44,
        ToDelete = 45,
        Obsolete = 46,
        Checked = 50,
        NewEditedChecked = 60,
        SystemProjectChanges = 70,
        SystemProjectChangesChecked = 80,
        Unknown = 300,
    }
}
