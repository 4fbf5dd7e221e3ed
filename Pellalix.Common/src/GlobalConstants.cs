/*
 * Holds shared default values, placeholder tokens and a list of property names, with no methods
 * and no per-instance state. Most members are const, and the C# compiler copies a const's value
 * into every assembly that uses it, so changing one means rebuilding those assemblies.
 * ConfigurationFileName, PropertyIgnore, DATE_PICKER_FILTER_ID and the HierarchyOriginType fields
 * are static fields instead: they are read at run time and, apart from the readonly list
 * reference, can be reassigned. The string tokens use three marker styles: double angle brackets
 * for system parameters, double square brackets for translations and double braces for global
 * variables.
 */
using System;
using System.Collections.Generic;

namespace Pellalix.Common
{
    public static class GlobalConstants
    {
        /// <summary>
        /// SystemColorIdOffset and SystemFolderOffset are separate constants that both hold 1000,
        /// so changing one leaves the other untouched.
        /// </summary>
        public const int SystemColorIdOffset = 1000;
        public const int SystemFolderOffset = 1000;
        public const string DefaultIgnoreCaptionString = "/";

        /// <summary>
        /// The alignment defaults are plain strings rather than enum values, so the compiler does
        /// not check the spelling of "Right" or "Center".
        /// </summary>
        public const string DefaultHorizontalAlignmentTCD = "Right";
        public const string DefaultHeaderHorizontalAlignmentTCD = "Center";

        public const bool DefaultIgnoreExcelFormattingTCD = true;
        public const bool DefaultExcludeFromExcelExportTCD = false;

        public const bool DefaultWrapTextTCD = false;
        public const bool DefaultVisibleOnWebTCD = true;
        public const bool DefaultVisibleOnTabletTCD = true;
        public const bool DefaultVisibleOnMobileTCD = true;

        public const int DefaultColumnSeperatorSizeTCD = 2;
        public const string DefaultColumnSeperatorColorTCD = "";


        /// <summary>
        /// DefaultLayoutSizeSize and DefaultLayoutSizeType form one default pair: a size of 1 with
        /// the Auto length type. DefaultLayoutSizeType can be const only because
        /// ReportGridLengthType is an enum.
        /// </summary>
        public const double DefaultLayoutSizeSize = 1;
        public const ReportGridLengthType DefaultLayoutSizeType = ReportGridLengthType.Auto;
        public const string DefaultPrintWidthTCD = "";
        public const string DefaultExcelWidthTCD = "";

        /// <summary>
        /// Uses the same double angle bracket form as the system parameter tokens below.
        /// </summary>
        public const string SQL_DATABASE_FROM_CONNECTION = "<<USE_CONNECTION_DATABASE>>";

        /// <summary>
        /// Each token is its field name without the SYSTEM_PARAMETER_ prefix, wrapped in &lt;&lt;
        /// and &gt;&gt;. SYSTEM_PARAMETER_TODAY breaks that pattern by using the mixed-case text
        /// "&lt;&lt;Today&gt;&gt;", so any case-sensitive match needs that exact casing.
        /// </summary>
        public const string SYSTEM_PARAMETER_USERNAME = "<<SELF>>";
        public const string SYSTEM_PARAMETER_USERNAME_FRIENDLY = "<<SELF_FRIENDLY>>";
        public const string SYSTEM_PARAMETER_TODAY = "<<Today>>";
        public const string SYSTEM_PARAMETER_FRAMEWORK_ROLES = "<<FRAMEWORK_ROLES>>";
        public const string SYSTEM_PARAMETER_CUBE_ROLE = "<<CUBE_ROLE>>";
        public const string SYSTEM_PARAMETER_ACTOR_UNIQUE_NAME = "<<ACTOR_UNIQUE_NAME>>";
        public const string SYSTEM_PARAMETER_ORG_UNIQUE_NAME = "<<ORG_UNIQUE_NAME>>";
        public const string SYSTEM_PARAMETER_ORG_UNIQUE_NAMES = "<<ORG_UNIQUE_NAMES>>";
        public const string SYSTEM_PARAMETER_USER_LANGUAGE = "<<USER_LANGUAGE>>";
        public const string SYSTEM_PARAMETER_ORDER_BY = "<<ORDER_BY>>";
        public const string SYSTEM_PARAMETER_ORDER_TYPE = "<<ORDER_TYPE>>";

