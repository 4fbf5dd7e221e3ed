/*
 * Holds the state of one filter applied to a query: the filter it belongs to, the member it
 * selects (as elements of a Tuple, or as a single SqlMemberName for simple filters), the DAX name
 * and value paths, and the outcome of validating the member. Constructors set the identifying
 * fields and, except for the simple-filter one, append one element to the lazily created Tuple.
 * Most properties are backing-field accessors marked for XML serialization, while a few are kept
 * out of XML, JSON and BSON and so exist only in memory. Clone copies the item, replacing its
 * Tuple with the result of Tuple.Clone while still sharing the DAX lists. A separate flat class
 * carries the values of a custom filter as plain auto-properties.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.Query.State
{
    using System.Runtime.Serialization;

    using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;


    [XmlInclude(typeof(DatePickerAppliedFilterItem))]
    [KnownType(typeof(DatePickerAppliedFilterItem))]
    public partial class AppliedFilterItem
    {
        /// <summary>
        /// The values are spaced by ten, so code that stores or compares them as integers sees 10,
        /// 20, 30 and 40, and no member has the value 0.
        /// </summary>
        public enum ValidationResults
        {
            NotValidated = 10,
            ValidationOK = 20,
            ValidationFailed = 30, // For allowed members, we either return zero rows, or if, all members are failing validations, we want a distinct result - also for blocked members - ValidationFailedLevelViolation has precedence over ValidationFailed
            ValidationFailedLevelViolation = 40  // Must be only used allowed members
        }
        #region StateVariables

        /// <summary>
        /// String fields start as string.Empty, so getters return empty text for anything never
        /// set; the constructor with optional arguments relies on this by assigning only non-empty
        /// values.
        /// </summary>
        private string _filterID = string.Empty;
        private string _filterCaption = string.Empty;
        private FilterType _filterType = FilterType.Undefined;
        private Tuple _tuple;
        private string _sqlMemberName = string.Empty;
        private string _daxName = string.Empty;
        /// <summary>
        /// The three DAX lists have no initializer and their getters do not create one, so they
        /// stay null until assigned and callers must check before iterating.
        /// </summary>
        private List<string> _daxNamePath;
        private List<string> _daxValuePath;
        private List<string> _daxTuple;
        /// <summary>
        /// The explicit initializer matters because ValidationResults has no member with value 0,
        /// so an uninitialized field would hold an unnamed value instead of NotValidated.
        /// </summary>
        private AppliedFilterItem.ValidationResults _validationResult = AppliedFilterItem.ValidationResults.NotValidated;
        private string _validationMessage = string.Empty;
        private MDXLevels _level = MDXLevels.Undefined;
        private string _leafAttributeHierarchy = string.Empty;
        private string _baseDimensionLevel = string.Empty;
        private MDXKeys _key;
        private bool _returnOnlySelectedMember;
        private FilterAssociationType _filterAssociationType = FilterAssociationType.AND;
        private string _caption = string.Empty;
        private string _connectionID = string.Empty;
        private string _cubeName = string.Empty;
        private string _levelName = string.Empty;
        private int _filterSortOrder;
        private bool _usedInDynamicParameter;
        private bool _isFreeTextFilterMember;
        private bool _escapeResolvedMember;
        private bool _returnMdxValueWhenResolvingFails;
        private SubCubeBehavior subCubeBehavior;
        #endregion
        #region constructors
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// deserializing; everything here then keeps its field initializer until the serializer
        /// sets it.
        /// </summary>
        public AppliedFilterItem()
        {
        }

        /// <summary>
        /// A call with exactly four strings binds here rather than to the next overload, because C#
        /// prefers the candidate that leaves no optional argument omitted; the element added
        /// therefore gets no Caption. Reading Tuple creates it on first access, so no null check is
        /// needed.
        /// </summary>
        public AppliedFilterItem(string FilterID, string Dimension, string Hierarchy, string UniqueName )
        {
            this.FilterID = FilterID;
            this.Tuple.Elements.Add(new QueryStateBaseElement() { Dimension = Dimension, Hierarchy = Hierarchy, UniqueName = UniqueName });
        }

        /// <summary>
        /// Each optional value replaces the empty-string default only when it is non-empty, so
        /// passing null or "" leaves FilterCaption, ConnectionID, CubeName and Caption as
        /// string.Empty. A non-empty CubeName also makes OriginatesFromMdxFilter return true.
        /// </summary>
        public AppliedFilterItem(string FilterID, string Dimension, string Hierarchy, string UniqueName, string ConnectionID = null, string CubeName = null, string FilterCaption=null, string FilterItemCaption=null)
        {
            this.FilterID = FilterID;
            if (!string.IsNullOrEmpty(FilterCaption)) this.FilterCaption = FilterCaption;
            if (!string.IsNullOrEmpty(ConnectionID)) this.ConnectionID = ConnectionID;
            if (!string.IsNullOrEmpty(CubeName)) this.CubeName = CubeName;
            if (!string.IsNullOrEmpty(FilterItemCaption)) this.Caption = FilterItemCaption;
            // Unlike the item's own Caption, the element's Caption is assigned unconditionally.
            // Example: new AppliedFilterItem("F1", "D", "H", "[D].[H].&[1]", CubeName: "Sales")
            // binds here because of the named argument, leaving the item's Caption empty and the
            // element's Caption null.
            this.Tuple.Elements.Add(new QueryStateBaseElement() { Dimension = Dimension, Hierarchy = Hierarchy, UniqueName = UniqueName , Caption=FilterItemCaption});
            


        }
        /// <summary>
        /// Wraps an element the caller already built; nothing else is set, so Caption, ConnectionID
        /// and CubeName stay empty and OriginatesFromMdxFilter is false.
        /// </summary>
        public AppliedFilterItem(string FilterID, QueryStateBaseElement Element)
        {
            this.FilterID = FilterID;
            this.Tuple.Elements.Add(Element);
        }

        // Used for simple filters
        public AppliedFilterItem(string FilterID, string memberName)
        {
            // Simple filters identify their member only through SqlMemberName; no element is
            // added, and the Tuple is created empty only when something later reads it.
            this.FilterID = FilterID;
            this.SqlMemberName = memberName;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Each setter in this class compares with the current value before assigning; since
        /// nothing else happens in the branch, the result is the same as a plain assignment.
        /// </summary>
        [XmlAttribute("FilterID")]
        public string FilterID
        {
            set
            {
                if (_filterID != value)
                {
                    _filterID = value;
                }
            }
            get
            {
                return _filterID;
            }
        }

        [XmlAttribute("FilterCaption")]
        public string FilterCaption
        {
            set
            {
                if (_filterCaption != value)
                {
                    _filterCaption = value;
                    
                }
            }
            get
            {
                return _filterCaption;
              

            }
        }

        [XmlAttribute("FilterType")]
        public FilterType FilterType
        {
            set
            {
                if (_filterType != value)
                {
                    _filterType = value;
                }
            }
            get
            {
                return _filterType;
            }
        }

        [XmlElement("Tuple")]
        public Tuple Tuple
        {
            set
            {
                // The comparison is by reference; assigning null clears the field, and the next
                // read of Tuple returns a fresh empty Tuple instead of null.
                if (!ReferenceEquals(_tuple,value))
                {
                    _tuple = value;
                }
            }
            get
            {
                // The getter stores the Tuple it creates, so callers never see null, and even a
                // read-only access such as serialization or Clone leaves the item holding a Tuple.
                return this._tuple ?? (this._tuple = new Tuple());
            }
        }


        [XmlAttribute("SqlMemberName")]
        public string SqlMemberName
        {
            set
            {
                if (_sqlMemberName != value)
                {
                    _sqlMemberName = value;
              
                }
            }
            get
            {
                return _sqlMemberName;
            }
        }

        //DAX - here we return back the Tabular equivalent hierarchy name for the unique name and for the current level.
        [XmlAttribute("DaxName")]
        public string DaxName
        {
            set
            {
                if (_daxName != value)
                {
                    _daxName = value;

                }
            }
            get
            {
                return _daxName;
            }
        }

        //At the lower levels of a filter all the parents are injected as a tuple -> NamePath
        //So if we have filter : [Customer]->[Year]->[Quarter]->[Sales Reason Type], and Quarter = 'Q1', then we add the three
        //parents [Customer]->[Year]->[Quarter] to the tuple (this is to ensure filter context and also is needed by Fabric)
        //tuple = {[Customer A], [Year 2008], [Quarter 2008-Q1]} and we have the following NamePath = {[Customer], [Year], [Quarter]}
        //We want to filter on [Sales Reason Type], so DaxName = [Sales Reason Type]
        [XmlAttribute("DaxNamePath")]
        public List<string> DaxNamePath
        {
            set
            {
                // Lists are compared by reference, so assigning a different list with equal
                // contents still replaces the field; the getter hands out the stored list itself,
                // so a caller that adds to it changes this item too.
                if (!ReferenceEquals(_daxNamePath, value))
                {
                    _daxNamePath = value;

                }
            }
            get
            {
                return _daxNamePath;
            }
        }

        //Same as above, but here we have the MDX values of the above hierarchies, so we can use them in [TableN][ColumnN] IN {'member1', 'member2',...'memberN'} type
        // expression
        [XmlAttribute("DaxValuePath")]
        public List<string> DaxValuePath
        {
            set
            {
                if (!ReferenceEquals(_daxValuePath, value))
                {
                    _daxValuePath = value;

                }
            }
            get
            {
                return _daxValuePath;
            }
        }

        //The member path that we have below the current filter, if filter = "[Customer]->[Year]->[Quarter]->[Sales Type]",
        //then DaxName = [Sales Type] and DaxTuple = [Year]->[Quarter]->[Sales Type]-
        [XmlAttribute("DaxTuple")]
        public List<string> DaxTuple
        {
            set
            {
                if (!ReferenceEquals(_daxTuple, value))
                {
                    _daxTuple = value;
                }
            }
            get
            {
                return _daxTuple;
            }
        }

        
        [XmlAttribute("ValidationResult")]
        public AppliedFilterItem.ValidationResults ValidationResult
        {
            set
            {
                if (_validationResult != value)
                {
                    _validationResult = value;
                }
            }
            get
            {
                return _validationResult;
            }
        }

        [XmlAttribute("ValidationMessage")]
        public string ValidationMessage
        {
            set
            {
                if (_validationMessage != value)
                {
                    _validationMessage = value;
                }
            }
            get
            {
                return _validationMessage;
            }
        }

        [XmlAttribute("Level")]
        public MDXLevels Level
        {
            set
            {
                if (_level != value)
                {
                    _level = value;
                }
            }
            get
            {
                return _level;
            }
        }

        [XmlAttribute("LeafAttributeHierarchy")]
        public string LeafAttributeHierarchy
        {
            set
            {
                if (_leafAttributeHierarchy != value)
                {
                    _leafAttributeHierarchy = value;
                }
            }
            get
            {
                return _leafAttributeHierarchy;
            }
        }

        [XmlAttribute("Key")]
        public MDXKeys Key
        {
            set
            {
                if (_key != value)
                {
                    _key = value;
                }
            }
            get
            {
                return _key;
            }
        }

        [XmlAttribute("BaseDimensionLevel")]
        public string BaseDimensionLevel
        {
            set
            {
                if (_baseDimensionLevel != value)
                {
                    _baseDimensionLevel = value;
                }
            }
            get
            {
                return _baseDimensionLevel;
            }
        }
        // The normal behavior when applying a filter is to return member descendants excluding the filter member itself
        // When the following is set to true, only the actual member on the axis or filter is returned.
        // This is usefull for example in report tabs title members
        public bool ReturnOnlySelectedMember
        {
            // This property carries no XmlAttribute, so XmlSerializer writes it as a child element
            // instead of an attribute; the same holds for the other unattributed public properties
            // that follow.
            set
            {
                if (_returnOnlySelectedMember != value)
                {
                    _returnOnlySelectedMember = value;
                }
            }
            get
            {
                return _returnOnlySelectedMember;
            }
        }

        [XmlAttribute("FilterAssociationType")]
        public FilterAssociationType FilterAssociationType
        {
            set
            {
                if (_filterAssociationType != value)
                {
                    _filterAssociationType = value;
                }
            }
            get
            {
                return _filterAssociationType;
            }
        }

        [XmlAttribute("Caption")]
        public string Caption
        {
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                }
            }
            get
            {
                return _caption;
            }
        }

        [XmlAttribute("ConnectionID")]
        public string ConnectionID
        {
            set
            {
                if (_connectionID != value)
                {
                    _connectionID = value;
                }
            }
            get
            {
                return _connectionID;
            }
        }


        [XmlAttribute("CubeName")]
        public string CubeName
        {
            set
            {
                if (_cubeName != value)
                {
                    _cubeName = value;
                }
            }
            get
            {
                return _cubeName;
            }
        }

        [XmlAttribute("LevelName")]
        public string LevelName
        {
            set
            {
                if (_levelName != value)
                {
                    _levelName = value;
                }
            }
            get
            {
                return _levelName;
            }
        }
        [XmlAttribute("FilterSortOrder")]
        public int FilterSortOrder
        {
            set
            {
                if (_filterSortOrder != value)
                {
                    _filterSortOrder = value;
                }
            }
            get
            {
                return _filterSortOrder;
            }
        }
        /// <summary>
        /// Ignored by XML, JSON and BSON serialization, so the flag is never persisted and reads
        /// false on any object rebuilt by those serializers.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool UsedInDynamicParameter
        {
            set
            {
                if (_usedInDynamicParameter != value)
                {
                    _usedInDynamicParameter = value;
                }
            }
            get
            {
                return _usedInDynamicParameter;
            }
        }

        /// <summary>
        /// Derived from CubeName with no setter and ignored by all three serializers, so it is not
        /// stored but recomputed from the CubeName that was deserialized.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool OriginatesFromMdxFilter
        {
            /*
             * When CubeName is filled in, that means that this was appended to the filter at the outset,
             * under DoFilterResolving when the input filter is an MDX filter.
             */
            get
            {
                // IsNullOrEmpty treats both null and "" as not originating from MDX, which matters
                // because the public CubeName setter accepts null. Example: CubeName "" gives
                // false, CubeName "Sales" gives true.
                if (!string.IsNullOrEmpty(CubeName))
                {
                    return true;
                }
                return false;
            }

        }
        public bool IsFreeTextFilterMember
        {
            set
            {
                if (_isFreeTextFilterMember != value)
                {
                    _isFreeTextFilterMember = value;
                }
            }
            get
            {
                return _isFreeTextFilterMember;
            }
        }




        public bool EscapeResolvedMember
        {
            set
            {
                if (_escapeResolvedMember != value)
                {
                    _escapeResolvedMember = value;
                }
            }
            get
            {
                return _escapeResolvedMember;
            }
        }
        #region OLEDB‐MDX - Custom filter resolved service does not always result in messy strings
        public bool ReturnMdxValueWhenResolvingFails
        {
            set
            {
                if (_returnMdxValueWhenResolvingFails != value)
                {
                    _returnMdxValueWhenResolvingFails = value;
                }
            }
            get
            {
                return _returnMdxValueWhenResolvingFails;
            }
        }

        #endregion
        #endregion

        #region Combined properties

        /// <summary>
        /// The backing field has no initializer, so it holds default(SubCubeBehavior) until a value
        /// is assigned.
        /// </summary>
        public SubCubeBehavior SubCubeBehavior
        {
            set
            {
                if (subCubeBehavior != value)
                {
                    subCubeBehavior = value;
                }
            }
            get
            {
                return subCubeBehavior;
            }
        }

        #endregion


        /// <summary>
        /// MemberwiseClone copies every field shallowly, so strings, enums and flags are
        /// independent afterwards, but DaxNamePath, DaxValuePath and DaxTuple still point at the
        /// same lists as the original. Only the Tuple reference is then swapped for whatever
        /// Tuple.Clone returns.
        /// </summary>
        public AppliedFilterItem Clone()
        {
            // MemberwiseClone keeps the runtime type, so cloning a DatePickerAppliedFilterItem
            // yields a DatePickerAppliedFilterItem with its own fields copied shallowly as well.
            var clone = (AppliedFilterItem)this.MemberwiseClone();
            // Reading this.Tuple on the original creates an empty Tuple there first if it had
            // none, so Clone can change the source item in that one respect.
            clone.Tuple = this.Tuple.Clone();
            return clone;
        }
    }

    /// <summary>
    /// Flat carrier for a custom filter: every member is an auto-property without an initializer,
    /// so the strings and EqualityComparer start null and ImpersonateMember starts false, and
    /// nothing here checks or combines the values.
    /// </summary>
    public class AppliedCustomFilterItem
    {
        public string FilterID { get; set; }

        public string FilterCaption { get; set; }

        public string Caption { get; set; }

        public string CubeName { get; set; }

        public string Dimension { get; set; }

        public string Hierarchy { get; set; }

        public string Value01 { get; set; }

        public string Value02 { get; set; }

        public string ConnectionID { get; set; }

        public string Template { get; set; }
        public string Level { get; set; }

        public string Measure { get; set; }

        public bool ImpersonateMember { get; set; }

        public CustomFilterEqualityComparer EqualityComparer {get;set;}
    }
}
