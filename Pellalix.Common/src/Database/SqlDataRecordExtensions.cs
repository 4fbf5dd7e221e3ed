/*
 * Extension helpers that write a value into a SqlDataRecord column, or DBNull when the value is
 * absent.
 */
using Microsoft.SqlServer.Server;

namespace Pellalix.Common.Database
{
    public static class SqlDataRecordExtensions
    {
        public static void SetNullableString(this SqlDataRecord record, int ordinal, string value)
        {
            // Empty and whitespace-only strings count as absent too, so "  " is stored as NULL,
            // not as spaces.
            if (!string.IsNullOrWhiteSpace(value))
                record.SetString(ordinal, value);
            else
                record.SetDBNull(ordinal);
        }

        public static void SetNullableInt(this SqlDataRecord record, int ordinal, int? value)
        {
            if (value.HasValue)
                record.SetInt32(ordinal, value.Value);
            else
                record.SetDBNull(ordinal);
        }
    }
}
