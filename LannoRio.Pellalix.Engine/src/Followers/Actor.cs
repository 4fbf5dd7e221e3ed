/*
 * Holds one actor record: identity numbers, descriptive text and cube mapping fields, plus two
 * lists of Follower links, with edit flags and audit dates inherited from FollowersBase. Follows
 * and FollowedBy start as empty lists, so they read as non-null unless a caller assigns null.
 */
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.Followers
{
    public class Actor : FollowersBase
    {
        public string ActorId { get; set; }

        public int? ActorNo { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string UniqueName { get; set; }

        public string CreatedBy { get; set; }

        public int? ParentActorNo { get; set; }

        public string ActorCubeKeyID { get; set; }
        public int CubeReferenceNo { get; set; }

        public string CubeDimension { get; set; }

        public string CubeHierarchy { get; set; }

        public string CubeLevel { get; set; }

        public CubeReference CubeReference { get; set; }

        /// <summary>
        /// The setter stores the given list reference, so anyone still holding the old list keeps
        /// that list, not the new one.
        /// </summary>
        private List<Follower> _follows = new List<Follower>();
        public List<Follower> Follows
        {
            get
            {
                return _follows;
            }
            set
            {
                _follows = value;
            }
        }

        private List<Follower> _followedBy = new List<Follower>();
        public List<Follower> FollowedBy
        {
            get
            {
                return _followedBy;
            }
            set
            {
                _followedBy = value;
            }
        }
    }
}
