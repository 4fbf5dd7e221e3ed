/*
 * Points into a cube by cube name, dimension, hierarchy and level, with the connection given both
 * as ConnectionId and as a Connection object. These are independent properties that callers set
 * separately.
 */
using System;

namespace LannoRio.Pellalix.Engine.Followers
{
    public class CubeReference
    {
        public int CubeReferenceNo { get; set; }

        public string Name { get; set; }

        public string CubeName { get; set; }

        public string CubeDimension { get; set; }

        public string CubeHierarchy { get; set; }

        public string CubeLevel { get; set; }

        public string ConnectionId { get; set; }

        public Connection Connection { get; set; }

        public string LastUpdatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public DateTime? DeletedDate { get; set; }

    }
}