        public const string SYSTEM_PARAMETER_SCANNED_BARCODE = "<<SCANNED_BARCODE>>";

        /// <summary>
        /// Each DP token keeps the DP_ prefix inside the brackets, so every token in this family
        /// starts with "&lt;&lt;DP_".
        /// </summary>
        public const string SYSTEM_PARAMETER_DP_DIMHIER = "<<DP_DIMHIER>>";
        public const string SYSTEM_PARAMETER_DP_DIMHIER_PP = "<<DP_DIMHIER_PP>>";
        public const string SYSTEM_PARAMETER_DP_USED_DATE_LEVEL = "<<DP_USED_DATE_LEVEL>>";

        /// <summary>
        /// Translation markers are two-character sequences on each side, giving text of the form
        /// "[[Total]]"; they share no start character with the &lt;&lt; and {{ markers.
        /// </summary>
        public const string TRANSLATION_STARTCHARACTERS = "[[";
        public const string TRANSLATION_ENDCHARACTERS = "]]";

        /// <summary>
        /// Global variable markers follow the same two-character pattern as the translation
        /// markers, using braces, giving text of the form "{{Name}}".
        /// </summary>
        public const string GLOBALVARIABLE_STARTCHARACTERS = "{{";
        public const string GLOBALVARIABLE_ENDCHARACTERS = "}}";


        /// <summary>
        /// Day and weekday tokens come in pairs: one for the member and one for its caption.
        /// </summary>
        public const string SYSTEM_PARAMETER_DP_SELECTED_MEMBER_DAY_CAPTION = "<<DP_SELECTED_MEMBER_DAY_CAPTION>>";
        public const string SYSTEM_PARAMETER_DP_SELECTED_MEMBER_DAY = "<<DP_SELECTED_MEMBER_DAY>>";
        public const string SYSTEM_PARAMETER_DP_SELECTED_MEMBER_WEEKDAY_CAPTION = "<<DP_SELECTED_MEMBER_WEEKDAY_CAPTION>>";
        public const string SYSTEM_PARAMETER_DP_SELECTED_MEMBER_WEEKDAY = "<<DP_SELECTED_MEMBER_WEEKDAY>>";
        public const string SYSTEM_PARAMETER_DP_LAST_SELECTED_MEMBER_DAY = "<<DP_LAST_SELECTED_MEMBER_DAY>>";
        public const string SYSTEM_PARAMETER_DP_LAST_SELECTED_MEMBER_WEEKDAY = "<<DP_LAST_SELECTED_MEMBER_WEEKDAY>>";

        /// <summary>
        /// The CP, PP, YTD, YTDLY, PTD and PTDLY groups each carry the same five suffixes:
        /// MEMBER_CAPTION, MEMBER, SET, MEMBER_START and MEMBER_END. The groups therefore stay
        /// parallel, and a token for any group can be built from the group name plus a suffix.
        /// </summary>
        public const string SYSTEM_PARAMETER_DP_CP_MEMBER_CAPTION = "<<DP_CP_MEMBER_CAPTION>>";
        public const string SYSTEM_PARAMETER_DP_CP_MEMBER = "<<DP_CP_MEMBER>>";
        public const string SYSTEM_PARAMETER_DP_CP_SET = "<<DP_CP_SET>>";
        public const string SYSTEM_PARAMETER_DP_CP_MEMBER_START = "<<DP_CP_MEMBER_START>>";
        public const string SYSTEM_PARAMETER_DP_CP_MEMBER_END = "<<DP_CP_MEMBER_END>>";

