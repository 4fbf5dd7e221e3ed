/*
 * Abstract base that gives follower entities shared edit-state flags (new, deleted, dirty,
 * checked), audit fields and a GUI interaction type string. It sets none of them itself.
 */
using System;

using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Followers
{
    public abstract class FollowersBase
    {
        public bool IsNew { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsDirty { get; set; }


        public string LastUpdatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public DateTime? DeletedDate { get; set; }

        // To get info about the checked-ness
        public bool IsChecked { get; set; }
        public string InteractionTypeFromGuI { get; set; }

    }
}
