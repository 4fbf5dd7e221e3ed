/*
 * Record pairing a string Id with an Updated timestamp, compared by value.
 */
using System;

namespace Pellalix.Common.Models
{
    public record LastUpdated
    {
        public string Id { get; set; }
        public DateTimeOffset Updated { get; set; }
    }
}
