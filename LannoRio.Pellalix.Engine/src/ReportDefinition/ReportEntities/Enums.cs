/*
 * Enums and one ordering interface for report entities: action container placement, auto-refresh
 * timing, badges, date picker and filter display, cache policy, context filter values, graphic
 * sources, HTML templates, initial size and position, layout, operations content and page
 * orientation. Most enums skip zero, so a default-initialized field of those types holds an
 * unnamed value; only ActionContainerType, DatePickerLayoutMode, OperationsPopupContent,
 * OperationsTemplateType and Stretch have a 0 member that a default takes.
 */
using System.Xml.Serialization;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

public enum ActionContainerType
{
    Default=0,
    FloatingCentered=100,
    FloatingMousePosition=110,
    ReplaceCurrent=200,
    AddToCurrent=300,
    NewBrowserWindow = 400
}

public enum AutoRefreshIntervalType
{
    /// <summary>
    /// Second is 5, so numeric order follows unit length: Second below Minute below Hour below Day.
    /// </summary>
    Second = 5,
    Minute = 10,
    Hour = 20,
    Day = 30
}
public enum AutoRefreshIntervalStartType
{
    WhenReportLoads    =   10,
    OnNextWholeHour    =   20,
    AtProvidedTime      =   30
}

public enum BadgeType
{
    BestPractice_TaskCounter=10,
}
public enum BadgeSize
{
    Small=10,
    Medium=20,
    Large=30
}
public enum BadgeHorizontalAlignment
{
    Left=10,
    Right=20
}
public enum BadgeVerticalAlignment
{
    Top=10,
    Bottom=20
}


public enum DatePickerLayoutMode
{
    Default = 0,
    Collapsed=20,
    Expanded=30
}

public enum FilterAssociationStylingCategory
{
    Normal=10,
    Critical=20,
    Important=30,
    LessInteresting=40
}

public enum FilterDisplayType
{
    Standard=10,
    DropDown=20,
}




/// <summary>
/// Every reference to ClientCachePolicy raises a build warning; it still builds and keeps its
/// values.
/// </summary>
[Obsolete]
public enum ClientCachePolicy
{
    None = 10,
    Timer = 20,
    Today = 30,
    CubeUpdated = 40,
    DataCategory = 50
}
public enum ContextFilterSourceValueType
{
    UniqueName=10,
    Value=20,
    FormattedValue=30,
}
public enum GraphicSourceType
{
    Database   =   20,
    Url        =   30,
    Embedded    =   50,
    Operations  =60,
    OperationsById=61,
    FontAwesome=70,
    FileService=80
}

public enum HierarchyContextFilterLinkType
{   Initial=10,
	Normal=20
}
public enum HierarchySource
{
    Column = 10,
    Row = 20
}

public enum HtmlTemplateType
{
    /// <summary>
    /// XmlEnum makes XmlSerializer write and read the strings 10, 20 and 30 rather than the names,
    /// so renaming a member leaves stored XML readable while changing these strings would not.
    /// </summary>
    [XmlEnum("10")]System = 10,
    [XmlEnum("20")]Local = 20,
    [XmlEnum("30")]ReportMainTemplate = 30
}

public interface IOrdered
{
    int OrderNo { get; set; }
}
public enum InitialSizeType
{
    Absolute = 10,
    Percent = 20
}

public enum InitialXPosition
{
    Left = 10,
    Right = 20,
    Center = 30,
    Default = 40
}

public enum InitialYPosition
{
    Top = 10,
    Bottom = 20,
    Center = 30,
    Default = 40
}

public enum LayoutType
{
    OnePage = 10,
    Paginate = 20
}

/// <summary>
/// CampaignReady, StoreVisit, Checklist, Survey and WeekPlan share their values with
/// OperationsTemplateType, so an integer cast between the two keeps those names; 500 and up have no
/// counterpart there.
/// </summary>
public enum OperationsPopupContent
{
    None=0,
    CampaignReady=10,
    StoreVisit=20,
    Checklist=40,
    Survey=50,
    WeekPlan=70,
    PictureReport=500,
    SubmitForm=510,
    View=520

}

public enum OperationsTemplateType
{
    None=0,
    Generic=5,
    CampaignReady=10,
    StoreVisit=20,
    Newsletter=30,
    Checklist=40,
    Survey=50,
    Todo=60,
    WeekPlan=70,
    DirectTask=80,
    Deviation=90,
    Learning=100,
    MysteryShopper=110,
    /// <summary>
    /// Default is 120, while a default-initialized OperationsTemplateType holds None at 0.
    /// </summary>
    Default=120,
    Cards=130,
    BusinessProcesses=140,
    BusinessProcessesTimer=150,
    BusinessProcessesHtml=160,
    Gallery=170,
    Document_History=200,
    Document_Metadata_Search=210,
    Document_File_Summary=220,
    Document_Form_View=230,
    Document_Folder=240,
    Document_Gallery=250,
    Document_Gallery_Detail=260
}

public enum PageOrientation
{
    Portrait=10,
    Landscape=20
}

/// <summary>
/// The WPF System.Windows.Media.Stretch names in the WPF order (0-3), so stored XML and numbers
/// read back unchanged.
/// </summary>
public enum Stretch
{
    None,
    Fill,
    Uniform,
    UniformToFill
}
