/*
 * Supplies the catalogue of DatePicker placeholder tokens that the designer offers, and turns
 * tokens into query-engine Parameter objects. Members builds the full list of token descriptors on
 * every read. Each descriptor carries the bracketed token as its ID and Expression, a bracket-free
 * Name produced by RemoveTags, a description and a default expression. ConvertToParameter maps
 * either a descriptor or a bare token string into a Parameter tagged with the DatePicker source
 * type. GetDimHierParam produces the two hierarchy parameters whose captions match the
 * <<DP_DIMHIER>> and <<DP_DIMHIER_PP>> tokens embedded in many of those default expressions, so a
 * query that uses such a default also needs the matching hierarchy parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LannoRio.Pellalix.Designer.Common
{
    /// <summary>
    /// Holds no fields, so every member works only from its arguments and the literals written in
    /// its body.
    /// </summary>
    public static class DatePickerMemberHelper
    {
        #region Properties
        /// <summary>
        /// Returns a new list of 38 freshly constructed descriptors on each read. Callers may edit
        /// or reorder the result without affecting later reads, but two reads never hand back the
        /// same instances, so anything that keys on object identity must keep the list it got.
        /// </summary>
        public static List<DatePickerMember> Members
        {
            get
            {
                List<DatePickerMember> returnList = new List<DatePickerMember>();

                // Each descriptor keeps ID and Expression equal to the bracketed token, and Name
                // is that token with the brackets stripped, e.g. "<<DP_CP_MEMBER>>" becomes
                // "DP_CP_MEMBER". In the current-period group the default expression refers to the
                // <<DP_DIMHIER>> token, whose parameter GetDimHierParam(false) builds. Caption is
                // set only on the group's main member and is a separate _CAPTION token.
                DatePickerMember currentPeriodMember = new DatePickerMember() { ID = "<<DP_CP_MEMBER>>", Name = RemoveTags("<<DP_CP_MEMBER>>"), Expression = "<<DP_CP_MEMBER>>", Caption = "<<DP_CP_MEMBER_CAPTION>>", Description = "The selected current period member from the DatePicker.", DefaultMember = "<<DP_DIMHIER>>.currentmember" };
                // IsSet is assigned only on the six _SET entries (current, previous, YTD, PTD, YTD
                // last year and PTD last year); every other descriptor leaves it unassigned. The
                // _START and _END variants differ from the main member only in ID, Name,
                // Expression and description, sharing its default expression.
                DatePickerMember currentPeriodSet = new DatePickerMember() { ID = "<<DP_CP_SET>>", Name = RemoveTags("<<DP_CP_SET>>"), Expression = "<<DP_CP_SET>>", Description = "The  set of members from the selected current period member from the DatePicker.", DefaultMember = "<<DP_DIMHIER>>.currentmember", IsSet = true };
                DatePickerMember currentPeriodMemberStart = new DatePickerMember() { ID = "<<DP_CP_MEMBER_START>>", Name = RemoveTags("<<DP_CP_MEMBER_START>>"), Expression = "<<DP_CP_MEMBER_START>>", Description = "The first day of the selected current period member from the DatePicker.", DefaultMember = "<<DP_DIMHIER>>.currentmember" };
                DatePickerMember currentPeriodMemberEnd = new DatePickerMember() { ID = "<<DP_CP_MEMBER_END>>", Name = RemoveTags("<<DP_CP_MEMBER_END>>"), Expression = "<<DP_CP_MEMBER_END>>", Description = "The last day of the selected current period member from the DatePicker.", DefaultMember = "<<DP_DIMHIER>>.currentmember" };

                // The previous-period group refers to <<DP_DIMHIER_PP>> instead, matching the
                // parameter from GetDimHierParam(true), and appends .Lag(-12) to that hierarchy's
                // current member in all four of its default expressions.
                DatePickerMember previousPeriodMember = new DatePickerMember() { ID = "<<DP_PP_MEMBER>>", Name = RemoveTags("<<DP_PP_MEMBER>>"), Expression = "<<DP_PP_MEMBER>>", Caption = "<<DP_PP_MEMBER_CAPTION>>", Description = "The selected previous period member from the DatePicker.", DefaultMember = "<<DP_DIMHIER_PP>>.currentmember.Lag(-12)" };
                DatePickerMember previousPeriodSet = new DatePickerMember() { ID = "<<DP_PP_SET>>", Name = RemoveTags("<<DP_PP_SET>>"), Expression = "<<DP_PP_SET>>", Description = "The  set of members from the selected previous period member from the DatePicker.", DefaultMember = "<<DP_DIMHIER_PP>>.currentmember.Lag(-12)", IsSet = true };
                DatePickerMember previousPeriodMemberStart = new DatePickerMember() { ID = "<<DP_PP_MEMBER_START>>", Name = RemoveTags("<<DP_PP_MEMBER_START>>"), Expression = "<<DP_PP_MEMBER_START>>", Description = "The first day of the selected previous period member from the DatePicker.", DefaultMember = "<<DP_DIMHIER_PP>>.currentmember.Lag(-12)" };
                DatePickerMember previousPeriodMemberEnd = new DatePickerMember() { ID = "<<DP_PP_MEMBER_END>>", Name = RemoveTags("<<DP_PP_MEMBER_END>>"), Expression = "<<DP_PP_MEMBER_END>>", Description = "The last day of the selected previous period member from the DatePicker.", DefaultMember = "<<DP_DIMHIER_PP>>.currentmember.Lag(-12)" };

                // The YTD group wraps the <<DP_DIMHIER>> hierarchy's current member in YTD(...),
                // the same default for all four of its entries.
                DatePickerMember ytdMember = new DatePickerMember() { ID = "<<DP_YTD_MEMBER>>", Name = RemoveTags("<<DP_YTD_MEMBER>>"), Caption = "<<DP_YTD_MEMBER_CAPTION>>", Expression = "<<DP_YTD_MEMBER>>", Description = "The selected YTD member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER>>.currentmember)" };
                DatePickerMember ytdSet = new DatePickerMember() { ID = "<<DP_YTD_SET>>", Name = RemoveTags("<<DP_YTD_SET>>"), Expression = "<<DP_YTD_SET>>", Description = "The  set of members from the selected YTD member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER>>.currentmember)", IsSet = true };
                DatePickerMember ytdMemberStart = new DatePickerMember() { ID = "<<DP_YTD_MEMBER_START>>", Name = RemoveTags("<<DP_YTD_MEMBER_START>>"), Expression = "<<DP_YTD_MEMBER_START>>", Description = "The first day of the selected YTD member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER>>.currentmember)" };
                DatePickerMember ytdMemberEnd = new DatePickerMember() { ID = "<<DP_YTD_MEMBER_END>>", Name = RemoveTags("<<DP_YTD_MEMBER_END>>"), Expression = "<<DP_YTD_MEMBER_END>>", Description = "The last day of the selected YTD member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER>>.currentmember)" };

                // The PTD group carries the same YTD(...) default expression as the YTD group;
                // only the tokens and descriptions set the two groups apart.
                DatePickerMember ptdMember = new DatePickerMember() { ID = "<<DP_PTD_MEMBER>>", Name = RemoveTags("<<DP_PTD_MEMBER>>"), Caption = "<<DP_PTD_MEMBER_CAPTION>>", Expression = "<<DP_PTD_MEMBER>>", Description = "The selected PTD member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER>>.currentmember)" };
                DatePickerMember ptdSet = new DatePickerMember() { ID = "<<DP_PTD_SET>>", Name = RemoveTags("<<DP_PTD_SET>>"), Expression = "<<DP_PTD_SET>>", Description = "The  set of members from the selected PTD member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER>>.currentmember)", IsSet = true };
                DatePickerMember ptdMemberStart = new DatePickerMember() { ID = "<<DP_PTD_MEMBER_START>>", Name = RemoveTags("<<DP_PTD_MEMBER_START>>"), Expression = "<<DP_PTD_MEMBER_START>>", Description = "The first day of the selected previous PTD from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER>>.currentmember)" };
                DatePickerMember ptdMemberEnd = new DatePickerMember() { ID = "<<DP_PTD_MEMBER_END>>", Name = RemoveTags("<<DP_PTD_MEMBER_END>>"), Expression = "<<DP_PTD_MEMBER_END>>", Description = "The last day of the selected PTD member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER>>.currentmember)" };

                // The last-year YTD group, and the last-year PTD group after it, wrap the
                // <<DP_DIMHIER_PP>> hierarchy's current member in YTD(...), so they resolve
                // against the previous-period hierarchy parameter rather than the current one.
                DatePickerMember ytdLYMember = new DatePickerMember() { ID = "<<DP_YTDLY_MEMBER>>", Name = RemoveTags("<<DP_YTDLY_MEMBER>>"), Expression = "<<DP_YTDLY_MEMBER>>", Caption = "<<DP_YTDLY_MEMBER_CAPTION>>", Description = "The YTD last year member for the selected current period member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER_PP>>.currentmember)" };
                DatePickerMember ytdLYSet = new DatePickerMember() { ID = "<<DP_YTDLY_SET>>", Name = RemoveTags("<<DP_YTDLY_SET>>"), Expression = "<<DP_YTDLY_SET>>", Description = "The YTD last year set of members from the selected current period member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER_PP>>.currentmember)", IsSet = true };
                DatePickerMember ytdLYMemberStart = new DatePickerMember() { ID = "<<DP_YTDLY_MEMBER_START>>", Name = RemoveTags("<<DP_YTDLY_MEMBER_START>>"), Expression = "<<DP_YTDLY_MEMBER_START>>", Description = "The first day of the YTD last year for the selected current period member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER_PP>>.currentmember)" };
                DatePickerMember ytdLYMemberEnd = new DatePickerMember() { ID = "<<DP_YTDLY_MEMBER_END>>", Name = RemoveTags("<<DP_YTDLY_MEMBER_END>>"), Expression = "<<DP_YTDLY_MEMBER_END>>", Description = "The last day of the YTD last year for the selected current period member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER_PP>>.currentmember)" };


                DatePickerMember ptdLYMember = new DatePickerMember() { ID = "<<DP_PTDLY_MEMBER>>", Name = RemoveTags("<<DP_PTDLY_MEMBER>>"), Expression = "<<DP_PTDLY_MEMBER>>", Caption = "<<DP_PTDLY_MEMBER_CAPTION>>", Description = "The PTD last year member selected current period member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER_PP>>.currentmember)" };
                DatePickerMember ptdLYSet = new DatePickerMember() { ID = "<<DP_PTDLY_SET>>", Name = RemoveTags("<<DP_PTDLY_SET>>"), Expression = "<<DP_PTDLY_SET>>", Description = "The  PTD last year set of members from the selected current period member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER_PP>>.currentmember)", IsSet = true };
                DatePickerMember ptdLYMemberStart = new DatePickerMember() { ID = "<<DP_PTDLY_MEMBER_START>>", Name = RemoveTags("<<DP_PTDLY_MEMBER_START>>"), Expression = "<<DP_PTDLY_MEMBER_START>>", Description = "The first day of the PTD last year for the selected current period member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER_PP>>.currentmember)" };
                DatePickerMember ptdLYMemberEnd = new DatePickerMember() { ID = "<<DP_PTDLY_MEMBER_END>>", Name = RemoveTags("<<DP_PTDLY_MEMBER_END>>"), Expression = "<<DP_PTDLY_MEMBER_END>>", Description = "The last day of the PTD last year for the selected current period member from the DatePicker.", DefaultMember = "YTD(<<DP_DIMHIER_PP>>.currentmember)" };

                // The two SQL entries default to the literal "LIKE %" rather than a hierarchy
                // expression and neither has a Caption or IsSet.
                DatePickerMember currentSQLMember = new DatePickerMember() { ID = "<<DP_SQL_MEMBER>>", Name = RemoveTags("<<DP_SQL_MEMBER>>"), Expression = "<<DP_SQL_MEMBER>>", Description = "The SQL friendly set of the selected member in the datepicker.", DefaultMember = "LIKE %" };
                DatePickerMember currentSQLMemberEscaped = new DatePickerMember() { ID = "<<DP_SQL_MEMBER_ESCAPED>>", Name = RemoveTags("<<DP_SQL_MEMBER_ESCAPED>>"), Expression = "<<DP_SQL_MEMBER_ESCAPED>>", Description = "The escaped SQL friendly set of the selected member in the datepicker.", DefaultMember = "LIKE %" };

                // The selected day, weekday and SQL selected-member entries default to the current
                // member of the <<DP_DIMHIER>> hierarchy, like the current-period group.
                DatePickerMember selectedMemberDay = new DatePickerMember() { ID = "<<DP_SELECTED_MEMBER_DAY>>", Name = RemoveTags("<<DP_SELECTED_MEMBER_DAY>>"), Expression = "<<DP_SELECTED_MEMBER_DAY>>", Caption = "<<DP_SELECTED_MEMBER_DAY_CAPTION>>", Description = "The selected member in the datepicker.", DefaultMember = "<<DP_DIMHIER>>.currentmember" };
                DatePickerMember selectedMemberWeekday = new DatePickerMember() { ID = "<<DP_SELECTED_MEMBER_WEEKDAY>>", Name = RemoveTags("<<DP_SELECTED_MEMBER_WEEKDAY>>"), Expression = "<<DP_SELECTED_MEMBER_WEEKDAY>>", Description = "The selected weekday member in the datepicker.", DefaultMember = "<<DP_DIMHIER>>.currentmember" };

                DatePickerMember selectedMemberSQL = new DatePickerMember() { ID = "<<DP_SQL_SELECTED_MEMBER>>", Name = RemoveTags("<<DP_SQL_SELECTED_MEMBER>>"), Expression = "<<DP_SQL_SELECTED_MEMBER>>", Caption = "<<DP_SELECTED_MEMBER_WEEKDAY_CAPTION>>", Description = "The selected SQL member in the datepicker.", DefaultMember = "<<DP_DIMHIER>>.currentmember" };

                // This entry and the last-selected, shift and today entries below default to
                // string.Empty, so a Parameter converted from any of them gets an empty
                // DefaultValue.
                DatePickerMember dateLevelUsed = new DatePickerMember() { ID = "<<DP_USED_DATE_LEVEL>>", Name = RemoveTags("<<DP_USED_DATE_LEVEL>>"), Expression = "<<DP_USED_DATE_LEVEL>>", Description = "The selected DateLevel in the datepicker.", DefaultMember = string.Empty };

                DatePickerMember lastselectedMemberDay = new DatePickerMember() { ID = "<<DP_LAST_SELECTED_MEMBER_DAY>>", Name = RemoveTags("<<DP_LAST_SELECTED_MEMBER_DAY>>"), Expression = "<<DP_LAST_SELECTED_MEMBER_DAY>>", Description = "The last selected member in the datepicker.", DefaultMember = string.Empty };
                DatePickerMember lastselectedMemberWeekday = new DatePickerMember() { ID = "<<DP_LAST_SELECTED_MEMBER_WEEKDAY>>", Name = RemoveTags("<<DP_LAST_SELECTED_MEMBER_WEEKDAY>>"), Expression = "<<DP_LAST_SELECTED_MEMBER_WEEKDAY>>", Description = "The last selected weekday member in the datepicker.", DefaultMember = string.Empty };

                // Shift and today entries use the bare token itself as Caption, unlike the earlier
                // groups whose captions are separate _CAPTION tokens.
                DatePickerMember shiftNextMember = new DatePickerMember() { ID = "<<DP_SHIFT_NEXT_MEMBER>>", Name = RemoveTags("<<DP_SHIFT_NEXT_MEMBER>>"), Caption = "<<DP_SHIFT_NEXT_MEMBER>>", Expression = "<<DP_SHIFT_NEXT_MEMBER>>", Description = "The next periode member.", DefaultMember = string.Empty };
                DatePickerMember shiftNextLyMember = new DatePickerMember() { ID = "<<DP_SHIFT_NEXT_LY_MEMBER>>", Name = RemoveTags("<<DP_SHIFT_NEXT_LY_MEMBER>>"), Caption = "<<DP_SHIFT_NEXT_LY_MEMBER>>", Expression = "<<DP_SHIFT_NEXT_LY_MEMBER>>", Description = "The next periode last year member.", DefaultMember = string.Empty };
                DatePickerMember shiftPrevMember = new DatePickerMember() { ID = "<<DP_SHIFT_PREV_MEMBER>>", Name = RemoveTags("<<DP_SHIFT_PREV_MEMBER>>"), Caption = "<<DP_SHIFT_PREV_MEMBER>>", Expression = "<<DP_SHIFT_PREV_MEMBER>>", Description = "The previous periode member.", DefaultMember = string.Empty };
                DatePickerMember shiftPrevLyMember = new DatePickerMember() { ID = "<<DP_SHIFT_PREV_LY_MEMBER>>", Name = RemoveTags("<<DP_SHIFT_PREV_LY_MEMBER>>"), Caption = "<<DP_SHIFT_PREV_LY_MEMBER>>", Expression = "<<DP_SHIFT_PREV_LY_MEMBER>>", Description = "The previous periode last year member.", DefaultMember = string.Empty };

                DatePickerMember todayDay = new DatePickerMember() { ID = "<<DP_TODAY_DAY>>", Name = RemoveTags("<<DP_TODAY_DAY>>"), Caption = "<<DP_TODAY_DAY>>", Expression = "<<DP_TODAY_DAY>>", Description = "The actual (current) day regardless of what is selected in the DatePicker.", DefaultMember = string.Empty };
                DatePickerMember todayWeekDay = new DatePickerMember() { ID = "<<DP_TODAY_WEEKDAY>>", Name = RemoveTags("<<DP_TODAY_WEEKDAY>>"), Caption = "<<DP_TODAY_WEEKDAY>>", Expression = "<<DP_TODAY_WEEKDAY>>", Description = "The actual (current) weekday regardless of what is selected in the DatePicker.", DefaultMember = string.Empty };

                // The order added here differs from the construction order above: the selected and
                // last-selected day and weekday entries follow the previous-period group, and the
                // SQL selected-member entry comes after the two SQL entries. Anything bound to
                // this list shows entries in this order.
                returnList.Add(currentPeriodMember);
                returnList.Add(currentPeriodSet);
                returnList.Add(currentPeriodMemberStart);
                returnList.Add(currentPeriodMemberEnd);

                returnList.Add(previousPeriodMember);
                returnList.Add(previousPeriodSet);
                returnList.Add(previousPeriodMemberStart);
                returnList.Add(previousPeriodMemberEnd);

                returnList.Add(selectedMemberDay);
                returnList.Add(selectedMemberWeekday);
                returnList.Add(lastselectedMemberDay);
                returnList.Add(lastselectedMemberWeekday);

                returnList.Add(ytdMember);
                returnList.Add(ytdSet);
                returnList.Add(ytdMemberStart);
                returnList.Add(ytdMemberEnd);

                returnList.Add(ptdMember);
                returnList.Add(ptdSet);
                returnList.Add(ptdMemberStart);
                returnList.Add(ptdMemberEnd);

                returnList.Add(ytdLYMember);
                returnList.Add(ytdLYSet);
                returnList.Add(ytdLYMemberStart);
                returnList.Add(ytdLYMemberEnd);

                returnList.Add(ptdLYMember);
                returnList.Add(ptdLYSet);
                returnList.Add(ptdLYMemberStart);
                returnList.Add(ptdLYMemberEnd);

                returnList.Add(currentSQLMember);
                returnList.Add(currentSQLMemberEscaped);

                returnList.Add(selectedMemberSQL);

                returnList.Add(dateLevelUsed);

                // The four shift entries and the two today entries close the list.
                returnList.Add(shiftNextMember);
                returnList.Add(shiftNextLyMember);
                returnList.Add(shiftPrevMember);
                returnList.Add(shiftPrevLyMember);

                returnList.Add(todayDay);
                returnList.Add(todayWeekDay);

                return returnList;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Deletes every occurrence of "&lt;&lt;" and "&gt;&gt;" anywhere in the string, not just
        /// at its ends, e.g. "&lt;&lt;DP_YTD_SET&gt;&gt;" yields "DP_YTD_SET". A string without
        /// brackets comes back unchanged, and a null argument throws NullReferenceException because
        /// Replace is called on it.
        /// </summary>
        private static string RemoveTags(string member)
        {
            return member.Replace("<<", string.Empty).Replace(">>", string.Empty);
        }

        /// <summary>
        /// Copies the bracket-free Name into Caption, plus DefaultMember into DefaultValue and the
        /// description. The descriptor's ID, Expression, Caption and IsSet are not carried over, so
        /// the resulting Parameter cannot tell a set token from a member token. A null member
        /// throws on the first property read.
        /// </summary>
        public static LannoRio.Pellalix.Engine.Query.Definition.Parameter ConvertToParameter(DatePickerMember member)
        {
            LannoRio.Pellalix.Engine.Query.Definition.Parameter returnparameter = new LannoRio.Pellalix.Engine.Query.Definition.Parameter();
            returnparameter.Caption = member.Name;
            returnparameter.DefaultValue = member.DefaultMember;
            returnparameter.Description = member.Description;
            // Every Parameter built by this class gets this same ImageKey and the DatePicker
            // source type.
            returnparameter.ImageKey = "QueryProperties";
            returnparameter.SourceType = Engine.Query.Definition.ElementSourceType.DatePicker;
            return returnparameter;
        }

        /// <summary>
        /// Unlike the descriptor overload, Caption keeps the raw token with its brackets and only
        /// the stripped form goes into Description, while DefaultValue is left unassigned. For
        /// example "&lt;&lt;DP_TODAY_DAY&gt;&gt;" gives Caption "&lt;&lt;DP_TODAY_DAY&gt;&gt;" and
        /// Description "DP_TODAY_DAY".
        /// </summary>
        public static LannoRio.Pellalix.Engine.Query.Definition.Parameter ConvertToParameter(string member)
        {
            LannoRio.Pellalix.Engine.Query.Definition.Parameter returnparameter = new LannoRio.Pellalix.Engine.Query.Definition.Parameter();
            returnparameter.Caption = member;
            returnparameter.Description = RemoveTags(member);
            returnparameter.ImageKey = "QueryProperties";
            returnparameter.SourceType = Engine.Query.Definition.ElementSourceType.DatePicker;
            return returnparameter;
        }

        /// <summary>
        /// Builds a new Parameter for one of the hierarchy tokens that the Members default
        /// expressions refer to. Passing true gives the &lt;&lt;DP_DIMHIER_PP&gt;&gt; one used by
        /// the previous-period and last-year entries; false gives the &lt;&lt;DP_DIMHIER&gt;&gt;
        /// one used by the current-period, YTD, PTD and selected entries. Each call returns a
        /// separate instance.
        /// </summary>
        public static LannoRio.Pellalix.Engine.Query.Definition.Parameter GetDimHierParam(bool isPreviousPeriod)
        {
            LannoRio.Pellalix.Engine.Query.Definition.Parameter returnpParam;
            if (isPreviousPeriod)
            {
                returnpParam = new LannoRio.Pellalix.Engine.Query.Definition.Parameter();
                returnpParam.Caption = "<<DP_DIMHIER_PP>>";
                // Both branches share this default hierarchy and the description; only Caption
                // differs between the two parameters.
                returnpParam.DefaultValue = "[Time].[YMD]";
                returnpParam.Description = "The dimension and hierarchy of the selected member in the DatePicker";
                returnpParam.ImageKey = "QueryProperties";
                returnpParam.SourceType = Engine.Query.Definition.ElementSourceType.DatePicker;
                return returnpParam;
            }
            else
            {
                returnpParam = new LannoRio.Pellalix.Engine.Query.Definition.Parameter();
                returnpParam.Caption = "<<DP_DIMHIER>>";
                returnpParam.DefaultValue = "[Time].[YMD]";
                returnpParam.Description = "The dimension and hierarchy of the selected member in the DatePicker";
                returnpParam.ImageKey = "QueryProperties";
                returnpParam.SourceType = Engine.Query.Definition.ElementSourceType.DatePicker;
                return returnpParam;
            }
        }
        #endregion
    }
}
