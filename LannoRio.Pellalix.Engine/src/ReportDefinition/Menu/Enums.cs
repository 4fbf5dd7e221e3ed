/*
 * Enums for menu configuration: group kind, entry kind and visibility. MenuType keeps variants
 * beside their base code, 11 and 12 after ReportContainer at 10, 21 and 22 after CustomUrl at 20;
 * no enum here has a 0 member.
 */
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Menu;

public enum MenuGroupType
{
    Standard = 10,
    MyReports = 20
}

public enum MenuType
{
    ReportContainer = 10,
    ReportContainerForceHeavy = 11,
    ReportContainerForceLight = 12,
    CustomUrl = 20,
    CustomUrlInline = 21,
    CustomUrlModal = 22,
    InputSchema = 30,
    UserAccountManagement = 40,
    UserProfile = 41,
    SegmentsMaintenance = 42,
    SubscriptionsMaintenance = 43,
    MyTasks = 45,
    EntityView = 50,
    WebQueries = 60,
    AdvancedClient = 70,
    BPConsole = 75,
    MyReport = 80,
    Logout = 99,
    FollowerMaintenance=110,
    CurrentOperationsCampaign=200
}
public enum MenuVisibility
{
    Normal = 10,
    ExtendedOnly = 20,
    ExtendedAndNormal = 30
}
