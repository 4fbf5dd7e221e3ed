/*
 * Models an applied date filter and turns its per-period tuples into MDX member and set text, SQL
 * date clauses and DAX filters. Each period (current, previous, to-date, last-year and shifted)
 * has its own tuple. Its Member and Set properties are built on start and end strings parsed from
 * the tuple's first element and cached in fields. With ConciderRunningTotals set, RunningTotals
 * entries replace the CP, PP, YTD, YTDLY, PTD and PTDLY results, and BeforeRunningTotals can
 * replace the text some bounds are parsed from. DAX ranges take their dates from PivotalDates.
 * Replacing a tuple or list does not clear cached bounds, so tuples and lists must be set before
 * any bound is read.
 */
namespace LannoRio.Pellalix.Engine.Query.State
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml.Serialization;
    using global::Pellalix.Common;
    using global::Pellalix.Common.Olap;

    /// <summary>
    /// Extends AppliedFilterItem. The inherited Tuple is hidden by a new property below, and
    /// TupleCP's setter writes the same object into base.Tuple, which is what links the CP period
    /// to the base class.
    /// </summary>
    public class DatePickerAppliedFilterItem : AppliedFilterItem
    { 
        /// <summary>
        /// TREATAS template for one or more key values. ResolveDaxFilterExpression replaces the
        /// placeholders in this order: the table name inside the single quotes, then the column
        /// inside the square brackets, then the comma-joined values inside the braces.
        /// </summary>
        private const string DAX_SINGLE_TEMPLATE = @"TREATAS ({<<DATE_VALUE>>}, '<<DIMENSION_UNIQUE_NAME>>'[<<LEAF_ATTRIBUTE_HIERARCHY_NAME>>])";
        private const string DAX_RANGE_TEMPLATE_old = @"CALCULATETABLE('<<DIMENSION_UNIQUE_NAME>>', '<<DIMENSION_UNIQUE_NAME>>'[<<LEAF_ATTRIBUTE_HIERARCHY_NAME>>] >= <<START_DATE_VALUE>> && '<<DIMENSION_UNIQUE_NAME>>'[<<LEAF_ATTRIBUTE_HIERARCHY_NAME>>] <= <<END_DATE_VALUE>>)";
        /// <summary>
        /// DATESBETWEEN template over the date table and column, with each end built by DATE(year,
        /// month, day). ResolveDaxFilterExpression fills the six numeric placeholders from a
        /// pivotal date's Start and End.
        /// </summary>
        private const string DAX_RANGE_TEMPLATE = @"DATESBETWEEN('<<DATE_TABLE>>'[<<DATE_COLUMN>>], DATE (<<FROM_YEAR>>, <<FROM_MONTH>>, <<FROM_DAY>>), DATE (<<TO_YEAR>>, <<TO_MONTH>>, <<TO_DAY>>))";

        /// <summary>
        /// Table used by DAX filters after EnsureNoSquareBrackets is applied. An empty value makes
        /// ResolveDaxFilterExpression fall back to the CP tuple's dimension, whichever period is
        /// being resolved.
        /// </summary>
        public string DaxDateTableName 
        {
            get { return _daxDateTableName; }
            set { _daxDateTableName = value; }
        }
        /// <summary>
        /// Column used by DAX filters after EnsureNoSingleQuotes is applied. An empty value falls
        /// back to "Date Short", and on the TREATAS path the element's LevelAttributeHierarchyName
        /// takes precedence over both.
        /// </summary>
        public string DaxDateTableColumnName
        {
            get { return _daxDateTableColumnName; }
            set { _daxDateTableColumnName = value; }
        }
        private string _daxDateTableName = string.Empty;
        private string _daxDateTableColumnName = string.Empty;
        
        /// <summary>
        /// Each start and end field below caches the matching bound property. An empty string means
        /// not yet computed, so a bound whose parsed text is empty is parsed again on every read. A
        /// non-empty value assigned through a setter is kept instead of the tuple's text.
        /// </summary>
        private string _cp_member_start = string.Empty;
        private string _cp_member_end = string.Empty;
        private string _pp_member_start = string.Empty;
        private string _pp_member_end = string.Empty;
        private string _ytd_member_start = string.Empty;
        private string _ytd_member_end = string.Empty;
        private string _ytdly_member_start = string.Empty;
        private string _ytdly_member_end = string.Empty;
        private string _ptd_member_start = string.Empty;
        private string _ptd_member_end = string.Empty;
        private string _ptdly_member_start = string.Empty;
        private string _ptdly_member_end = string.Empty;
        /// <summary>
        /// When non-empty, this raw text becomes the IN (...) list in SqlMemberName and takes the
        /// place of the BETWEEN clause.
        /// </summary>
        private string _sqlAllDates = "";
        private string _shift_next_member_start = string.Empty;
        private string _shift_next_member_end = string.Empty;
        private string _shift_next_ly_member_start = string.Empty;
        private string _shift_next_ly_member_end = string.Empty;
        private string _shift_prev_member_start = string.Empty;
        private string _shift_prev_member_end = string.Empty;
        private string _shift_prev_ly_member_start = string.Empty;
        private string _shift_prev_ly_member_end = string.Empty;

        /// <summary>
        /// Tuple fields can be null, from construction or from a null set, but each property getter
        /// replaces a null field with an empty Tuple. The properties therefore never return null,
        /// although they can return a tuple with no elements.
        /// </summary>
        private Tuple _tupleSELECTEDDay;
        private Tuple _tupleSELECTEDWeekDay;

        private Tuple _tupleLastSELECTEDDay;
        private Tuple _tupleLastSELECTEDWeekDay;

        private Tuple _tupleTodayDay;
        private Tuple _tupleTodayWeekDay;

        /// <summary>
        /// The CP tuple drives CP_Member, CP_Set, IsRange and the CP DAX filter, and its dimension
        /// supplies the DAX table name when none is configured. The other period tuples do not
        /// affect the base class.
        /// </summary>
        private Tuple _tupleCP;
        private Tuple _tuplePP;
        private Tuple _tupleYTD;
        private Tuple _tupleYTDLY;
        private Tuple _tuplePTD;
        private Tuple _tuplePTDLY;


        private Tuple _tupleSHIFT_NEXT;
        private Tuple _tupleSHIFT_NEXT_LY;
        private Tuple _tupleSHIFT_PREV;
        private Tuple _tupleSHIFT_PREV_LY;
        
        private DateFormat _dateFormat;
        private DateLevel _dateLevel;

        /// <summary>
        /// Null means IsRange has not been computed yet. Only the IsRange getter assigns it, so
        /// once computed it keeps that value for the life of the object.
        /// </summary>
        private bool? _isRange;
        /// <summary>
        /// Read here by SqlMemberSELECTEDName, which calls .Value on it and so needs it to be set.
        /// </summary>
        private DateTime? _selectedDate;
        /// <summary>
        /// SqlMemberName needs both SQL bounds to produce a BETWEEN clause. If either is null and
        /// SqlAllDates is empty, the clause is an empty string.
        /// </summary>
        private DateTime? _sqlStartDate;
        private DateTime? _sqlEndDate;
        /// <summary>
        /// Per-period expressions matched by DateElement keys "cp", "pp", "ytd" and "ytdly". A
        /// match replaces the tuple text that the CP, PP, YTD and YTDLY bounds are parsed from.
        /// YTD_Set also switches to the tuple's UniqueName when this list has any entry at all.
        /// </summary>
        private List<DateElementExpression> _beforeRunningTotal = new List<DateElementExpression>();
        /// <summary>
        /// Per-period expressions read through TryGetRunningTotal. They are consulted only while
        /// ConciderRunningTotals is set, and they never affect the shift periods.
        /// </summary>
        private List<DateElementExpression> _runningTotal = new List<DateElementExpression>();
        /// <summary>
        /// Named date ranges. ResolveDaxFilterExpression finds one by name, ignoring case, and
        /// reads its Start and End as the DATESBETWEEN bounds.
        /// </summary>
        private List<PivotalDate> _pivotalDates = new List<PivotalDate>();
        private DateTime? _firstCPDate;
        private DateTime? _lastCPDate;
        private DateTime? _firstPPDate;
        private DateTime? _lastPPDate;

        /// <summary>
        /// Serialized under the element name "Tuple" and hides the base property. While
        /// ConciderRunningTotals is set, the getter returns a clone, so edits made through the
        /// returned object do not reach the stored tuple.
        /// </summary>
        [XmlElement("Tuple")]
        public new Tuple Tuple
        {
            get
            {
                // When running totals are on, a clone is returned with its first element renamed
                // to the "cp" running total. The stored base tuple is never changed.
                var tuple = base.Tuple;
                // Running totals affect only this getter. The setter below always stores the tuple
                // it is given.
                if (ConciderRunningTotals)
                {
                    var cloned = tuple.Clone();
                    // An exact, case-sensitive lookup of the "cp" key in RunningTotals. It returns
                    // null when there is no entry with a non-empty expression.
                    var runningTotal = TryGetRunningTotal("cp");
                    if (!string.IsNullOrEmpty(runningTotal))
                    {
                        // When there is no "cp" running total, the clone is returned unchanged.
                        cloned.Elements[0].UniqueName = runningTotal;
                    }
                    return cloned;
                }
                return tuple;
            }
            set
            {
                // Only the base tuple is replaced. _tupleCP is left unchanged, so after this set
                // TupleCP and Tuple can refer to different objects, and the CP bounds keep
                // whatever they had cached.
                if (base.Tuple != value)
                {
                    base.Tuple = value;
                }
            }
        }

        /// <summary>
        /// Read by SELECTEDDAY_Member and SELECTEDDAY_Member_Caption, which both use only the first
        /// element.
        /// </summary>
        [XmlElement("TupleSELECTEDDay")]
        public Tuple TupleSELECTEDDay
        {
            // Creates an empty tuple on first read, so callers never get null here. Callers must
            // still check Elements.Count before indexing.
            get
            {
                if (_tupleSELECTEDDay == null)
                {
                    _tupleSELECTEDDay = new Tuple();
                }

                return _tupleSELECTEDDay;
            }
            set
            {
                if (_tupleSELECTEDDay != value)
                {
                    _tupleSELECTEDDay = value;
                }
            }
        }

        /// <summary>
        /// Read by the SELECTEDWEEKDAY members. As with the day tuple, only its first element is
        /// used, and an empty tuple gives empty strings.
        /// </summary>
        [XmlElement("TupleSELECTEDWeekDay")]
        public Tuple TupleSELECTEDWeekDay
        {
            get
            {
                if (_tupleSELECTEDWeekDay == null)
                {
                    _tupleSELECTEDWeekDay = new Tuple();
                }

                return _tupleSELECTEDWeekDay;
            }
            set
            {
                if (_tupleSELECTEDWeekDay != value)
                {
                    _tupleSELECTEDWeekDay = value;
                }
            }
        }

        /// <summary>
        /// Read here by LastSELECTEDDAY_Member, which returns the first element's Expression, or an
        /// empty string when there are no elements.
        /// </summary>
        [XmlElement("TupleLastSELECTEDDay")]
        public Tuple TupleLastSELECTEDDay
        {
            get
            {
                if (_tupleLastSELECTEDDay == null)
                {
                    _tupleLastSELECTEDDay = new Tuple();
                }

                return _tupleLastSELECTEDDay;
            }
            set
            {
                if (_tupleLastSELECTEDDay != value)
                {
                    _tupleLastSELECTEDDay = value;
                }
            }
        }

        /// <summary>
        /// Read here by LastSELECTEDWEEKDAY_Member. Creating it on first read keeps that getter
        /// from seeing null.
        /// </summary>
        [XmlElement("TupleLastSELECTEDWeekDay")]
        public Tuple TupleLastSELECTEDWeekDay
        {
            get
            {
                if (_tupleLastSELECTEDWeekDay == null)
                {
                    _tupleLastSELECTEDWeekDay = new Tuple();
                }

                return _tupleLastSELECTEDWeekDay;
            }
            set
            {
                if (_tupleLastSELECTEDWeekDay != value)
                {
                    _tupleLastSELECTEDWeekDay = value;
                }
            }
        }
        
        /// <summary>
        /// Read here by Today_Day_Member. It is created empty on first read like the other period
        /// tuples.
        /// </summary>
        [XmlElement("TupleTodayDay")]
        public Tuple TupleTodayDay
        {
            get
            {
                if (_tupleTodayDay == null)
                {
                    _tupleTodayDay = new Tuple();
                }

                return _tupleTodayDay;
            }
            set
            {
                if (_tupleTodayDay != value)
                {
                    _tupleTodayDay = value;
                }
            }
        }

        /// <summary>
        /// Read here by Today_WeekDay_Member. It is created empty on first read like the other
        /// period tuples.
        /// </summary>
        [XmlElement("TupleTodayWeekDay")]
        public Tuple TupleTodayWeekDay
        {
            get
            {
                if (_tupleTodayWeekDay == null)
                {
                    _tupleTodayWeekDay = new Tuple();
                }

                return _tupleTodayWeekDay;
            }
            set
            {
                if (_tupleTodayWeekDay != value)
                {
                    _tupleTodayWeekDay = value;
                }
            }
        }

        /// <summary>
        /// Feeds CP_Member_Start and CP_Member_End through its first element, and CP_Set through
        /// its tuple-level Expression. It also supplies the fallback DAX table name for every
        /// period.
        /// </summary>
        [XmlElement("TupleCP")]
        public Tuple TupleCP
        {
            get
            {
                if (_tupleCP == null)
                {
                    _tupleCP = new Tuple();
                }

                return _tupleCP;
            }
            set
            {
                if (_tupleCP != value)
                {
                    // The CP start and end caches are not reset here. Bounds read before this set
                    // keep the values parsed from the previous tuple until they are assigned
                    // empty.
                    _tupleCP = value;
                    // Keeps the inherited Tuple in step with CP, so the Tuple getter and TupleCP
                    // refer to the same object after a set.
                    base.Tuple = _tupleCP;
                }
            }
        }
        
        /// <summary>
        /// Feeds PP_Member, PP_Set, PP_Member_Dax and DaxFilterExpressionPP. Its setter changes
        /// neither the base tuple nor the PP bound caches.
        /// </summary>
        [XmlElement("TuplePP")]
        public Tuple TuplePP
        {
            get
            {
                if (_tuplePP == null)
                {
                    _tuplePP = new Tuple();
                }

                return _tuplePP;
            }
            set
            {
                if (_tuplePP != value)
                {
                    _tuplePP = value;
                }
            }
        }
        
        /// <summary>
        /// YTD_Set reads the tuple-level UniqueName whenever BeforeRunningTotals has entries.
        /// Otherwise the YTD bounds are parsed from its first element.
        /// </summary>
        [XmlElement("TupleYTD")]
        public Tuple TupleYTD
        {
            get
            {
                if (_tupleYTD == null)
                {
                    _tupleYTD = new Tuple();
                }

                return _tupleYTD;
            }
            set
            {
                if (_tupleYTD != value)
                {
                    _tupleYTD = value;
                }
            }
        }
        
        /// <summary>
        /// Last-year counterpart of TupleYTD. YTDLY_Set has no BeforeRunningTotals branch, so the
        /// set always comes from the parsed bounds or from a running total.
        /// </summary>
        [XmlElement("TupleYTDLY")]
        public Tuple TupleYTDLY
        {
            get
            {
                if (_tupleYTDLY == null)
                {
                    _tupleYTDLY = new Tuple();
                }

                return _tupleYTDLY;
            }
            set
            {
                if (_tupleYTDLY != value)
                {
                    _tupleYTDLY = value;
                }
            }
        }
        
        /// <summary>
        /// PTD tuple. PTD bounds are parsed from its first element only and ignore
        /// BeforeRunningTotals.
        /// </summary>
        [XmlElement("TuplePTD")]
        public Tuple TuplePTD
        {
            get
            {
                if (_tuplePTD == null)
                {
                    _tuplePTD = new Tuple();
                }

                return _tuplePTD;
            }
            set
            {
                if (_tuplePTD != value)
                {
                    _tuplePTD = value;
                }
            }
        }
        
        /// <summary>
        /// PTDLY tuple, parsed in the same way as TuplePTD with no BeforeRunningTotals lookup.
        /// </summary>
        [XmlElement("TuplePTDLY")]
        public Tuple TuplePTDLY
        {
            get
            {
                if (_tuplePTDLY == null)
                {
                    _tuplePTDLY = new Tuple();
                }

                return _tuplePTDLY;
            }
            set
            {
                if (_tuplePTDLY != value)
                {
                    _tuplePTDLY = value;
                }
            }
        }

        /// <summary>
        /// Shift tuples may stay empty. Their caption, bound and Dax getters check Elements.Count
        /// and return empty strings instead of throwing.
        /// </summary>
        [XmlElement("TupleSHIFT_NEXT")]
        public Tuple TupleSHIFT_NEXT
        {
            get
            {
                if (_tupleSHIFT_NEXT == null)
                {
                    _tupleSHIFT_NEXT = new Tuple();
                }

                return _tupleSHIFT_NEXT;
            }
            set
            {
                if (_tupleSHIFT_NEXT != value)
                {
                    _tupleSHIFT_NEXT = value;
                }
            }
        }
        
        /// <summary>
        /// Last-year next shift. Its getters check Elements.Count in the same way as
        /// TupleSHIFT_NEXT.
        /// </summary>
        [XmlElement("TupleSHIFT_NEXT_LY")]
        public Tuple TupleSHIFT_NEXT_LY
        {
            get
            {
                if (_tupleSHIFT_NEXT_LY == null)
                {
                    _tupleSHIFT_NEXT_LY = new Tuple();
                }

                return _tupleSHIFT_NEXT_LY;
            }
            set
            {
                if (_tupleSHIFT_NEXT_LY != value)
                {
                    _tupleSHIFT_NEXT_LY = value;
                }
            }
        }

        /// <summary>
        /// Previous shift tuple. An empty one gives empty caption, member and Dax text.
        /// </summary>
        [XmlElement("TupleSHIFT_PREV")]
        public Tuple TupleSHIFT_PREV
        {
            get
            {
                if (_tupleSHIFT_PREV == null)
                {
                    _tupleSHIFT_PREV = new Tuple();
                }

                return _tupleSHIFT_PREV;
            }
            set
            {
                if (_tupleSHIFT_PREV != value)
                {
                    _tupleSHIFT_PREV = value;
                }
            }
        }
        
        /// <summary>
        /// Last-year previous shift. An empty one gives empty caption, member and Dax text.
        /// </summary>
        [XmlElement("TupleSHIFT_PREV_LY")]
        public Tuple TupleSHIFT_PREV_LY
        {
            get
            {
                if (_tupleSHIFT_PREV_LY == null)
                {
                    _tupleSHIFT_PREV_LY = new Tuple();
                }

                return _tupleSHIFT_PREV_LY;
            }
            set
            {
                if (_tupleSHIFT_PREV_LY != value)
                {
                    _tupleSHIFT_PREV_LY = value;
                }
            }
        }

        public DateFormat DateFormat
        {
            get
            {
                return _dateFormat;
            }
            set
            {
                if (_dateFormat != value)
                {
                    _dateFormat = value;
                }
            }
        }
        
        public DateLevel DateLevel
        {
            get
            {
                return _dateLevel;
            }
            set
            {
                if (_dateLevel != value)
                {
                    _dateLevel = value;
                }
            }
        }

        /// <summary>
        /// CP_Member is tested here, so a "cp" running total containing ':' also meets the second
        /// condition when ConciderRunningTotals is set and the parsed start and end differ.
        /// </summary>
        public bool IsRange
        {
            get
            {
                if (!_isRange.HasValue)
                {
                    // The value is computed once from CP and cached. Later changes to TupleCP or
                    // the CP start and end do not change it. A comma list with different ends does
                    // not count as a range because it has no ':'.
                    if (CP_Member_Start != CP_Member_End && CP_Member.Contains(":"))
                    {
                        _isRange = true;
                    }
                    else
                    {
                        _isRange = false;
                    }
                }

                return _isRange.Value;
            }
        }

        /// <summary>
        /// TupleSELECTEDDay never yields null because its getter creates an empty tuple. The Count
        /// check therefore decides between the caption and an empty string.
        /// </summary>
        public string SELECTEDDAY_Member_Caption
        {
            get
            {
                if (TupleSELECTEDDay != null && TupleSELECTEDDay.Elements.Count > 0)
                {
                    return TupleSELECTEDDay.Elements[0].Caption;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Returns the first element's Expression as it is. No range parsing or brace stripping is
        /// applied, unlike the period bounds.
        /// </summary>
        public string SELECTEDDAY_Member
        {
            get
            {
                if (TupleSELECTEDDay != null && TupleSELECTEDDay.Elements.Count > 0)
                {
                    return TupleSELECTEDDay.Elements[0].Expression;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Caption of the first week-day element, or an empty string for an empty tuple.
        /// </summary>
        public string SELECTEDWEEKDAY_Member_Caption
        {
            get
            {
                if (TupleSELECTEDWeekDay != null && TupleSELECTEDWeekDay.Elements.Count > 0)
                {
                    return TupleSELECTEDWeekDay.Elements[0].Caption;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Raw Expression of the first week-day element, or empty when the tuple has no elements.
        /// </summary>
        public string SELECTEDWEEKDAY_Member
        {
            get
            {
                if (TupleSELECTEDWeekDay != null && TupleSELECTEDWeekDay.Elements.Count > 0)
                {
                    return TupleSELECTEDWeekDay.Elements[0].Expression;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Raw first-element Expression of the last selected day, with no parsing. It is empty when
        /// the tuple has no elements.
        /// </summary>
        public string LastSELECTEDDAY_Member
        {
            get
            {
                if (TupleLastSELECTEDDay != null && TupleLastSELECTEDDay.Elements.Count > 0)
                {
                    return TupleLastSELECTEDDay.Elements[0].Expression;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Raw first-element Expression of the last selected week day, or empty for an empty tuple.
        /// </summary>
        public string LastSELECTEDWEEKDAY_Member
        {
            get
            {
                if (TupleLastSELECTEDWeekDay != null && TupleLastSELECTEDWeekDay.Elements.Count > 0)
                {
                    return TupleLastSELECTEDWeekDay.Elements[0].Expression;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Raw Expression of today's day element, or empty when that tuple has no elements.
        /// </summary>
        public string Today_Day_Member 
        {
            get
            {
                if (TupleTodayDay != null && TupleTodayDay.Elements.Count > 0)
                {
                    return TupleTodayDay.Elements[0].Expression;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Raw Expression of today's week-day element, or empty when that tuple has no elements.
        /// </summary>
        public string Today_WeekDay_Member 
        {
            get
            {
                if (TupleTodayWeekDay != null && TupleTodayWeekDay.Elements.Count > 0)
                {
                    return TupleTodayWeekDay.Elements[0].Expression;
                }
                else
                {
                    return "";
                }
            }
        }

        public string CP_Member_Caption 
        {
            get
            {
                // Throws if TupleCP has no elements. Unlike the SELECTED and SHIFT captions, there
                // is no empty-tuple guard.
                return TupleCP.Elements[0].Caption;
            }
        }

        /// <summary>
        /// Precedence: a "cp" running total when ConciderRunningTotals is set, then Aggregate over
        /// CP_Set when start and end differ, otherwise the single start member.
        /// </summary>
        public string CP_Member
        {
            get
            {
                // calculated running total trumphs special case
                string caclRangeExpression = "";
                // Running totals are consulted only when the flag is set. Otherwise a "cp" entry
                // in RunningTotals is ignored here.
                if (ConciderRunningTotals)
                {
                    caclRangeExpression = TryGetRunningTotal("cp");
                }
                if (string.IsNullOrEmpty(caclRangeExpression))
                {
                    if (CP_Member_Start != CP_Member_End)
                    {
                        // Example: a CP expression "{[D].&[1]:[D].&[5]}" gives start "[D].&[1]"
                        // and end "[D].&[5]", so the result is "Aggregate({[D].&[1]:[D].&[5]})".
                        caclRangeExpression = "Aggregate(" + this.CP_Set + ")";
                    }
                    else
                    {
                        // Equal bounds give the bare start member, for example "[D].&[3]", with no
                        // Aggregate and no braces.
                        caclRangeExpression = CP_Member_Start;
                    }
                }
                return caclRangeExpression;
            }
        }

        /// <summary>
        /// Built from TupleCP alone, so running totals and BeforeRunningTotals have no effect on
        /// it. An empty CP tuple gives an empty string.
        /// </summary>
        public string CP_Member_Dax
        {
            get 
            {
                return ResolveDaxName(TupleCP);
            }
        }

        /// <summary>
        /// Returns the MDX set for CP, always wrapped in a single pair of braces. A running total
        /// expression is wrapped as it stands.
        /// </summary>
        public string CP_Set
        {
            get
            {
                // calculated running total trumphs special case
                string caclRangeExpression = "";
                if (ConciderRunningTotals)
                {
                    caclRangeExpression = TryGetRunningTotal("cp");
                }

                if (string.IsNullOrEmpty(caclRangeExpression))
                {
                    // The bounds compared here already include any BeforeRunningTotals override.
                    // The ':' test and the comma branch below, however, read the tuple-level
                    // TupleCP.Expression.
                    if (CP_Member_Start != CP_Member_End)
                    {
                        // A ':' range is rebuilt from its cleaned ends, for example "{[a]:[b]}". A
                        // comma list is kept whole, with one layer of outer braces trimmed and put
                        // back.
                        if (TupleCP.Expression.Contains(":"))
                        {
                            caclRangeExpression = "{" + CP_Member_Start + ":" + CP_Member_End + "}";
                        }
                        else
                        {
                            // TrimStart and TrimEnd remove every leading and trailing brace, not
                            // just one, so "{{[a],[b]}}" also ends up as "{[a],[b]}".
                            caclRangeExpression = "{" + TupleCP.Expression.TrimStart('{').TrimEnd('}') + "}";
                        }
                    }
                    else
                    {
                        // The start was already stripped of braces by its getter, so this only
                        // wraps it. For example, "[D].&[3]" becomes "{[D].&[3]}".
                        caclRangeExpression = "{" + CP_Member_Start.TrimStart('{').TrimEnd('}') + "}";
                    }
                }
                else
                {
                    // A running total "X" becomes "{X}". If it already has outer braces, the
                    // result has two layers.
                    caclRangeExpression = "{" + caclRangeExpression + "}";
                }

                return caclRangeExpression;
            }
        }

        /// <summary>
        /// The value is cached in _cp_member_start after the first non-empty result. An explicit
        /// set also wins over the tuple until it is set back to empty.
        /// </summary>
        public string CP_Member_Start
        {
            get 
            {
                if (string.IsNullOrEmpty(_cp_member_start))
                {
                    // Indexing Elements[0] throws when TupleCP is empty, so a CP tuple must be in
                    // place before the first read.
                    string expression = TupleCP.Elements[0].Expression;
                    //check if there are running totals specific to dateElement (cp)
                    if (BeforeRunningTotals?.Count > 0)
                    {
                        // The first "cp" entry with a non-empty expression wins. The key match is
                        // exact and case-sensitive.
                        var runningTotalDateElementExpression = BeforeRunningTotals?.Find(p => p.DateElement == "cp" && !string.IsNullOrEmpty(p.Expression));
                        if (runningTotalDateElementExpression != null)
                        {
                            expression = runningTotalDateElementExpression.Expression;
                        }
                    }

                    // ':' is checked before ','. "{[a]:[b]}" gives start "{[a]", and the brace
                    // strip below makes it "[a]".
                    if (expression != null && expression.Contains(":"))
                    {
                        string[] range = expression.Split(':');
                        _cp_member_start = range[0];
                    }
                    else if (expression != null && expression.Contains(","))
                    {
                        // Reached only when there is no ':'. For "{[a],[b],[c]}" the start is
                        // "{[a]", which becomes "[a]" after the brace strip.
                        string[] range = expression.Split(',');
                        _cp_member_start = range[0];
                    }
                    else
                    {
                        // A null expression gives "" so the brace strip below cannot throw.
                        _cp_member_start = expression ?? "";
                    }
                }
                // Braces are stripped on every read, including values set from outside.
                _cp_member_start = _cp_member_start.Replace("{", "").Replace("}", "");
                return _cp_member_start;
            }

            set
            {
                _cp_member_start = value;
            }
        }

        public string CP_Member_End
        {
            get 
            {
                if (string.IsNullOrEmpty(_cp_member_end))
                {
                    // Parsed from the same source as CP_Member_Start, including the
                    // BeforeRunningTotals override, so both bounds describe one text.
                    string expression = TupleCP.Elements[0].Expression;
                    //check if there are running totals specific to dateElement (cp)
                    if (BeforeRunningTotals?.Count > 0)
                    {
                        var runningTotalDateElementExpression = BeforeRunningTotals?.Find(p => p.DateElement == "cp" && !string.IsNullOrEmpty(p.Expression));
                        if (runningTotalDateElementExpression != null)
                        {
                            expression = runningTotalDateElementExpression.Expression;
                        }
                    }

                    // For "{[a]:[b]}" the end is "[b]}", and the strip after the branch turns it
                    // into "[b]".
                    if (expression != null && expression.Contains(":"))
                    {
                        string[] range = expression.Split(':');
                        // Only the first ':' pair is read. In "x:y:z", the end is "y".
                        _cp_member_end = range[1];
                    }
                    else if (expression != null && expression.Contains(","))
                    {
                        string[] range = expression.Split(',');
                        // For a comma list, the end is the last item. For example, "[a],[b],[c]"
                        // gives "[c]".
                        _cp_member_end = range[range.Length - 1];
                    }
                    else
                    {
                        _cp_member_end = expression ?? "";
                    }
                }
                // A value assigned through the setter is also stripped here, so "{[x]}" set from
                // outside reads back as "[x]".
                _cp_member_end = _cp_member_end.Replace("{", "").Replace("}", "");
                return _cp_member_end;
            }

            set
            {
                _cp_member_end = value;
            }
        }

        /// <summary>
        /// Throws when TuplePP has no elements, because there is no empty-tuple guard.
        /// </summary>
        public string PP_Member_Caption
        {
            get { return TuplePP.Elements[0].Caption; }
        }

        /// <summary>
        /// Same precedence as CP_Member, using the "pp" running total and the PP bounds.
        /// </summary>
        public string PP_Member
        {
            get
            {
                // calculated running total trumphs special case
                string caclRangeExpression = "";
                if (ConciderRunningTotals)
                {
                    caclRangeExpression = TryGetRunningTotal("pp");
                }
                if (string.IsNullOrEmpty(caclRangeExpression))
                {
                    if (PP_Member_Start != PP_Member_End)
                    {
                        // Example: when the PP text and TuplePP.Expression are both "[a],[b]", the
                        // bounds are "[a]" and "[b]", and the result is "Aggregate({[a],[b]})"
                        // through PP_Set's comma branch.
                        caclRangeExpression = "Aggregate(" + this.PP_Set + ")";
                    }
                    else
                    {
                        caclRangeExpression = PP_Member_Start;
                    }
                }

                return caclRangeExpression;
            }
        }

        /// <summary>
        /// Uses TuplePP directly, so running totals do not change it. An empty PP tuple gives an
        /// empty string.
        /// </summary>
        public string PP_Member_Dax
        {
            get
            {
                return ResolveDaxName(TuplePP);
            }
        }

        /// <summary>
        /// The PP set follows the same rules as CP_Set, keyed by "pp".
        /// </summary>
        public string PP_Set
        {
            get {
                // calculated running total trumphs special case
                string caclRangeExpression = "";
                if (ConciderRunningTotals)
                {
                    caclRangeExpression = TryGetRunningTotal("pp");
                }

                if (string.IsNullOrEmpty(caclRangeExpression))
                {
                    if (PP_Member_Start != PP_Member_End)
                    {
                        // As in CP_Set, the ':' test and the comma branch read TuplePP.Expression
                        // rather than the first element's text.
                        if (TuplePP.Expression.Contains(":"))
                        {
                            caclRangeExpression = "{" + PP_Member_Start + ":" + PP_Member_End + "}";
                        }
                        else
                        {
                            caclRangeExpression = "{" + TuplePP.Expression.TrimStart('{').TrimEnd('}') + "}";
                        }
                    }
                    else
                    {
                        caclRangeExpression = "{" + PP_Member_Start.TrimStart('{').TrimEnd('}') + "}";
                    }
                }
                else
                {
                    caclRangeExpression = "{" + caclRangeExpression + "}";
                }

                return caclRangeExpression;
            }
        }

        /// <summary>
        /// Mirrors CP_Member_Start for PP, including the "pp" override from BeforeRunningTotals and
        /// comma handling.
        /// </summary>
        public string PP_Member_Start
        {
            get {
                if (string.IsNullOrEmpty(_pp_member_start))
                {
                    // Throws when TuplePP has no elements. The BeforeRunningTotals lookup below
                    // can then replace this text.
                    string expression = TuplePP.Elements[0].Expression;
                    //check if there are running totals specific to dateElement (pp)
                    if (BeforeRunningTotals?.Count > 0)
                    {
                        // Only entries keyed exactly "pp" with a non-empty expression apply. The
                        // first such entry wins.
                        var runningTotalDateElementExpression = BeforeRunningTotals?.Find(p => p.DateElement == "pp" && !string.IsNullOrEmpty(p.Expression));
                        if (runningTotalDateElementExpression != null)
                        {
                            expression = runningTotalDateElementExpression.Expression;
                        }
                    }

                    if (expression != null && expression.Contains(":"))
                    {
                        string[] range = expression.Split(':');
                        _pp_member_start = range[0];
                    }
                    else if (expression != null && expression.Contains(","))
                    {
                        string[] range = expression.Split(',');
                        _pp_member_start = range[0];
                    }
                    else
                    {
                        _pp_member_start = expression ?? "";
                    }
                }
                _pp_member_start = _pp_member_start.Replace("{", "").Replace("}", "");
                return _pp_member_start;
            }

            set
            {
                _pp_member_start = value;
            }
        }

        public string PP_Member_End
        {
            get {
                if (string.IsNullOrEmpty(_pp_member_end))
                {
                    // Parsed from the same text as PP_Member_Start, so a "pp" override changes
                    // both bounds together.
                    string expression = TuplePP.Elements[0].Expression;
                    //check if there are running totals specific to dateElement (pp)
                    if (BeforeRunningTotals?.Count > 0)
                    {
                        var runningTotalDateElementExpression = BeforeRunningTotals?.Find(p => p.DateElement == "pp" && !string.IsNullOrEmpty(p.Expression));
                        if (runningTotalDateElementExpression != null)
                        {
                            expression = runningTotalDateElementExpression.Expression;
                        }
                    }

                    if (expression != null && expression.Contains(":"))
                    {
                        string[] range = expression.Split(':');
                        // For "{[a]:[b]}" the end is "[b]}", which the strip below turns into
                        // "[b]".
                        _pp_member_end = range[1];
                    }
                    else if (expression != null && expression.Contains(","))
                    {
                        string[] range = expression.Split(',');
                        _pp_member_end = range[range.Length - 1];
                    }
                    else
                    {
                        _pp_member_end = expression ?? "";
                    }
                }
                _pp_member_end = _pp_member_end.Replace("{", "").Replace("}", "");
                return _pp_member_end;
            }

            set
            {
                _pp_member_end = value;
            }
        }

        /// <summary>
        /// Throws when TupleYTD has no elements.
        /// </summary>
        public string YTD_Member_Caption
        {
            get
            {
                return TupleYTD.Elements[0].Caption;
            }
        }

        /// <summary>
        /// Same precedence as CP_Member, keyed "ytd". YTD bounds split only on ':', so a comma list
        /// such as "[a],[b]" gives equal start and end and is returned whole, not aggregated.
        /// </summary>
        public string YTD_Member
        {
            get
            {
                // calculated running total trumphs special case
                string caclRangeExpression = "";
                if (ConciderRunningTotals)
                {
                    caclRangeExpression = TryGetRunningTotal("ytd");
                }
                if (string.IsNullOrEmpty(caclRangeExpression))
                {
                    if (YTD_Member_Start != YTD_Member_End)
                    {
                        caclRangeExpression = "Aggregate(" + this.YTD_Set + ")";
                    }
                    else
                    {
                        caclRangeExpression = YTD_Member_Start;
                    }
                }

                return caclRangeExpression;

            }
        }

        /// <summary>
        /// Resolves TupleYTD by its own first element. A ':' in that UniqueName gives a start:end
        /// reference even when CP is a single day.
        /// </summary>
        public string YTD_Member_Dax
        {
            get
            {
                return ResolveDaxName(TupleYTD);
            }

        }

        public string YTD_Set
        {
            get
            {
                // calculated running total trumphs special case
                string caclRangeExpression = "";
                if (ConciderRunningTotals)
                {
                    caclRangeExpression = TryGetRunningTotal("ytd");
                }

                if (string.IsNullOrEmpty(caclRangeExpression))
                {
                    // With any BeforeRunningTotals entry at all, not only "ytd", the set is the
                    // YTD tuple's unique name in braces, and the start and end members are not
                    // used.
                    if (BeforeRunningTotals?.Count > 0)
                    {
                        caclRangeExpression =  "{" + TupleYTD.UniqueName + "}";
                    }
                    else if (YTD_Member_Start != YTD_Member_End)
                    {
                        // Example: bounds "[a]" and "[b]" give "{[a]:[b]}". This branch runs only
                        // when BeforeRunningTotals is empty or null.
                        caclRangeExpression = "{" + YTD_Member_Start + ":" + YTD_Member_End + "}";
                    }
                    else
                    {
                        // Equal bounds give a single-member set such as "{[a]}". A comma list that
                        // stayed whole is also wrapped here as "{[a],[b]}".
                        caclRangeExpression = "{" + YTD_Member_Start + "}";
                    }
                }
                else
                {
                    caclRangeExpression = "{" + caclRangeExpression + "}";
                }

                return caclRangeExpression;
            }
        }

        /// <summary>
        /// YTD start and end split only on ':'. A comma list is kept whole as a single member
        /// expression.
        /// </summary>
        public string YTD_Member_Start
        {

            get
            {
                if (string.IsNullOrEmpty(_ytd_member_start))
                {
                    // Throws on an empty YTD tuple. The "ytd" override below can replace the text
                    // before it is split.
                    string expression = TupleYTD.Elements[0].Expression;

                    //check if there are running totals specific to dateElement (ytd)
                    if (BeforeRunningTotals?.Count > 0)
                    {
                        // Matches only entries keyed exactly "ytd" with a non-empty expression.
                        // The first match wins.
                        var runningTotalDateElementExpression = BeforeRunningTotals?.Find(p => p.DateElement == "ytd" && !string.IsNullOrEmpty(p.Expression));
                        if (runningTotalDateElementExpression != null)
                        {
                            expression = runningTotalDateElementExpression.Expression;
                        }
                    }

                    if (expression != null && expression.Contains(":"))
                    {
                        string[] range = expression.Split(':');
                        // Both this write and the setter call that follows store range[0]. The
                        // strip after the branch turns "{[a]" into "[a]".
                        _ytd_member_start = range[0];
                        // Calls the setter, which writes the same field, so the value stored is
                        // range[0].
                        YTD_Member_Start = range[0];
                    }
                    else
                    {
                        _ytd_member_start = expression ?? "";
                    }
                }
                _ytd_member_start = _ytd_member_start.Replace("{", "").Replace("}", "");
                return _ytd_member_start;
            }

            set
            {
                _ytd_member_start = value;
            }
        }

        public string YTD_Member_End
        {

            get
            {
                if (string.IsNullOrEmpty(_ytd_member_end))
                {
                    // Parsed from the same text as YTD_Member_Start, including the "ytd" override.
                    string expression = TupleYTD.Elements[0].Expression;
                    //check if there are running totals specific to dateElement (ytd)
                    if (BeforeRunningTotals?.Count > 0)
                    {
                        var runningTotalDateElementExpression = BeforeRunningTotals?.Find(p => p.DateElement == "ytd" && !string.IsNullOrEmpty(p.Expression));
                        if (runningTotalDateElementExpression != null)
                        {
                            expression = runningTotalDateElementExpression.Expression;
                        }
                    }

                    if (expression != null && expression.Contains(":"))
                    {
                        string[] range = expression.Split(':');
                        // The end is the second part of the split, for example "[b]}" from
                        // "{[a]:[b]}", cleaned to "[b]" below.
                        _ytd_member_end = range[1];
                        // The end getter also fills the start cache, so reading End first leaves
                        // Start already set.
                        YTD_Member_Start = range[0];
                    }
                    else
                    {
                        // With no ':' the end is the whole expression, so start and end match and
                        // YTD_Set gives a single-member set.
                        _ytd_member_end = expression ?? "";
                    }
                }
                _ytd_member_end = _ytd_member_end.Replace("{", "").Replace("}", "");
                return _ytd_member_end;
            }

            set
            {
                _ytd_member_end = value;
            }
        }

        public string YTDLY_Member_Caption
        {
            get
            {
                // Throws when TupleYTDLY has no elements.
                return TupleYTDLY.Elements[0].Caption;
            }
        }

        /// <summary>
        /// Same precedence as CP_Member, using the "ytdly" running total.
        /// </summary>
        public string YTDLY_Member
        {
            get
            {
                // calculated running total trumphs special case
                string caclRangeExpression = "";
                if (ConciderRunningTotals)
                {
                    caclRangeExpression = TryGetRunningTotal("ytdly");
                }
                if (string.IsNullOrEmpty(caclRangeExpression))
                {
                    if (YTDLY_Member_Start != YTDLY_Member_End)
                    {
                        caclRangeExpression = "Aggregate(" + this.YTDLY_Set + ")";
                    }
                    else
                    {
                        caclRangeExpression = YTDLY_Member_Start;
                    }
                }

                return caclRangeExpression;

            }
        }

        public string YTDLY_Member_Dax
        {
            get
            {
                // Resolves TupleYTDLY by its first element, with no running-total override.
                return ResolveDaxName(TupleYTDLY);
            }
        }

        public string YTDLY_Set
        {
            get
            {

                // calculated running total trumphs special case
                string caclRangeExpression = "";
                if (ConciderRunningTotals)
                {
                    caclRangeExpression = TryGetRunningTotal("ytdly");
                }
                if (string.IsNullOrEmpty(caclRangeExpression))
                {
                    // Unlike YTD_Set, BeforeRunningTotals does not switch this set to the tuple's
                    // UniqueName. A "ytdly" override only changes the text the bounds are parsed
                    // from.
                    if (YTDLY_Member_Start != YTDLY_Member_End)
                    {
                        caclRangeExpression = "{" + YTDLY_Member_Start + ":" + YTDLY_Member_End + "}";
                    }
                    else
                    {
                        caclRangeExpression = "{" + YTDLY_Member_Start + "}";
                    }
                }
                else
                {
                    caclRangeExpression = "{" + caclRangeExpression + "}";
                }

                return caclRangeExpression;
            }
        }

        /// <summary>
        /// Mirrors YTD_Member_Start for last year, with the override keyed "ytdly".
        /// </summary>
        public string YTDLY_Member_Start
        {
            get
            {
                if (string.IsNullOrEmpty(_ytdly_member_start))
                {
                    // Throws on an empty YTDLY tuple.
                    string expression = TupleYTDLY.Elements[0].Expression;

                    //check if there are running totals specific to dateElement (ytdly)
                    if (BeforeRunningTotals?.Count > 0)
                    {
                        // Only entries keyed exactly "ytdly" apply. Keys such as "ytdLy" do not
                        // match, because the comparison is case-sensitive.
                        var runningTotalDateElementExpression = BeforeRunningTotals?.Find(p => p.DateElement == "ytdly" && !string.IsNullOrEmpty(p.Expression));
                        if (runningTotalDateElementExpression != null)
                        {
                            expression = runningTotalDateElementExpression.Expression;
                        }
                    }

                    if (expression != null && expression.Contains(":"))
                    {
                        string[] range = expression.Split(':');
                        // The field write and the setter call both store range[0]. The strip after
                        // the branch removes the leading brace.
                        _ytdly_member_start = range[0];
                        YTDLY_Member_Start = range[0];
                    }
                    else
                    {
                        _ytdly_member_start = expression ?? "";
                    }
                }
                _ytdly_member_start = _ytdly_member_start.Replace("{", "").Replace("}", "");
                return _ytdly_member_start;
            }

            set
            {
                _ytdly_member_start = value;
            }
        }

        public string YTDLY_Member_End
        {
            get
            {
                if (string.IsNullOrEmpty(_ytdly_member_end))
                {
                    // Same source text as YTDLY_Member_Start, including the "ytdly" override.
                    string expression = TupleYTDLY.Elements[0].Expression;

                    //check if there are running totals specific to dateElement (ytdly)
                    if (BeforeRunningTotals?.Count > 0)
                    {
                        var runningTotalDateElementExpression = BeforeRunningTotals?.Find(p => p.DateElement == "ytdly" && !string.IsNullOrEmpty(p.Expression));
                        if (runningTotalDateElementExpression != null)
                        {
                            expression = runningTotalDateElementExpression.Expression;
                        }
                    }

                    if (expression != null && expression.Contains(":"))
                    {
                        string[] range = expression.Split(':');
                        _ytdly_member_end = range[1];
                        // Reading End also fills the YTDLY start cache from the same split.
                        YTDLY_Member_Start = range[0];
                    }
                    else
                    {
                        // With no ':' both YTDLY bounds equal the whole expression, so
                        // YTDLY_Member returns it unaggregated.
                        _ytdly_member_end = expression ?? "";
                    }
                }
                _ytdly_member_end = _ytdly_member_end.Replace("{", "").Replace("}", "");
                return _ytdly_member_end;
            }

            set
            {
                _ytdly_member_end = value;
            }
        }

        public string PTD_Member_Caption
        {
            get
            {
                // Throws when TuplePTD has no elements.
                return TuplePTD.Elements[0].Caption;
            }
        }

        /// <summary>
        /// Same precedence as CP_Member, using the "ptd" running total.
        /// </summary>
        public string PTD_Member
        {
            get
            {
                // calculated running total trumphs special case
                string caclRangeExpression = "";
                if (ConciderRunningTotals)
                {
                    caclRangeExpression = TryGetRunningTotal("ptd");
                }
                if (string.IsNullOrEmpty(caclRangeExpression))
                {
                    if (PTD_Member_Start != PTD_Member_End)
                    {
                        // Example: a PTD expression "{[a]:[b]}" gives bounds "[a]" and "[b]", and
                        // so "Aggregate({[a]:[b]})".
                        caclRangeExpression = "Aggregate(" + this.PTD_Set + ")";
                    }
                    else
                    {
                        caclRangeExpression = PTD_Member_Start;
                    }
                }

                return caclRangeExpression;
            }
        }

        public string PTD_Member_Dax
        {
            get
            {
                // Resolves TuplePTD by its first element. An empty tuple gives an empty string.
                return ResolveDaxName(TuplePTD);
            }

        }

        public string PTD_Set
        {
            get
            {
                // calculated running total trumphs special case
                string caclRangeExpression = "";
                if (ConciderRunningTotals)
                {
                    caclRangeExpression = TryGetRunningTotal("ptd");
                }

                if (string.IsNullOrEmpty(caclRangeExpression))
                {
                    if (PTD_Member_Start != PTD_Member_End)
                    {
                        // The bounds come from the PTD tuple only, since PTD parsing has no
                        // override step.
                        caclRangeExpression = "{" + PTD_Member_Start + ":" + PTD_Member_End + "}";
                    }
                    else
                    {
                        caclRangeExpression = "{" + PTD_Member_Start + "}";
                    }
                }
                else
                {
                    caclRangeExpression = "{" + caclRangeExpression + "}";
                }

                return caclRangeExpression;
            }
        }

        /// <summary>
        /// PTD bounds do not consult BeforeRunningTotals and split only on ':'.
        /// </summary>
        public string PTD_Member_Start
        {
            get 
            {
                if (string.IsNullOrEmpty(_ptd_member_start))
                {
                    // Throws on an empty PTD tuple. The first element's Expression is used as it
                    // is, with no BeforeRunningTotals lookup.
                    string expression = TuplePTD.Elements[0].Expression;
                    if (expression != null && expression.Contains(":"))
                    {
                        string[] range = expression.Split(':');
                        _ptd_member_start = range[0];
                    }
                    else
                    {
                        // A comma list stays whole here, so "[a],[b]" becomes both start and end,
                        // and PTD_Member returns it unaggregated.
                        _ptd_member_start = expression ?? "";
                    }
                }
                _ptd_member_start = _ptd_member_start.Replace("{", "").Replace("}", "");
                return _ptd_member_start;
            }

            set
            {
                _ptd_member_start = value;
            }
        }

        public string PTD_Member_End
        {
            get 
            {
                if (string.IsNullOrEmpty(_ptd_member_end))
                {
                    string expression = TuplePTD.Elements[0].Expression;
                    if (expression != null && expression.Contains(":"))
                    {
                        string[] range = expression.Split(':');
                        // For "{[a]:[b]}" the end is "[b]}" before the brace strip below.
                        _ptd_member_end = range[1];
                    }
                    else
                    {
                        _ptd_member_end = expression ?? "";
                    }
                }
                _ptd_member_end = _ptd_member_end.Replace("{", "").Replace("}", "");

                return _ptd_member_end;
            }

            set
            {
                _ptd_member_end = value;
            }
        }

        public string PTDLY_Member_Caption
        {
            get
            {
                // Throws when TuplePTDLY has no elements.
                return TuplePTDLY.Elements[0].Caption;
            }
        }

        /// <summary>
        /// Same precedence as CP_Member, using the "ptdly" running total.
        /// </summary>
        public string PTDLY_Member
        {
            get
            {
                // calculated running total trumphs special case
                string caclRangeExpression = "";
                if (ConciderRunningTotals)
                {
                    caclRangeExpression = TryGetRunningTotal("ptdly");
                }
                if (string.IsNullOrEmpty(caclRangeExpression))
                {
                    if (PTDLY_Member_Start != PTDLY_Member_End)
                    {
                        // Example: bounds "[a]" and "[b]" give "Aggregate({[a]:[b]})". Equal
                        // bounds return the bare start.
                        caclRangeExpression = "Aggregate(" + this.PTDLY_Set + ")";
                    }
                    else
                    {
                        caclRangeExpression = PTDLY_Member_Start;
                    }
                }

                return caclRangeExpression;
            }
        }

        public string PTDLY_Member_Dax
        {
            get
            {
                // Resolves TuplePTDLY by its first element, independent of running totals.
                return ResolveDaxName(TuplePTDLY);
            }
        }

        public string PTDLY_Set
        {
            get
            {
                // calculated running total trumphs special case
                string caclRangeExpression = "";
                if (ConciderRunningTotals)
                {
                    // An exact "ptdly" key is looked up. Pivotal date names, by contrast, are
                    // matched without regard to case.
                    caclRangeExpression = TryGetRunningTotal("ptdly");
                }
                if (string.IsNullOrEmpty(caclRangeExpression))
                {
                    // Returns straight from the branch. Only a running total expression reaches
                    // the wrapping below.
                    if (PTDLY_Member_Start != PTDLY_Member_End)
                    {
                        return "{" + PTDLY_Member_Start + ":" + PTDLY_Member_End + "}";
                    }
                    else
                    {
                        return "{" + PTDLY_Member_Start + "}";
                    }
                }
                caclRangeExpression = "{" + caclRangeExpression + "}";
                return caclRangeExpression;
            }
        }

        /// <summary>
        /// PTDLY bounds do not consult BeforeRunningTotals and split only on ':'.
        /// </summary>
        public string PTDLY_Member_Start
        {
            get
            {
                if (string.IsNullOrEmpty(_ptdly_member_start))
                {
                    // Throws on an empty PTDLY tuple. There is no override step before the split.
                    string expression = TuplePTDLY.Elements[0].Expression;
                    if (expression != null && expression.Contains(":"))
                    {
                        string[] range = expression.Split(':');
                        _ptdly_member_start = range[0];
                    }
                    else
                    {
                        // With no ':' the whole expression becomes the start, and the end getter
                        // yields the same text.
                        _ptdly_member_start = expression ?? "";
                    }
                }
                _ptdly_member_start = _ptdly_member_start.Replace("{", "").Replace("}", "");
                return _ptdly_member_start;
            }

            set
            {
                _ptdly_member_start = value;
            }
        }

        public string PTDLY_Member_End
        {
            get
            {
                if (string.IsNullOrEmpty(_ptdly_member_end))
                {
                    string expression = TuplePTDLY.Elements[0].Expression;
                    if (expression != null && expression.Contains(":"))
                    {
                        string[] range = expression.Split(':');
                        // Second part of the ':' split, for example "[b]}" from "{[a]:[b]}",
                        // cleaned below.
                        _ptdly_member_end = range[1];
                    }
                    else
                    {
                        _ptdly_member_end = expression ?? "";
                    }
                }
                _ptdly_member_end = _ptdly_member_end.Replace("{", "").Replace("}", "");

                return _ptdly_member_end;
            }

            set
            {
                _ptdly_member_end = value;
            }
        }

        public DateTime? SelectedDate
        {
            // Returns null when no date has been set.
            get
            {
                return _selectedDate;
            }
            set
            {
                if (_selectedDate != value)
                {
                    _selectedDate = value;
                }
            }
        }

        /// <summary>
        /// Reading before a value is assigned returns null.
        /// </summary>
        public DateTime? SqlStartDate
        {
            get
            {
                return _sqlStartDate;
            }
            set
            {
                if (_sqlStartDate != value)
                {
                    _sqlStartDate = value;
                }
            }
        }

        /// <summary>
        /// Paired with SqlStartDate. SqlMemberName needs both to build its BETWEEN clause.
        /// </summary>
        public DateTime? SqlEndDate
        {
            get
            {
                return _sqlEndDate;
            }
            set
            {
                if (_sqlEndDate != value)
                {
                    _sqlEndDate = value;
                }
            }
        }

        /// <summary>
        /// A non-empty SqlAllDates takes precedence and is placed inside IN (...) exactly as
        /// stored. Otherwise both SqlStartDate and SqlEndDate must be set, or it is empty.
        /// </summary>
        public string SqlMemberName
        {
            get
            {
                if (!String.IsNullOrEmpty(SqlAllDates))
                {
                    return "IN (" + SqlAllDates + ")";
                }

                string member = string.Empty;
                // Either bound missing gives an empty clause rather than a half-open range.
                if (SqlStartDate == null || SqlEndDate == null)
                {
                    return member;
                }
                // The format string pins yyyy-MM-dd. For example, a start on 5 Jan gives
                // "...-01-05" whatever the culture.
                string startDate = string.Format(CultureInfo.CurrentCulture, "{0:yyyy-MM-dd}", SqlStartDate.Value);
                string endDate = string.Format(CultureInfo.CurrentCulture, "{0:yyyy-MM-dd}", SqlEndDate.Value);

                // The comparison is on the formatted text, so two values on the same day with
                // different times take the single-day branch.
                if (startDate != endDate)
                {
                    member = "BETWEEN '" + startDate + "' AND '" + endDate + "'";
                }
                else
                {
                    // A single day still uses BETWEEN, with the same date on both sides, so the
                    // output shape is always BETWEEN 'x' AND 'y'.
                    member = "BETWEEN '" + startDate + "' AND '" + startDate + "'";
                }

                return member;
            }
        }

        /// <summary>
        /// Doubles every single quote so the clause can be embedded inside another SQL string
        /// literal. For example, BETWEEN 'a' AND 'b' becomes BETWEEN ''a'' AND ''b''.
        /// </summary>
        public string SqlMemberNameEscaped
        {
            get
            {
                if (!String.IsNullOrEmpty(SqlAllDates))
                {
                    // SqlAllDates is checked again here so that its own quotes are doubled. The IN
                    // keyword and the parentheses are added unescaped.
                    return "IN (" + SqlAllDates.Replace("'", "''") + ")";
                }

                // For a BETWEEN clause this doubles the four quotes around the two dates. An empty
                // SqlMemberName stays empty.
                return SqlMemberName.Replace("'", "''");
            }
        }

        /// <summary>
        /// Raw text placed between "IN (" and ")". A null or empty value switches SqlMemberName
        /// back to the BETWEEN form.
        /// </summary>
        public string SqlAllDates
        {
            get
            {
                return _sqlAllDates;
            }
            set
            {
                _sqlAllDates = value;
            }
        }

        public string SqlMemberSELECTEDName
        {
            get
            {
                // Requires SelectedDate to be set. The result is the bare yyyy-MM-dd text without
                // quotes.
                return string.Format(CultureInfo.CurrentCulture, "{0:yyyy-MM-dd}", SelectedDate.Value);
            }
        }

        /// <summary>
        /// The yyyy-MM-dd text carries no quotes, so this returns the same text as
        /// SqlMemberSELECTEDName. It also throws when SelectedDate is null.
        /// </summary>
        public string SqlMemberSELECTEDNameEscaped
        {
            get
            {
                return SqlMemberSELECTEDName.Replace("'", "''");
            }
        }
                
        /// <summary>
        /// Guarded like the other shift captions, so an empty tuple gives an empty caption instead
        /// of an exception.
        /// </summary>
        public string SHIFT_NEXT_Member_Caption
        {
            get
            {
                if (TupleSHIFT_NEXT != null && TupleSHIFT_NEXT.Elements.Count > 0)
                {
                    return TupleSHIFT_NEXT.Elements[0].Caption;
                }
                return "";
            }
        }

        /// <summary>
        /// The shift members ignore running totals. Aggregate is used only when start and end
        /// differ.
        /// </summary>
        public string SHIFT_NEXT_Member
        {
            get
            {
                // With an empty shift tuple both bounds return their stored empty strings. They
                // match, so the result is an empty string.
                if (SHIFT_NEXT_Member_Start != SHIFT_NEXT_Member_End)
                {
                    return "Aggregate(" + this.SHIFT_NEXT_Set + ")";
                }
                else
                {
                    return SHIFT_NEXT_Member_Start;
                }
            }
        }

        /// <summary>
        /// Returns an empty string for an empty shift tuple, before ResolveDaxName is reached.
        /// </summary>
        public string SHIFT_NEXT_Member_Dax
        {
            get
            {
                // The guard keeps an empty shift tuple from reaching ResolveDaxName.
                if (TupleSHIFT_NEXT != null && TupleSHIFT_NEXT.Elements.Count > 0)
                {
                    return ResolveDaxName(TupleSHIFT_NEXT);
                }
                return "";
            }
        }

        /// <summary>
        /// Follows CP_Set's rules: a ':' range is rebuilt from its ends, and a comma list is kept
        /// whole in braces.
        /// </summary>
        public string SHIFT_NEXT_Set
        {
            get
            {
                // With an empty tuple and no bounds set from outside, both bounds are empty and
                // the result is "{}".
                if (SHIFT_NEXT_Member_Start != SHIFT_NEXT_Member_End)
                {
                    // The ':' test reads the tuple-level Expression, while the bounds come from
                    // the first element's Expression.
                    if (TupleSHIFT_NEXT.Expression.Contains(":"))
                    {
                        return "{" + SHIFT_NEXT_Member_Start + ":" + SHIFT_NEXT_Member_End + "}";
                    }
                    else
                    {
                        return "{" + TupleSHIFT_NEXT.Expression.TrimStart('{').TrimEnd('}') + "}";
                    }
                }
                else
                {
                    return "{" + SHIFT_NEXT_Member_Start.TrimStart('{').TrimEnd('}') + "}";
                }
            }
        }

        /// <summary>
        /// Parsed only when the shift tuple has elements. Otherwise the stored field, empty or set
        /// from outside, is returned unchanged and without brace stripping.
        /// </summary>
        public string SHIFT_NEXT_Member_Start
        {
            get
            {
                if (TupleSHIFT_NEXT != null && TupleSHIFT_NEXT.Elements.Count > 0)
                {
                    if (string.IsNullOrEmpty(_shift_next_member_start))
                    {
                        // Only the first element is parsed. Any further elements of the shift
                        // tuple are ignored.
                        string expression = TupleSHIFT_NEXT.Elements[0].Expression;
                        if (expression != null && expression.Contains(":"))
                        {
                            string[] range = expression.Split(':');
                            _shift_next_member_start = range[0];
                        }
                        else if (expression != null && expression.Contains(","))
                        {
                            // For a comma list, the start is the first item and the end getter
                            // takes the last.
                            string[] range = expression.Split(',');
                            _shift_next_member_start = range[0];
                        }
                        else
                        {
                            _shift_next_member_start = expression ?? "";
                        }
                    }
                    // The brace strip runs only on this guarded path. The CP bounds, by contrast,
                    // strip on every read.
                    _shift_next_member_start = _shift_next_member_start.Replace("{", "").Replace("}", "");
                }
                return _shift_next_member_start;
            }

            set
            {
                _shift_next_member_start = value;
            }
        }

        public string SHIFT_NEXT_Member_End
        {
            get
            {
                if (TupleSHIFT_NEXT != null && TupleSHIFT_NEXT.Elements.Count > 0)
                {
                    if (string.IsNullOrEmpty(_shift_next_member_end))
                    {
                        string expression = TupleSHIFT_NEXT.Elements[0].Expression;
                        if (expression != null && expression.Contains(":"))
                        {
                            string[] range = expression.Split(':');
                            // The end of "{[a]:[b]}" is "[b]}", which is cleaned to "[b]" below.
                            _shift_next_member_end = range[1];
                        }
                        else if (expression != null && expression.Contains(","))
                        {
                            string[] range = expression.Split(',');
                            _shift_next_member_end = range[range.Length - 1];
                        }
                        else
                        {
                            _shift_next_member_end = expression ?? "";
                        }
                    }
                    _shift_next_member_end = _shift_next_member_end.Replace("{", "").Replace("}", "");
                }

                return _shift_next_member_end;
            }

            set
            {
                _shift_next_member_end = value;
            }
        }

        public string SHIFT_NEXT_LY_Member_Caption
        {
            get
            {
                if (TupleSHIFT_NEXT_LY != null && TupleSHIFT_NEXT_LY.Elements.Count > 0)
                {
                    return TupleSHIFT_NEXT_LY.Elements[0].Caption;
                }
                return "";
            }
        }

        /// <summary>
        /// Shift members ignore running totals. Aggregate is used only when the last-year next
        /// shift's bounds differ.
        /// </summary>
        public string SHIFT_NEXT_LY_Member
        {
            get
            {
                if (SHIFT_NEXT_LY_Member_Start != SHIFT_NEXT_LY_Member_End)
                {
                    return "Aggregate(" + this.SHIFT_NEXT_LY_Set + ")";
                }
                else
                {
                    return SHIFT_NEXT_LY_Member_Start;
                }
            }
        }

        public string SHIFT_NEXT_LY_Member_Dax
        {
            get
            {
                // Returns an empty string for an empty tuple before ResolveDaxName is reached.
                if (TupleSHIFT_NEXT_LY != null && TupleSHIFT_NEXT_LY.Elements.Count > 0)
                {
                    return ResolveDaxName(TupleSHIFT_NEXT_LY);
                }
                return "";
            }
        }

        public string SHIFT_NEXT_LY_Set
        {
            get
            {
                if (SHIFT_NEXT_LY_Member_Start != SHIFT_NEXT_LY_Member_End)
                {
                    // The ':' test reads the tuple-level Expression of the last-year next shift.
                    if (TupleSHIFT_NEXT_LY.Expression.Contains(":"))
                    {
                        return "{" + SHIFT_NEXT_LY_Member_Start + ":" + SHIFT_NEXT_LY_Member_End + "}";
                    }
                    else
                    {
                        return "{" + TupleSHIFT_NEXT_LY.Expression.TrimStart('{').TrimEnd('}') + "}";
                    }
                }
                else
                {
                    return "{" + SHIFT_NEXT_LY_Member_Start.TrimStart('{').TrimEnd('}') + "}";
                }
            }
        }

        /// <summary>
        /// Same rules as SHIFT_NEXT_Member_Start, applied to the last-year shift tuple.
        /// </summary>
        public string SHIFT_NEXT_LY_Member_Start
        {
            get
            {
                if (TupleSHIFT_NEXT_LY != null && TupleSHIFT_NEXT_LY.Elements.Count > 0)
                {
                    if (string.IsNullOrEmpty(_shift_next_ly_member_start))
                    {
                        // Parsed only when the tuple has elements. Otherwise the stored field is
                        // returned unchanged.
                        string expression = TupleSHIFT_NEXT_LY.Elements[0].Expression;
                        if (expression != null && expression.Contains(":"))
                        {
                            string[] range = expression.Split(':');
                            _shift_next_ly_member_start = range[0];
                        }
                        else if (expression != null && expression.Contains(","))
                        {
                            string[] range = expression.Split(',');
                            _shift_next_ly_member_start = range[0];
                        }
                        else
                        {
                            _shift_next_ly_member_start = expression ?? "";
                        }
                    }
                    _shift_next_ly_member_start = _shift_next_ly_member_start.Replace("{", "").Replace("}", "");
                }
                return _shift_next_ly_member_start;
            }

            set
            {
                _shift_next_ly_member_start = value;
            }
        }

        public string SHIFT_NEXT_LY_Member_End
        {
            get
            {
                if (TupleSHIFT_NEXT_LY != null && TupleSHIFT_NEXT_LY.Elements.Count > 0)
                {
                    if (string.IsNullOrEmpty(_shift_next_ly_member_end))
                    {
                        // Same parsing as the start, except that a comma list yields its last
                        // item.
                        string expression = TupleSHIFT_NEXT_LY.Elements[0].Expression;
                        if (expression != null && expression.Contains(":"))
                        {
                            string[] range = expression.Split(':');
                            _shift_next_ly_member_end = range[1];
                        }
                        else if (expression != null && expression.Contains(","))
                        {
                            string[] range = expression.Split(',');
                            _shift_next_ly_member_end = range[range.Length - 1];
                        }
                        else
                        {
                            _shift_next_ly_member_end = expression ?? "";
                        }
                    }
                    _shift_next_ly_member_end = _shift_next_ly_member_end.Replace("{", "").Replace("}", "");
                }

                return _shift_next_ly_member_end;
            }

            set
            {
                _shift_next_ly_member_end = value;
            }
        }

        public string SHIFT_PREV_Member_Caption
        {
            get
            {
                if (TupleSHIFT_PREV != null && TupleSHIFT_PREV.Elements.Count > 0)
                {
                    return TupleSHIFT_PREV.Elements[0].Caption;
                }
                return "";
            }
        }

        public string SHIFT_PREV_Member
        {
            get
            {
                // Aggregate is used only when the previous shift's start and end differ. Equal
                // bounds return the start alone.
                if (SHIFT_PREV_Member_Start != SHIFT_PREV_Member_End)
                {
                    return "Aggregate(" + this.SHIFT_PREV_Set + ")";
                }
                else
                {
                    return SHIFT_PREV_Member_Start;
                }
            }
        }

        public string SHIFT_PREV_Member_Dax
        {
            get
            {
                // An empty previous shift tuple gives an empty string without calling
                // ResolveDaxName.
                if (TupleSHIFT_PREV != null && TupleSHIFT_PREV.Elements.Count > 0)
                {
                    return ResolveDaxName(TupleSHIFT_PREV);
                }
                return "";
            }
        }

        public string SHIFT_PREV_Set
        {
            get
            {
                if (SHIFT_PREV_Member_Start != SHIFT_PREV_Member_End)
                {
                    // The ':' test reads TupleSHIFT_PREV.Expression, the tuple-level text.
                    if (TupleSHIFT_PREV.Expression.Contains(":"))
                    {
                        return "{" + SHIFT_PREV_Member_Start + ":" + SHIFT_PREV_Member_End + "}";
                    }
                    else
                    {
                        return "{" + TupleSHIFT_PREV.Expression.TrimStart('{').TrimEnd('}') + "}";
                    }
                }
                else
                {
                    return "{" + SHIFT_PREV_Member_Start.TrimStart('{').TrimEnd('}') + "}";
                }
            }
        }

        /// <summary>
        /// Same rules as SHIFT_NEXT_Member_Start, applied to the previous shift tuple.
        /// </summary>
        public string SHIFT_PREV_Member_Start
        {
            get
            {
                if (TupleSHIFT_PREV != null && TupleSHIFT_PREV.Elements.Count > 0)
                {
                    if (string.IsNullOrEmpty(_shift_prev_member_start))
                    {
                        // Only the first element is read. A ':' range takes its first part and a
                        // comma list its first item.
                        string expression = TupleSHIFT_PREV.Elements[0].Expression;
                        if (expression != null && expression.Contains(":"))
                        {
                            string[] range = expression.Split(':');
                            _shift_prev_member_start = range[0];
                        }
                        else if (expression != null && expression.Contains(","))
                        {
                            string[] range = expression.Split(',');
                            _shift_prev_member_start = range[0];
                        }
                        else
                        {
                            _shift_prev_member_start = expression ?? "";
                        }
                    }
                    _shift_prev_member_start = _shift_prev_member_start.Replace("{", "").Replace("}", "");
                }
                return _shift_prev_member_start;
            }
            set
            {
                _shift_prev_member_start = value;
            }
        }

        public string SHIFT_PREV_Member_End
        {
            get
            {
                if (TupleSHIFT_PREV != null && TupleSHIFT_PREV.Elements.Count > 0)
                {
                    if (string.IsNullOrEmpty(_shift_prev_member_end))
                    {
                        // A ':' range takes its second part here and a comma list its last item.
                        string expression = TupleSHIFT_PREV.Elements[0].Expression;
                        if (expression != null && expression.Contains(":"))
                        {
                            string[] range = expression.Split(':');
                            _shift_prev_member_end = range[1];
                        }
                        else if (expression != null && expression.Contains(","))
                        {
                            string[] range = expression.Split(',');
                            _shift_prev_member_end = range[range.Length - 1];
                        }
                        else
                        {
                            _shift_prev_member_end = expression ?? "";
                        }
                    }
                    _shift_prev_member_end = _shift_prev_member_end.Replace("{", "").Replace("}", "");
                }

                return _shift_prev_member_end;
            }

            set
            {
                _shift_prev_member_end = value;
            }
        }

        public string SHIFT_PREV_LY_Member_Caption
        {
            get
            {
                if (TupleSHIFT_PREV_LY != null && TupleSHIFT_PREV_LY.Elements.Count > 0)
                {
                    return TupleSHIFT_PREV_LY.Elements[0].Caption;
                }
                return "";
            }
        }

        public string SHIFT_PREV_LY_Member
        {
            get
            {
                // Shift members ignore running totals. Equal bounds return the start member alone.
                if (SHIFT_PREV_LY_Member_Start != SHIFT_PREV_LY_Member_End)
                {
                    return "Aggregate(" + this.SHIFT_PREV_LY_Set + ")";
                }
                else
                {
                    return SHIFT_PREV_LY_Member_Start;
                }
            }
        }

        public string SHIFT_PREV_LY_Member_Dax
        {
            get
            {
                // An empty last-year previous shift gives an empty string.
                if (TupleSHIFT_PREV_LY != null && TupleSHIFT_PREV_LY.Elements.Count > 0)
                {
                    return ResolveDaxName(TupleSHIFT_PREV_LY);
                }
                return "";
            }
        }

        public string SHIFT_PREV_LY_Set
        {
            get
            {
                if (SHIFT_PREV_LY_Member_Start != SHIFT_PREV_LY_Member_End)
                {
                    // The ':' test reads the tuple-level Expression of the last-year previous
                    // shift.
                    if (TupleSHIFT_PREV_LY.Expression.Contains(":"))
                    {
                        return "{" + SHIFT_PREV_LY_Member_Start + ":" + SHIFT_PREV_LY_Member_End + "}";
                    }
                    else
                    {
                        return "{" + TupleSHIFT_PREV_LY.Expression.TrimStart('{').TrimEnd('}') + "}";
                    }
                }
                else
                {
                    return "{" + SHIFT_PREV_LY_Member_Start.TrimStart('{').TrimEnd('}') + "}";
                }
            }
        }

        /// <summary>
        /// Same rules as SHIFT_NEXT_Member_Start, applied to the previous last-year shift tuple.
        /// </summary>
        public string SHIFT_PREV_LY_Member_Start
        {
            get
            {
                if (TupleSHIFT_PREV_LY != null && TupleSHIFT_PREV_LY.Elements.Count > 0)
                {
                    if (string.IsNullOrEmpty(_shift_prev_ly_member_start))
                    {
                        // Only the first element is parsed, and only when the tuple has elements.
                        string expression = TupleSHIFT_PREV_LY.Elements[0].Expression;
                        if (expression != null && expression.Contains(":"))
                        {
                            string[] range = expression.Split(':');
                            _shift_prev_ly_member_start = range[0];
                        }
                        else if (expression != null && expression.Contains(","))
                        {
                            string[] range = expression.Split(',');
                            _shift_prev_ly_member_start = range[0];
                        }
                        else
                        {
                            _shift_prev_ly_member_start = expression ?? "";
                        }
                    }
                    _shift_prev_ly_member_start = _shift_prev_ly_member_start.Replace("{", "").Replace("}", "");
                }
                return _shift_prev_ly_member_start;
            }
            set
            {
                _shift_prev_ly_member_start = value;
            }
        }

        public string SHIFT_PREV_LY_Member_End
        {
            get
            {
                if (TupleSHIFT_PREV_LY != null && TupleSHIFT_PREV_LY.Elements.Count > 0)
                {
                    if (string.IsNullOrEmpty(_shift_prev_ly_member_end))
                    {
                        // A ':' range takes its second part and a comma list its last item, then
                        // braces are stripped.
                        string expression = TupleSHIFT_PREV_LY.Elements[0].Expression;
                        if (expression != null && expression.Contains(":"))
                        {
                            string[] range = expression.Split(':');
                            _shift_prev_ly_member_end = range[1];
                        }
                        else if (expression != null && expression.Contains(","))
                        {
                            string[] range = expression.Split(',');
                            _shift_prev_ly_member_end = range[range.Length - 1];
                        }
                        else
                        {
                            _shift_prev_ly_member_end = expression ?? "";
                        }
                    }
                    _shift_prev_ly_member_end = _shift_prev_ly_member_end.Replace("{", "").Replace("}", "");
                }

                return _shift_prev_ly_member_end;
            }

            set
            {
                _shift_prev_ly_member_end = value;
            }
        }

        /// <summary>
        /// Same output as DaxFilterExpressionCP.
        /// </summary>
        public string DaxFilterExpression
        {
            get 
            {
                return ResolveDaxFilterExpression(TupleCP, "cp");
            }
        }
        
        /// <summary>
        /// isRangeByDesign is false, so a single-member CP tuple gets TREATAS. Only a ':' range
        /// looks up the "cp" pivotal date.
        /// </summary>
        public string DaxFilterExpressionCP
        {
            get
            {
                return ResolveDaxFilterExpression(TupleCP, "cp");
            }
        }

        /// <summary>
        /// As with CP, PP uses DATESBETWEEN only for a ':' range, looking up the "pp" pivotal date.
        /// </summary>
        public string DaxFilterExpressionPP
        {
            get
            {
                return ResolveDaxFilterExpression(TuplePP, "pp");
            }
        }

        /// <summary>
        /// isRangeByDesign is true, so YTD always uses DATESBETWEEN. It gives an empty string when
        /// no pivotal date named "ytd" exists.
        /// </summary>
        public string DaxFilterExpressionYTD
        {
            get
            {
                return ResolveDaxFilterExpression(TupleYTD, "ytd", true);
            }
        }

        public string DaxFilterExpressionYTDLY
        {
            get
            {
                // "ytdLy" is matched to pivotal date names without regard to case.
                return ResolveDaxFilterExpression(TupleYTDLY, "ytdLy", true);
            }
        }

        /// <summary>
        /// Always a DATESBETWEEN over the "ptd" pivotal date, or an empty string when none matches.
        /// </summary>
        public string DaxFilterExpressionPTD
        {
            get
            {
                return ResolveDaxFilterExpression(TuplePTD, "ptd", true);
            }
        }

        public string DaxFilterExpressionPTDLY
        {
            get
            {
                return ResolveDaxFilterExpression(TuplePTDLY, "ptdLy", true);
            }
        }

        /// <summary>
        /// An empty shift tuple returns an empty string before any pivotal date lookup.
        /// </summary>
        public string DaxFilterExpressionSHIFTPREV
        {
            get
            {
                return ResolveDaxFilterExpression(TupleSHIFT_PREV, "shiftPrev", true);
            }
        }

        public string DaxFilterExpressionSHIFTNEXT
        {
            get
            {
                return ResolveDaxFilterExpression(TupleSHIFT_NEXT, "shiftNext", true);
            }
        }

        public string DaxFilterExpressionSHIFTPREVLY
        {
            get
            {
                return ResolveDaxFilterExpression(TupleSHIFT_PREV_LY, "shiftPrevLy", true);
            }
        }

        public string DaxFilterExpressionSHIFTNEXTLY
        {
            get
            {
                return ResolveDaxFilterExpression(TupleSHIFT_NEXT_LY, "shiftNextLy", true);
            }
        }

        /// <summary>
        /// Turns a tuple into a DAX filter. Range tuples, and every caller that passes
        /// isRangeByDesign, get DATESBETWEEN over the pivotal date whose name matches. Other tuples
        /// get TREATAS over the key values.
        /// </summary>
        private string ResolveDaxFilterExpression(Tuple tuple, string pivotalDateName, bool isRangeByDesign = false)
        {
            // An empty tuple returns here, before TupleCP or PivotalDates are touched.
            if (tuple.Elements.Count == 0)
            {
                return string.Empty;
            }

            BaseElement element = tuple.Elements[0];
            string result = "";
            // The non-short-circuit '|' still evaluates the Contains. isRangeByDesign forces the
            // DATESBETWEEN path even for a single-member tuple.
            bool isRange = element.UniqueName.Contains(":") | isRangeByDesign;
            // Only the TREATAS branch uses this flag. On the range branch a comma in the name has
            // no effect.
            bool isComposed = element.UniqueName.Contains(",");
            string daxDateTableName = LannoRio.Pellalix.Engine.Query.State.Dax.DaxHelperFunctions.EnsureNoSquareBrackets(DaxDateTableName);
            // With no configured table name, the CP dimension is used with its brackets removed,
            // even when resolving PP, YTD or shift tuples.
            if (string.IsNullOrEmpty(daxDateTableName))
            {
                // Reading TupleCP.Elements[0] here throws when the CP tuple is empty, even if the
                // tuple being resolved has elements.
                daxDateTableName = LannoRio.Pellalix.Engine.Query.State.Dax.DaxHelperFunctions.EnsureNoSquareBrackets(TupleCP.Elements[0].Dimension);
            }

            string daxDateTableColumnName = LannoRio.Pellalix.Engine.Query.State.Dax.DaxHelperFunctions.EnsureNoSingleQuotes(DaxDateTableColumnName);
            if (string.IsNullOrEmpty(daxDateTableColumnName))
            {
                // This default column is used only when DaxDateTableColumnName is empty. On the
                // single-value path, a level attribute hierarchy name on the element overrides it.
                daxDateTableColumnName = "Date Short";
            }

            if (isRange)
            {
                // Every caller in this class passes a non-empty pivotalDateName, so the lookup
                // runs whenever the range path is taken.
                PivotalDate local_pivotalDate = null;
                if (!string.IsNullOrEmpty(pivotalDateName))
                {
                    // The name match ignores case, so "ytdLy" finds a pivotal date named "ytdly".
                    // The first match wins.
                    local_pivotalDate = PivotalDates.Find(p => p.Name?.ToLower() == pivotalDateName.ToLower());
                }
                // When no pivotal date matches, the range path leaves result empty and the method
                // returns an empty string.
                if (local_pivotalDate != null)
                {
                    // The parts are plain integers without zero padding because DATE(year, month,
                    // day) takes numbers. For example, Start = 5 Jan gives month "1" and day "5".
                    string fromYear = local_pivotalDate.Start.Value.Year.ToString();
                    string fromMonth = local_pivotalDate.Start.Value.Month.ToString();
                    string fromDay = local_pivotalDate.Start.Value.Day.ToString();

                    // End.Value, like Start.Value, throws when the matched pivotal date has no
                    // value for it.
                    string toYear = local_pivotalDate.End.Value.Year.ToString();
                    string toMonth = local_pivotalDate.End.Value.Month.ToString();
                    string toDay = local_pivotalDate.End.Value.Day.ToString();

                    // Example: a pivotal date from 5 Jan to 31 Mar of year y, with table T and
                    // column C, gives "DATESBETWEEN('T'[C], DATE (y, 1, 5), DATE (y, 3, 31))".
                    result = DAX_RANGE_TEMPLATE
                                .Replace("<<DATE_TABLE>>", daxDateTableName)
                                .Replace("<<DATE_COLUMN>>", daxDateTableColumnName)

                                .Replace("<<FROM_YEAR>>", fromYear)
                                .Replace("<<FROM_MONTH>>", fromMonth)
                                .Replace("<<FROM_DAY>>", fromDay)

                                .Replace("<<TO_YEAR>>", toYear)
                                .Replace("<<TO_MONTH>>", toMonth)
                                .Replace("<<TO_DAY>>", toDay);
                }   
            }
            else
            {
                // Collects bare key values from GetDateValue, with brackets, braces and '&'
                // removed.
                string dateValue = "";
                if (isComposed)
                {
                    // A composed name such as "&[a],&[b]" becomes the DAX value list "a,b" inside
                    // the TREATAS braces.
                    string[] composedDates = tuple.Elements[0].UniqueName.Split(',');
                    // Each part is cleaned separately, so "[D].&[a],[D].&[b]" gives "a,b".
                    foreach (string composedDate in composedDates)
                    {
                        dateValue += GetDateValue(composedDate) + ",";
                    }
                    // Trim(',') removes the trailing comma left by the loop, along with any
                    // leading one.
                    dateValue = dateValue.Trim(',');
                }
                else
                {
                    dateValue = GetDateValue(element.UniqueName);
                }

                // daxDateTableName was already filled from the CP dimension above. This tuple's
                // own dimension is therefore used only when both the setting and the CP dimension
                // are empty.
                if (string.IsNullOrEmpty(daxDateTableName))
                {
                    // Trim('[') and Trim(']') each strip from both ends, so "[T]" becomes "T".
                    daxDateTableName = tuple.Elements[0].Dimension.Trim('[').Trim(']');
                }

                // The element's own attribute hierarchy takes precedence over the configured or
                // default column for TREATAS.
                if (!string.IsNullOrEmpty(tuple.Elements[0].LevelAttributeHierarchyName))
                {
                    daxDateTableColumnName = tuple.Elements[0].LevelAttributeHierarchyName;
                }

                // Example: key "k", table "T" and column "C" give "TREATAS ({k}, 'T'[C])".
                result = DAX_SINGLE_TEMPLATE
                            .Replace("<<DIMENSION_UNIQUE_NAME>>", daxDateTableName)
                            .Replace("<<LEAF_ATTRIBUTE_HIERARCHY_NAME>>", daxDateTableColumnName)
                            .Replace("<<DATE_VALUE>>", dateValue);
            }

            // Empty on the range path when no pivotal date matched.
            return result;
        }


        /// <summary>
        /// Builds the DAX-style member reference 'Table'[Column].&amp;[value] for the first element
        /// of the tuple. Ranges use "start:end" and lists are comma-joined. An empty tuple gives an
        /// empty string.
        /// </summary>
        private string ResolveDaxName(Tuple tuple)
        {
            // An empty tuple gives an empty string, which the CP, PP, YTD and PTD Dax properties
            // pass on unchanged.
            if (tuple.Elements.Count == 0)
            {
                return string.Empty;
            }

            string result = string.Empty;
            BaseElement element = tuple.Elements[0];
            // A name with both ':' and ',' takes the range branch. The comma test is used only
            // when there is no ':'.
            bool isRange = element.UniqueName.Contains(":");
            bool isComposed = element.UniqueName.Contains(",");

            // The branch depends on this tuple's own text, so a range YTD still resolves to
            // start:end while CP is a single day.
            if (isRange)
            {
                // Example: "[D].[L].&[a]:[D].[L].&[b]" gives start "a" and end "b". Only the first
                // two ':' parts are read.
                string start = element.UniqueName.Contains(":") ? GetDateValue(element.UniqueName.Split(':')[0]) : "";
                string end = element.UniqueName.Contains(":") ? GetDateValue(element.UniqueName.Split(':')[1]) : "";
                // Unlike ResolveDaxFilterExpression, the table comes from the element's own
                // Dimension and the column from its LevelAttributeHierarchyName. DaxDateTableName
                // and DaxDateTableColumnName are not consulted.
                result = "'<<DIMENSION_UNIQUE_NAME>>'[<<LEAF_ATTRIBUTE_HIERARCHY_NAME>>].&[<<START_DATE_VALUE>>]:'<<DIMENSION_UNIQUE_NAME>>'[<<LEAF_ATTRIBUTE_HIERARCHY_NAME>>].&[<<END_DATE_VALUE>>]"
                                    .Replace("<<DIMENSION_UNIQUE_NAME>>", tuple.Elements[0].Dimension.Trim('[').Trim(']'))
                                    .Replace("<<LEAF_ATTRIBUTE_HIERARCHY_NAME>>", tuple.Elements[0].LevelAttributeHierarchyName)
                                    .Replace("<<START_DATE_VALUE>>", start)
                                    .Replace("<<END_DATE_VALUE>>", end)
                                    ;
            }
            else if (isComposed)
            {
                string[] composedDates = tuple.Elements[0].UniqueName.Split(',');
                foreach (string composedDate in composedDates)
                {
                    string dateValue = GetDateValue(composedDate);
                    // Each key becomes a full reference, joined by commas, for example
                    // "'T'[C].&[a],'T'[C].&[b]".
                    result += "'<<DIMENSION_UNIQUE_NAME>>'[<<LEAF_ATTRIBUTE_HIERARCHY_NAME>>].&[<<DATE_VALUE>>]"
                                .Replace("<<DIMENSION_UNIQUE_NAME>>", tuple.Elements[0].Dimension.Trim('[').Trim(']'))
                                .Replace("<<LEAF_ATTRIBUTE_HIERARCHY_NAME>>", tuple.Elements[0].LevelAttributeHierarchyName)
                                .Replace("<<DATE_VALUE>>", dateValue)
                                + ",";
                }
                // Removes the trailing comma that the loop appends after the last reference.
                result = result.Trim(',');
            }
            else
            {
                // Example: "[D].[L].&[k]" with dimension "[T]" and hierarchy "C" gives
                // "'T'[C].&[k]".
                string dateValue = GetDateValue(element.UniqueName);
                result = "'<<DIMENSION_UNIQUE_NAME>>'[<<LEAF_ATTRIBUTE_HIERARCHY_NAME>>].&[<<DATE_VALUE>>]"
                            .Replace("<<DIMENSION_UNIQUE_NAME>>", tuple.Elements[0].Dimension.Trim('[').Trim(']'))
                            .Replace("<<LEAF_ATTRIBUTE_HIERARCHY_NAME>>", tuple.Elements[0].LevelAttributeHierarchyName)
                            .Replace("<<DATE_VALUE>>", dateValue);
            }

            return result;
        }

        /// <summary>
        /// Keeps only the text after the first '&amp;' and strips every '[', ']', '{', '}' and
        /// '&amp;' from it. For example, "[D].[L].&amp;[key]" becomes "key". With no '&amp;',
        /// IndexOf returns -1 and the whole name is stripped instead. Compound keys such as
        /// "&amp;[a]&amp;[b]" come out joined as "ab".
        /// </summary>
        private static string GetDateValue(string uniqueName)
        {
            int index = uniqueName.IndexOf("&");
            string uniqueNameEnd = uniqueName.Substring(index + 1);
            return uniqueNameEnd.Replace("[", "").Replace("]", "").Replace("{", "").Replace("}", "").Replace("&", "");
        }

        /// <summary>
        /// Null is accepted, because every reader goes through ?. and a Count test, so a null list
        /// behaves like an empty one. Replacing the list does not clear bounds already cached.
        /// </summary>
        public List<DateElementExpression> BeforeRunningTotals
        {
            get => _beforeRunningTotal;
            set => _beforeRunningTotal = value;
        }

        /// <summary>
        /// Null is accepted. TryGetRunningTotal then finds nothing and every period falls back to
        /// its parsed bounds.
        /// </summary>
        public List<DateElementExpression> RunningTotals
        {
            get => _runningTotal;
            set => _runningTotal = value;
        }

        /// <summary>
        /// Returns the expression of the first entry whose DateElement matches exactly, with case,
        /// and has a non-empty expression. Otherwise it returns null, which callers treat like
        /// empty.
        /// </summary>
        private string TryGetRunningTotal(string dateElement)
        {
            DateElementExpression runningTotal = null;
            // Keys are compared exactly, so the lower-case keys passed by the period getters must
            // match the DateElement text. Pivotal date names, by contrast, ignore case.
            runningTotal = RunningTotals?.Find(p => p.DateElement == dateElement && !string.IsNullOrEmpty(p.Expression));
            if (runningTotal != null)
            {
                return runningTotal.Expression;
            }
            return null;
        }
        public DateTime? FirstCPDate
        {
            get => _firstCPDate;
            set
            {
                if (_firstCPDate != value)
                {
                    _firstCPDate = value;
                }
            }
        }

        public DateTime? LastCPDate
        {
            get => _lastCPDate;
            set
            {
                if (_lastCPDate != value)
                {
                    _lastCPDate = value;
                }
            }
        }
        public DateTime? FirstPPDate
        {
            get => _firstPPDate;
            set
            {
                if (_firstPPDate != value)
                {
                    _firstPPDate = value;
                }
            }
        }

        public DateTime? LastPPDate
        {
            get => _lastPPDate;
            set
            {
                if (_lastPPDate != value)
                {
                    _lastPPDate = value;
                }
            }
        }

        /// <summary>
        /// ResolveDaxFilterExpression calls Find on this list without a null check on its
        /// DATESBETWEEN path, so the list must be non-null whenever a range filter is resolved.
        /// </summary>
        public List<PivotalDate> PivotalDates
            {
                get => _pivotalDates;
                set
                {
                    if (_pivotalDates != value)
                    {
                        _pivotalDates = value;
                    }
                }
            }

            /// <summary>
            /// When set, running totals from RunningTotals override the CP, PP, YTD, YTDLY, PTD and
            /// PTDLY members, sets and the Tuple getter. Shift members are not affected.
            /// </summary>
            public bool ConciderRunningTotals { get; set; }
    }
}