        public const string SYSTEM_PARAMETER_DP_PP_MEMBER_CAPTION = "<<DP_PP_MEMBER_CAPTION>>";
        public const string SYSTEM_PARAMETER_DP_PP_MEMBER = "<<DP_PP_MEMBER>>";
        public const string SYSTEM_PARAMETER_DP_PP_SET = "<<DP_PP_SET>>";
        public const string SYSTEM_PARAMETER_DP_PP_MEMBER_START = "<<DP_PP_MEMBER_START>>";
        public const string SYSTEM_PARAMETER_DP_PP_MEMBER_END = "<<DP_PP_MEMBER_END>>";

        public const string SYSTEM_PARAMETER_DP_YTD_MEMBER_CAPTION = "<<DP_YTD_MEMBER_CAPTION>>";
        public const string SYSTEM_PARAMETER_DP_YTD_MEMBER = "<<DP_YTD_MEMBER>>";
        public const string SYSTEM_PARAMETER_DP_YTD_SET = "<<DP_YTD_SET>>";
        public const string SYSTEM_PARAMETER_DP_YTD_MEMBER_START = "<<DP_YTD_MEMBER_START>>";
        public const string SYSTEM_PARAMETER_DP_YTD_MEMBER_END = "<<DP_YTD_MEMBER_END>>";

        public const string SYSTEM_PARAMETER_DP_YTDLY_MEMBER_CAPTION = "<<DP_YTDLY_MEMBER_CAPTION>>";
        public const string SYSTEM_PARAMETER_DP_YTDLY_MEMBER = "<<DP_YTDLY_MEMBER>>";
        public const string SYSTEM_PARAMETER_DP_YTDLY_SET = "<<DP_YTDLY_SET>>";
        public const string SYSTEM_PARAMETER_DP_YTDLY_MEMBER_START = "<<DP_YTDLY_MEMBER_START>>";
        public const string SYSTEM_PARAMETER_DP_YTDLY_MEMBER_END = "<<DP_YTDLY_MEMBER_END>>";

        public const string SYSTEM_PARAMETER_DP_PTD_MEMBER_CAPTION = "<<DP_PTD_MEMBER_CAPTION>>";
        public const string SYSTEM_PARAMETER_DP_PTD_MEMBER = "<<DP_PTD_MEMBER>>";
        public const string SYSTEM_PARAMETER_DP_PTD_SET = "<<DP_PTD_SET>>";
        public const string SYSTEM_PARAMETER_DP_PTD_MEMBER_START = "<<DP_PTD_MEMBER_START>>";
        public const string SYSTEM_PARAMETER_DP_PTD_MEMBER_END = "<<DP_PTD_MEMBER_END>>";

        public const string SYSTEM_PARAMETER_DP_PTDLY_MEMBER_CAPTION = "<<DP_PTDLY_MEMBER_CAPTION>>";
        public const string SYSTEM_PARAMETER_DP_PTDLY_MEMBER = "<<DP_PTDLY_MEMBER>>";
        public const string SYSTEM_PARAMETER_DP_PTDLY_SET = "<<DP_PTDLY_SET>>";
        public const string SYSTEM_PARAMETER_DP_PTDLY_MEMBER_START = "<<DP_PTDLY_MEMBER_START>>";
        public const string SYSTEM_PARAMETER_DP_PTDLY_MEMBER_END = "<<DP_PTDLY_MEMBER_END>>";

        /// <summary>
        /// Each SQL member token has an _ESCAPED twin whose text is the plain token with _ESCAPED
        /// added before the closing brackets.
        /// </summary>
        public const string SYSTEM_PARAMETER_DP_SQL_MEMBER = "<<DP_SQL_MEMBER>>";
        public const string SYSTEM_PARAMETER_DP_SQL_MEMBER_ESCAPED = "<<DP_SQL_MEMBER_ESCAPED>>";

        public const string SYSTEM_PARAMETER_DP_SQL_SELECTED_MEMBER = "<<DP_SQL_SELECTED_MEMBER>>";
        public const string SYSTEM_PARAMETER_DP_SQL_SELECTED_MEMBER_ESCAPED = "<<DP_SQL_SELECTED_MEMBER_ESCAPED>>";

