/*
 * Holds a snapshot of a segment definition's results for JSON exchange through Newtonsoft.Json:
 * identity, name, date, snapshot items, an item count, a status code with text, and CSV and result
 * document fields. Several setters assign only when the value differs, which ends the same as
 * plain assignment. The item list is created on first read, so its getter never returns null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LannoRio.Pellalix.Engine.Providers.Pellalix.External.Services.SegmentService.Models
{
	public class SegmentSnapshot
	{
		private string _segmentSnapshotId;
		[JsonProperty(PropertyName = "SegmentSnapshotId", NullValueHandling=NullValueHandling.Ignore)]
		public string SegmentSnapshotId { 
			get { 
				return this._segmentSnapshotId; 
			}
			set {
				if (this._segmentSnapshotId != value)
				{
					this._segmentSnapshotId = value;
				}
			}
		}

		private string _segmentDefinitionId;
		[JsonProperty(PropertyName = "SegmentDefinitionId", NullValueHandling = NullValueHandling.Ignore)]
		public string SegmentDefinitionId { 
			get { 
				return this._segmentDefinitionId; }
			set {
				if (this._segmentDefinitionId != value)
				{
					this._segmentDefinitionId = value;
				}
			}
		}

		private string _snapshotName;
		[JsonProperty(PropertyName = "SnapshotName")]
		public string SnapshotName { 
			get { 
				return this._snapshotName; 
			}
			set {
				if (this._snapshotName != value)
				{
					this._snapshotName = value;
				}
			}
		}

		private string _snapshotDescription;
		[JsonProperty(PropertyName = "SnapshotDescription")]
		public string SnapshotDescription { 
			get { 
				return this._snapshotDescription; 
			}
			set {
				if (this._snapshotDescription != value)
				{
					this._snapshotDescription = value;
				}
			}
		}

		/// <summary>
		/// DateTime is a value type, so the Ignore setting is inert and an unset date is written as
		/// DateTime.MinValue.
		/// </summary>
		private DateTime _snapshotDate;
		[JsonProperty(PropertyName = "SnapshotDate", NullValueHandling=NullValueHandling.Ignore)]
		public DateTime SnapshotDate { 
			get { 
				return this._snapshotDate; 
			}
			set {
				if (this._snapshotDate != value)
				{
					this._snapshotDate = value;
				}
			}
		}

		/// <summary>
		/// The getter replaces null with a new empty list, so the serializer reads an empty list
		/// instead of null. As a result, Ignore never omits this property and it is written as [].
		/// Assigning null only makes the next read create a fresh list.
		/// </summary>
		private List<SegmentSnapshotItem> _segmentSnapshotItems;
		[JsonProperty(PropertyName = "SegmentSnapshotItems", NullValueHandling=NullValueHandling.Ignore)]
		public List<SegmentSnapshotItem> SegmentSnapshotItems { 
			get { 
				if (this._segmentSnapshotItems == null)
				{
					this._segmentSnapshotItems = new List<SegmentSnapshotItem>();
				}
				return this._segmentSnapshotItems; 
			} 
			set {
				// If it changes, replace it, otherwise leave it alone
				if (this._segmentSnapshotItems != value)
				{
					this._segmentSnapshotItems = value; 
				}
			}
		}


		/// <summary>
		/// Stored on its own and not computed from SegmentSnapshotItems, so it can differ from the
		/// list's Count.
		/// </summary>
		private int _numberOfItems;
		[JsonProperty(PropertyName = "NumberOfItems")]
		public int NumberOfItems
		{
			get
			{
				return this._numberOfItems;
			}

			set
			{
				this._numberOfItems = value;
			}
		}

		private int _dwhSnapshotUpdateStatus;
		[JsonProperty(PropertyName = "DWHSnapshotUpdateStatus")]
		public int DWHSnapshotUpdateStatus
		{
			get
			{
				return this._dwhSnapshotUpdateStatus;
			}

			set
			{
				this._dwhSnapshotUpdateStatus = value;
			}
		}

		/// <summary>
		/// Starts as an empty string, so a new snapshot reports no status text rather than null;
		/// the setter still accepts null.
		/// </summary>
		private string _dwhSnapshotUpdateStatusText = string.Empty;
		[JsonProperty(PropertyName = "DWHSnapshotUpdateStatusText")]
		public string DWHSnapshotUpdateStatusText 
		{
			get
			{
				return this._dwhSnapshotUpdateStatusText;
			}
			set
			{
				this._dwhSnapshotUpdateStatusText = value;
			}
		}

		[JsonProperty(PropertyName = "CSV")]
		public string CSV { get; set; }

		[JsonProperty(PropertyName = "ResultDocumentUrl")]
		public string ResultDocumentUrl { get; set; }
	}
}
