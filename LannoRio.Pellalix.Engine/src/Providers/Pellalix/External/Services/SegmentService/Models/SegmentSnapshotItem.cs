/*
 * Represents one snapshot entry whose equality rests only on ItemKey1 to ItemKey3. Hash-based
 * collections or Distinct therefore treat items with matching keys as duplicates even when their
 * ids differ.
 */
using Newtonsoft.Json;

namespace LannoRio.Pellalix.Engine.Providers.Pellalix.External.Services.SegmentService.Models
{
	public class SegmentSnapshotItem
	{
		[JsonProperty(PropertyName = "SegmentSnapshotId", NullValueHandling=NullValueHandling.Ignore)]
		public string SegmentSnapshotId { get; set; }

		[JsonProperty(PropertyName = "SegmentSnapshotItemId", NullValueHandling = NullValueHandling.Ignore)]
		public string SegmentSnapshotItemId { get; set; }

		[JsonProperty(PropertyName = "SegmentFiltersetId", NullValueHandling=NullValueHandling.Ignore)]
		public string SegmentFiltersetId { get; set; }

		[JsonProperty(PropertyName = "ItemKey1", NullValueHandling=NullValueHandling.Ignore)]
		public string ItemKey1 { get; set; }

		[JsonProperty(PropertyName = "ItemKey2", NullValueHandling = NullValueHandling.Ignore)]
		public string ItemKey2 { get; set; }

		[JsonProperty(PropertyName = "ItemKey3", NullValueHandling = NullValueHandling.Ignore)]
		public string ItemKey3 { get; set; }

		public override bool Equals(object obj)
		{
			//Check for null and compare run-time types.
			if (obj == null || this.GetType() != obj.GetType()) return false;
			SegmentSnapshotItem p = (SegmentSnapshotItem)obj;
			return (p.ItemKey1 == this.ItemKey1 && p.ItemKey2 == this.ItemKey2 && p.ItemKey3 == this.ItemKey3);
		}

		/// <summary>
		/// Null keys hash like an empty string, and the three hashes are summed. Swapping keys
		/// between positions gives the same hash, though Equals still tells them apart. The sum
		/// wraps on overflow unless built with overflow checking.
		/// </summary>
		public override int GetHashCode()
		{
			return (this.ItemKey1 ?? "").GetHashCode() + (this.ItemKey2 ?? "").GetHashCode() + (this.ItemKey3 ?? "").GetHashCode();
		}
	}
}