        public const string SYSTEM_PARAMETER_DP_SHIFT_NEXT_MEMBER = "<<DP_SHIFT_NEXT_MEMBER>>";
        /// <summary>
        /// The field name drops MEMBER but the token text keeps it
        /// ("&lt;&lt;DP_SHIFT_NEXT_MEMBER_CAPTION&gt;&gt;"); the same holds for the other three
        /// shift caption fields. Search by the token text, not the field name.
        /// </summary>
        public const string SYSTEM_PARAMETER_DP_SHIFT_NEXT_CAPTION = "<<DP_SHIFT_NEXT_MEMBER_CAPTION>>";
        public const string SYSTEM_PARAMETER_DP_SHIFT_NEXT_LY_MEMBER = "<<DP_SHIFT_NEXT_LY_MEMBER>>";
        public const string SYSTEM_PARAMETER_DP_SHIFT_NEXT_LY_CAPTION = "<<DP_SHIFT_NEXT_LY_MEMBER_CAPTION>>";

        public const string SYSTEM_PARAMETER_DP_SHIFT_PREV_MEMBER = "<<DP_SHIFT_PREV_MEMBER>>";
        public const string SYSTEM_PARAMETER_DP_SHIFT_PREV_CAPTION = "<<DP_SHIFT_PREV_MEMBER_CAPTION>>";
        public const string SYSTEM_PARAMETER_DP_SHIFT_PREV_LY_MEMBER = "<<DP_SHIFT_PREV_LY_MEMBER>>";
        public const string SYSTEM_PARAMETER_DP_SHIFT_PREV_LY_CAPTION = "<<DP_SHIFT_PREV_LY_MEMBER_CAPTION>>";

        /// <summary>
        /// First-year and last-year tokens exist only for the CP and PP groups, not for the YTD or
        /// PTD groups.
        /// </summary>
        public const string SYSTEM_PARAMETER_DP_CP_FIRST_YEAR = "<<DP_CP_FIRST_YEAR>>";
        public const string SYSTEM_PARAMETER_DP_CP_LAST_YEAR = "<<DP_CP_LAST_YEAR>>";


        public const string SYSTEM_PARAMETER_DP_PP_FIRST_YEAR = "<<DP_PP_FIRST_YEAR>>";
        public const string SYSTEM_PARAMETER_DP_PP_LAST_YEAR = "<<DP_PP_LAST_YEAR>>";

        public const string SYSTEM_PARAMETER_DP_TODAY_DAY = "<<DP_TODAY_DAY>>";
        public const string SYSTEM_PARAMETER_DP_TODAY_WEEKDAY = "<<DP_TODAY_WEEKDAY>>";

        public const string SYSTEM_PARAMETER_SELECTED_ALTERNATIVE_AXIS_X = "<<SELECTED_ALTERNATIVE_AXIS_X>>";
        public const string SYSTEM_PARAMETER_SELECTED_ALTERNATIVE_AXIS_Y = "<<SELECTED_ALTERNATIVE_AXIS_Y>>";

        public const string SYSTEM_PARAMETER_COORDINATE_FILTER_X_UNIQUENAME = "<<COORDINATE_FILTER_X_UNIQUENAME>>";
        public const string SYSTEM_PARAMETER_COORDINATE_FILTER_Y_UNIQUENAME = "<<COORDINATE_FILTER_Y_UNIQUENAME>>";

        public const string SYSTEM_PARAMETER_COORDINATE_FILTER_X_CAPTION = "<<COORDINATE_FILTER_X_CAPTION>>";
        public const string SYSTEM_PARAMETER_COORDINATE_FILTER_Y_CAPTION = "<<COORDINATE_FILTER_Y_CAPTION>>";

        public const string SYSTEM_PARAMETER_COORDINATE_ORIGIN_VALUE = "<<COORDINATE_ORIGIN_VALUE>>";
        public const string SYSTEM_PARAMETER_COORDINATE_ORIGIN_FORMATTEDVALUE = "<<COORDINATE_ORIGIN_FORMATTEDVALUE>>";

