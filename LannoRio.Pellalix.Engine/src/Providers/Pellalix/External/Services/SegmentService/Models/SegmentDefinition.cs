/*
 * Describes a segment definition as a plain data object that Newtonsoft.Json maps to and from JSON
 * using the key names set in each attribute. It holds header text fields, a nested category
 * object, a collection of filtersets and update metadata, and it adds no logic beyond defaults and
 * null handling.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.Providers.Pellalix.External.Services.SegmentService.Models
{
    public class SegmentDefinition
    {

        #region Properties
        /// <summary>
        /// Include means a null value is written as an explicit JSON null rather than dropped, and
        /// the next four properties do the same.
        /// </summary>
        [JsonProperty(PropertyName = "SegmentDefinitionId", NullValueHandling = NullValueHandling.Include)]
        public string SegmentDefinitionId { get; set; }

        [JsonProperty(PropertyName = "SegmentDefinitionName", NullValueHandling = NullValueHandling.Include)]
        public string SegmentDefinitionName { get; set; }

        [JsonProperty(PropertyName = "SegmentDefinitionDescription", NullValueHandling = NullValueHandling.Include)]
        public string SegmentDefinitionDescription { get; set; }

        [JsonProperty(PropertyName = "SegmentCategoryId", NullValueHandling = NullValueHandling.Include)]
        public string SegmentCategoryId { get; set; }

        [JsonProperty(PropertyName = "SegmentCategory", NullValueHandling = NullValueHandling.Include)]
        public SegmentCategory SegmentCategory { get; set; }

        /// <summary>
        /// From here on, null values are left out of the serialized JSON, so a receiver sees the
        /// key missing rather than set to null.
        /// </summary>
        [JsonProperty(PropertyName = "SegmentTypeId", NullValueHandling = NullValueHandling.Ignore)]
        public int? SegmentTypeId { get; set; }

        [JsonProperty(PropertyName = "StatusNo", NullValueHandling = NullValueHandling.Ignore)]
        public int? StatusNo { get; set; }

        [JsonProperty(PropertyName = "SegmentFiltersets", NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<SegmentFilterset> SegmentFiltersets { get; set; }

        /// <summary>
        /// Defaults to true, so a new definition asks for a header-only update unless set to false;
        /// being a non-nullable bool, it is never null and always written.
        /// </summary>
        private bool _updateHeaderOnly = true;
        [JsonProperty(PropertyName = "UpdateHeaderOnly", NullValueHandling = NullValueHandling.Ignore)]
        public bool UpdateHeaderOnly
        {
            get => _updateHeaderOnly;

            set => _updateHeaderOnly = value;
        }

        private string _updatedBy;
        [JsonProperty(PropertyName = "UpdatedBy", NullValueHandling = NullValueHandling.Ignore)]
        public string UpdatedBy
        {
            get => _updatedBy;

            set
            {
                if (_updatedBy != value)
                {
                    _updatedBy = value;
                }

            }
        }

        /// <summary>
        /// Being nullable lets an unset date be omitted from the JSON instead of written as
        /// DateTime.MinValue.
        /// </summary>
        private DateTime? _updatedDate;
        [JsonProperty(PropertyName = "UpdatedDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? UpdatedDate
        {
            get => _updatedDate;

            set
            {
                if (_updatedDate != value)
                {
                    _updatedDate = value;
                }
            }
        }
        #endregion
    }
}
