/*
 * Two flags for a report preview refresh message: whether to refresh, and whether to refresh
 * immediately.
 */
using System;

namespace LannoRio.Pellalix.Engine.Messages
{
    public class RefreshReportPreviewPayload
    {
        public Boolean RefreshOrNot { get; set; }
        public Boolean RefreshNow { get; set; }
    }
}