        /// <summary>
        /// The EXECUTING_ACTOR and ACTOR_EXECUTING_ON groups each offer the same three forms:
        /// unique name, key and caption.
        /// </summary>
        public const string SYSTEM_PARAMETER_EXECUTING_ACTOR_UNIQUENAME = "<<EXECUTING_ACTOR_UNIQUENAME>>";
        public const string SYSTEM_PARAMETER_EXECUTING_ACTOR_KEY = "<<EXECUTING_ACTOR_KEY>>";
        public const string SYSTEM_PARAMETER_EXECUTING_ACTOR_CAPTION = "<<EXECUTING_ACTOR_CAPTION>>";

        public const string SYSTEM_PARAMETER_ACTOR_EXECUTING_ON_UNIQUENAME = "<<ACTOR_EXECUTING_ON_UNIQUENAME>>";
        public const string SYSTEM_PARAMETER_ACTOR_EXECUTING_ON_KEY = "<<ACTOR_EXECUTING_ON_KEY>>";
        public const string SYSTEM_PARAMETER_ACTOR_EXECUTING_ON_CAPTION = "<<ACTOR_EXECUTING_ON_CAPTION>>";

        public const string SYSTEM_PARAMETER_TASK_TAGS = "<<TASK_TAGS>>";

        /// <summary>
        /// The email parameters are numbered one to three, with one token per number.
        /// </summary>
        public const string SYSTEM_PARAMETER_EMAIL_PARAM_1 = "<<EMAIL_PARAM_1>>";
        public const string SYSTEM_PARAMETER_EMAIL_PARAM_2 = "<<EMAIL_PARAM_2>>";
        public const string SYSTEM_PARAMETER_EMAIL_PARAM_3 = "<<EMAIL_PARAM_3>>";
        public const string SYSTEM_PARAMETER_STORES_BEING_FOLLOWED = "<<STORES_BEING_FOLLOWED>>";

        public const string SYSTEM_PARAMETER_CONNECTION_STRING_CUSTOM_DATA = "<<CONNECTION_STRING_CUSTOM_DATA>>";

        public const string SYSTEM_PARAMETER_DEVICE_TYPE = "<<DEVICE_TYPE>>";

        /// <summary>
        /// This is a static field rather than a const, so its value is read at run time and can be
        /// reassigned before use, without rebuilding dependent assemblies.
        /// </summary>
        public static string ConfigurationFileName = "Pellalix.config";


        /// <summary>
        /// readonly fixes only the field's reference: the list itself can still be changed at run
        /// time with Add or Remove, and every reader sees the change. Entries are plain strings
        /// with no wildcard, so each one names exactly one property.
        /// </summary>
        public readonly static List<string> PropertyIgnore = new List<string>() { "IsDirty", "Status", "IsSelected", "PropertiesVisibility", "LayoutVisibility", "ContextFilterLinksVisibility", "IsExpanded", "AvailableHierarchyContextFilterLinks", "Item[]", "IsLoaded", "IsVisibleInPreview", "Layers", "PrintSpace", "QueriesUsing", "CalcMemberFolders", "NoLocalUpdate", "FirstInReportGroup", "LastInReportGroup" };

        /// <summary>
        /// These values are static fields, not consts, so they cannot appear as case labels in a
        /// switch statement, which requires constant values.
        /// </summary>
        public static class HierarchyOriginType
        {
            public static int UserDefined = 1;
            public static int Attribute = 2;
            public static int Internal = 4;
            /// <summary>
            /// The values are distinct integers but not separate bits: 3 equals 1 | 2, so a check
            /// must compare for equality rather than mask with &amp;.
            /// </summary>
            public static int ParentChildAttribute = 3;
        }

        /// <summary>
        /// This is a static, non-const field like ConfigurationFileName, so code that reads it sees
        /// any reassignment made at run time.
        /// </summary>
        public static string DATE_PICKER_FILTER_ID = "DATEPICKER";
    }
}
