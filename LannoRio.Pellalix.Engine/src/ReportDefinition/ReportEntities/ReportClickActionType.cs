/*
 * Lists the actions a report click can trigger, each with an explicit integer value and most with
 * a Description attribute giving display text.
 */
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

public enum ReportClickActionType
{
    /// <summary>
    /// None is 0, so an unset or default value of this enum means no action.
    /// </summary>
    [Description("No Action")]
    None = 0,
    [Description("Open SubReport (popup)")]
    ReportLink = 10,
    [Description("Navigate to ReportContainer")]
    ReportContainerLink = 15,
    /// <summary>
    /// EmbeddedHtml has no Description attribute, and neither do DeleteEntity, AddEntity,
    /// BPAddAction, SaveReport_Followers, GenericProcedure, Query and OPERATIONS, so any lookup of
    /// that attribute finds nothing for these members.
    /// </summary>
    EmbeddedHtml = 20,
    [Description("Url")]
    ExternalUrl = 30,
    [Description("Emulate Menu-click")]
    EmulateMenuItemClick = 40,
    DeleteEntity = 50,
    AddEntity = 60,
    BPAddAction = 70,
    [Description("Refresh report")]
    RefreshReport = 71,
    SaveReport_Followers = 80,
    GenericProcedure = 90,
    [Description("Add as filter")]
    AddAsFilter = 100,
    [Description("Export to Excel")]
    ExportToExcel = 110,
    [Description("In-container context navigation")]
    InContainerNavigation = 120,
    /// <summary>
    /// The display text here is Drilldown, not a phrase drawn from the member name.
    /// </summary>
    [Description("Drilldown")]
    OpenSegmentMaintenance = 130,
    [Description("Open Followers maintenance popup window")]
    OpenFollowerMaintenance = 140,
    [Description("Operations: Delete a Task")]
    DeleteTask= 200,
    [Description("Operations: Delete an ActorTask")]
    DeleteActorTask = 210,
    [Description("Operations: Delete a TaskActorAction")]
    DeleteTaskActorAction = 220,
    [Description("Operations: Delete an Action")]
    DeleteTaskAction = 230,
    [Description("Operations: Delete a Picture by PictureId")]
    DeletePictureByPictureId = 240,
    [Description("Operations: Delete a Picture by TaskActorActionId")]
    DeletePictureByTaskActorActionId = 250,
    [Description("Operations: Show Column Message")]
    ShowColumnMessage = 255,
    /// <summary>
    /// Declared out of numeric order: 300 sits between 255 and 260, so members are identified by
    /// their values, not their position, and a new member needs a number not already taken.
    /// </summary>
    [Description("Operations: Navigate to Operations")]
    NavigateToOperations = 300,
    [Description("Save all input")]
    SaveAllInput = 260,
    [Description("Document Link")]
    DocumentLink = 270,
    [Description("File Service Link")]
    FileServiceLink = 271,
    [Description("Apply all filters")]
    ApplyFilters = 280,
    [Description("Refresh (F5)")]
    Refresh = 290,
    [Description("Open feed")]
    OpenFeed = 310,
    [Description("Input: Add Record")]
    InputAddRecord = 320,
    Query = 330,
    OPERATIONS = 340,
}
