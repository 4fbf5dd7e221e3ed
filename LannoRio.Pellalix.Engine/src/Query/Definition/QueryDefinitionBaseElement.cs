/*
 * Models one element of a query definition (a cube, dimension, hierarchy, level, member, measure,
 * set or calculated member) built from a schema element or another element, and carries its
 * formatting, doc type and sub-cube flags. Each constructor fills the shared identity fields and
 * picks SourceType from the runtime type name of its source. When an element is given a
 * ParentDefinition of kind CalculatedMemberDefinition or ParameterDefinition, two PropertyChanged
 * handlers keep them in step in both directions. The _isUpdatingParent flag stops this element's
 * own handler from pushing again while a push is running, and the equality checks in the setters
 * end each round trip.
 */
#region Using Directives

using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using Pellalix.Common;
using Pellalix.Common.Olap;
using Pellalix.Engine.Query.Definition;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using LannoRio.Pellalix.Engine.General;

#endregion

namespace LannoRio.Pellalix.Engine.Query.Definition
{
    /// <summary>
    /// XmlInclude lets XmlSerializer write and read CalculatedMember instances wherever this type
    /// is declared, and XmlType names the element "DefinitionElement".
    /// </summary>
    [XmlInclude(typeof(CalculatedMember))]
    [XmlType("DefinitionElement")]
	public class QueryDefinitionBaseElement : BaseElement, ICopyableObject
    {
        /// <summary>
        /// True only while the change handler is copying a value to the parent; a change raised on
        /// this element during that copy is not pushed again.
        /// </summary>
        private bool _isUpdatingParent;
        /// <summary>
        /// Flags value: a new element defaults to both CloneOnly and FullModel.
        /// </summary>
        private CopyableObjectType _copyType = CopyableObjectType.CloneOnly | CopyableObjectType.FullModel;
        private ElementSourceType _sourceType = ElementSourceType.None;
		private string _description = string.Empty;
		/// <summary>
		/// Column type is kept as text; it is used as a lookup key in ApplyConfigs.
		/// </summary>
		private string _columnType = "None";
		private string _formatString = string.Empty;
		/// <summary>
		/// Holds null or a GUID string; the DocTypeId setter rejects any other value.
		/// </summary>
		private string docTypeId;
        private QueryDefinitionBaseElement _parentDefinition;
        private bool _isSet;
        private bool _isIncludedInSubCubeWhere;
        private bool _forceSubCubeExpression;
        private bool _excludeFromSort;

        /// <summary>
        /// The other constructors chain here through this(), so the change handler is attached on
        /// every construction path.
        /// </summary>
        public QueryDefinitionBaseElement()
        {
            PropertyChanged += QueryDefinitionBaseElement_PropertyChanged;
        }

        /// <summary>
        /// Copies identity fields from a schema element and uses its unique name as the starting
        /// expression.
        /// </summary>
        public QueryDefinitionBaseElement(Schemas.SchemaBaseElement BaseSchemaElement)
            : this()
        {
            Caption = BaseSchemaElement.Caption;
            CubeName = BaseSchemaElement.CubeName;
            Dimension = BaseSchemaElement.Dimension;
            Hierarchy = BaseSchemaElement.Hierarchy;
            UniqueName = BaseSchemaElement.UniqueName;
            Name = BaseSchemaElement.Name;
            ImageKey = BaseSchemaElement.ImageKey;
            Expression = BaseSchemaElement.UniqueName;
            // The kind is chosen by the simple runtime type name, not by a type check, so any type
            // with another name, including a subclass, falls through to CalculatedMember.
            switch (BaseSchemaElement.GetType().Name)
            {
                case "Measure":
                    SourceType = ElementSourceType.Measure;
                    break;
                case "Member":
                    SourceType = ElementSourceType.Member;
                    break;
                case "Level":
                    SourceType = ElementSourceType.Level;
                    break;
                case "Dimension":
                    SourceType = ElementSourceType.Dimension;
                    break;
                case "Hierarchy":
                    SourceType = ElementSourceType.Hierarchy;
                    break;
                case "Cube":
                    SourceType = ElementSourceType.Cube;
                    break;
                case "Set":
                    SourceType = ElementSourceType.Set;
                    break;
                default:
                    SourceType = ElementSourceType.CalculatedMember;
                    break;
            }

            PropertyChanged += QueryDefinitionBaseElement_PropertyChanged;
        }

        /// <summary>
        /// Copies identity fields and the query connection from another element, then derives
        /// Expression and SourceType the same way as the schema constructor.
        /// </summary>
        public QueryDefinitionBaseElement(BaseElement BaseElement)
       : this()
        {
            Caption = BaseElement.Caption;
            CubeName = BaseElement.CubeName;
            Dimension = BaseElement.Dimension;
            Hierarchy = BaseElement.Hierarchy;
            UniqueName = BaseElement.UniqueName;

            // A calculated member with no unique name takes its Name as UniqueName, so Expression
            // below is never built from an empty unique name for such a member.
            if (BaseElement is CalculatedMember && string.IsNullOrEmpty(UniqueName))
            {
                UniqueName = BaseElement.Name;
            }

            Name = BaseElement.Name;
            ImageKey = BaseElement.ImageKey;
            QueryConnection=  BaseElement.QueryConnection;
            Expression = UniqueName;
            // Unlike the schema constructor, this switch also recognises "KPIMember".
            switch (BaseElement.GetType().Name)
            {
                case "Measure":
                    SourceType = ElementSourceType.Measure;
                    break;
                case "Member":
                    SourceType = ElementSourceType.Member;
                    break;
                case "Level":
                    SourceType = ElementSourceType.Level;
                    break;
                case "Dimension":
                    SourceType = ElementSourceType.Dimension;
                    break;
                case "Hierarchy":
                    SourceType = ElementSourceType.Hierarchy;
                    break;
                case "Cube":
                    SourceType = ElementSourceType.Cube;
                    break;
                case "Set":
                    SourceType = ElementSourceType.Set;
                    break;
				case "KPIMember":
					SourceType = ElementSourceType.KPIMember;
					break;
				default:
                    SourceType = ElementSourceType.CalculatedMember;
                    break;
            }

            PropertyChanged += QueryDefinitionBaseElement_PropertyChanged;
        }

        /// <summary>
        /// Forwards this element's changes to its parent, but only when the parent is a
        /// CalculatedMemberDefinition or ParameterDefinition.
        /// </summary>
        void QueryDefinitionBaseElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsSpecialCalculatedMember is computed, so listeners bound to it are told to re-read
            // it when the name changes.
            if (e.PropertyName.Equals("Name"))
            {
                RaisePropertyChanged("IsSpecialCalculatedMember");
            }
            if (ParentDefinition != null)
            {
                // Elements from Source Types CalculatedMemberDefinition or ParameterDefinition will update 
                // ParentDefinition properties to synchronize with detail tabs when check-in
                if (ParentDefinition.SourceType != ElementSourceType.CalculatedMemberDefinition && (ParentDefinition.SourceType != ElementSourceType.ParameterDefinition))
                    return;

                // Setting the parent's property raises the parent's PropertyChanged, which runs
                // _parentDefinition_PropertyChanged here and may set this element again; the flag
                // keeps that nested change from starting another push.
                if (!_isUpdatingParent)
                {
                    _isUpdatingParent = true;

                    CalculatedMember thisElementCalcMember = this as CalculatedMember;
                    CalculatedMember parentElementCalcMember = ParentDefinition as CalculatedMember;

                    // Property names are compared in lower case, so "DocTypeId" matches the
                    // "doctypeid" case.
                    switch (e.PropertyName.ToLower())
                    {
                        case "name":
                            ParentDefinition.Name = Name;
                            break;
                        case "uniquename":
                            ParentDefinition.UniqueName = UniqueName;
                            break;
                        case "caption":
                            ParentDefinition.Caption = Caption;
                            break;
                        // An equal expression stops here, which ends the round trip between this
                        // element and its parent. Otherwise the parent is updated and Expression
                        // is raised again on this element.
                        case "expression":
                            if (ParentDefinition.Expression.Equals(this.Expression))                            
                                break;                            
                                ParentDefinition.Expression = Expression;
                                RaisePropertyChanged("Expression");                            
                            break;
                        case "description":
                            ParentDefinition.Description = Description;
                            break;
                        case "dimension":
                            ParentDefinition.Dimension = Dimension;
                            break;
                        case "hierarchy":
                            ParentDefinition.Hierarchy = Hierarchy;
                            break;
                        // Comments, ColumnType, DocTypeId and FormatString are copied only when
                        // both this element and the parent are CalculatedMember instances; in
                        // every other case the change is not forwarded.
                        case "comments":
                            if (thisElementCalcMember != null && parentElementCalcMember != null)
                                parentElementCalcMember.Comments = thisElementCalcMember.Comments;
                            break;
                        case "columntype":
                            if (thisElementCalcMember != null && parentElementCalcMember != null)
                                parentElementCalcMember.ColumnType = thisElementCalcMember.ColumnType;
                            break;
                        case "doctypeid":
                            if (thisElementCalcMember != null && parentElementCalcMember != null)
                                parentElementCalcMember.DocTypeId = thisElementCalcMember.DocTypeId;
                            break;
                        case "isset":
                            ParentDefinition.IsSet = IsSet;
                            break;
						case "formatstring":
							if (thisElementCalcMember != null && parentElementCalcMember != null)
								parentElementCalcMember.FormatString = thisElementCalcMember.FormatString;
							break;
					}

                    // Reset after the switch so that the next change from outside is pushed again.
                    _isUpdatingParent = false;
                }
            }
        }

        #region Properties

        /// <summary>
        /// Excluded from XML, JSON and BSON serialization, so a deserialized element keeps the
        /// field's default flags.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public CopyableObjectType CopyType
        {
            get
            {
                return _copyType;
            }

            set
            {
                _copyType= value;
            }
        }

        /// <summary>
        /// Type that represents this element term, example Cube, Member, Measure, CalculatedMember
        /// </summary>
        public ElementSourceType SourceType
        {
            get
            {
                return _sourceType;
            }
            set
            {
                _sourceType = value;
            }
        }

        public bool IsLevel
        {
            get
            {
                return SourceType == ElementSourceType.Level;
            }
        }

        /// <summary>
        /// Query definition expression
        /// </summary>
        public override string Expression
        {

            get
            {
                return base.Expression;
            }

            set
            {
                base.Expression = value;
            }
        }


        /// <summary>
        /// For an element with SourceType None, a name is built from the hierarchy or dimension.
        /// For example, with Hierarchy "H" and Name "N" this returns "H.N". A set returns Name
        /// alone. Any other source type returns Expression.
        /// </summary>
        public String ExpressionOrName
        {
            get
            {

                if (SourceType == ElementSourceType.None)
                {
                    if (IsSet)
                    {
                        return Name;
                    }
                    if (!string.IsNullOrEmpty(Hierarchy))
                    {
                        return Hierarchy + "." + Name;
                    }
                    if (!string.IsNullOrEmpty(Dimension))
                    {
                        return Dimension + "." + Name;
                    }
                    return Name;
                }

                return Expression;
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                // The event is raised only on a real change, which also stops the parent and child
                // from copying the same value back and forth.
                if (_description!= value)
                {
                    _description = value;
                    RaisePropertyChanged("Description");
                }
            }
        }

        public string ColumnType
        {
            get
            {
                return _columnType;
            }
            set
            {
                if (_columnType != value)
                {
                    _columnType = value;
                    // Expression is raised as well, so listeners bound to the expression are
                    // notified when the column type changes.
                    RaisePropertyChanged("ColumnType");
					RaisePropertyChanged("Expression");
                }
            }
        }

        public string DocTypeId
        {
            get
            {
                return docTypeId;
            }
            set
            {
                // Null is accepted and clears the doc type. A non-null value that does not parse
                // as a GUID, such as "abc", is dropped without error and the old value stays.
                Guid guid;
                if (value != null && !Guid.TryParse(value, out guid))
                    return;

                if (docTypeId != value)
                {
                    docTypeId = value;
                    // HasDocType and Expression depend on this value, so their listeners are
                    // notified too.
                    RaisePropertyChanged("DocTypeId");
                    RaisePropertyChanged("HasDocType");
					RaisePropertyChanged("Expression");
				}
            }
        }

        public bool HasDocType
        {
            get
            {
                // Any non-blank stored value counts as a doc type; the setter only stores null or
                // GUID strings.
                return !string.IsNullOrWhiteSpace(docTypeId);
            }
        }
        /// <summary>
        /// Source element is bound to its parent definition: for parent definitions of type CalculatedMemberDefinition or ParameterDefinition,
        /// attribute changes are reflected on the ParentDefinition and vice versa
        /// </summary>
        public QueryDefinitionBaseElement ParentDefinition
        {
            get
            {
                return _parentDefinition;
            }
            set
            {
                // The old parent is unsubscribed before the new one is hooked, so this element
                // only follows changes from its current parent.
                if (_parentDefinition != null)
                    _parentDefinition.PropertyChanged -= _parentDefinition_PropertyChanged;

                _parentDefinition = value;

                if (_parentDefinition != null)
                    _parentDefinition.PropertyChanged += _parentDefinition_PropertyChanged;

                // HasParentDefinition and AllowChangeName are computed from the parent, so their
                // listeners are notified on every assignment, even when the same parent is
                // assigned again.
                RaisePropertyChanged("ParentDefinition");
                RaisePropertyChanged("HasParentDefinition");
                RaisePropertyChanged("AllowChangeName");
            }
        }

        public bool AllowChangeName
        {
            get
            {
                // Renaming is allowed only for an element with no parent that is neither a special
                // calculated member nor a date picker member.
                return ParentDefinition == null && !IsSpecialCalculatedMember && !IsDatePickerMember;
            }
        }

        public bool HasParentDefinition
        {
            get
            {
                return ParentDefinition != null;
            }
        }

        /// <summary>
        /// Element is set
        /// </summary>
        public bool IsSet
        {
            get
            {
                return _isSet;
            }
            set
            {
                if (_isSet != value)
                {
                    _isSet = value;
                    RaisePropertyChanged("IsSet");
                }
            }
        }

        /// <summary>
        /// This element is part SubCubeWhere expression
        /// </summary>
        public bool IsIncludedInSubCubeWhere
        {
            get
            {
                return _isIncludedInSubCubeWhere;
            }
            set
            {
                if (_isIncludedInSubCubeWhere != value)
                {
                    _isIncludedInSubCubeWhere = value;
                    RaisePropertyChanged("IsIncludedInSubCubeWhere");
                }
            }
        }

        public bool ForceSubCubeExpression
        {
            get
            {
                return _forceSubCubeExpression;
            }
            set
            {
                if (_forceSubCubeExpression != value)
                {
                    _forceSubCubeExpression = value;
                    RaisePropertyChanged("ForceSubCubeExpression");
                }
            }
        }

        /// <summary>
        /// This element is excluded from the server sort, if sort by column
        /// </summary>
        public bool ExcludeFromSort
        {
            get
            {
                return _excludeFromSort;
            }
            set
            {
                if (_excludeFromSort != value)
                {
                    _excludeFromSort = value;
                    RaisePropertyChanged("ExcludeFromSort");
                }
            }
        }

        public bool IsSpecialCalculatedMember
        {
            get
            {
                // The check is made on UniqueName by SpecialMembersHelper, not on Name.
                return SpecialMembersHelper.IsUniqueNameSpecialMember(UniqueName);
            }
        }

        public bool IsSpecialCalculatedMemberBasedOnColumn
        {
            get
            {
                return SpecialMembersHelper.IsUniqueNameSpecialMemberBasedOnColumn(UniqueName);
            }
        }

        /// <summary>
        /// Is date picker calculated member
        /// </summary>
        public bool IsDatePickerMember
        {
            get
            {
                // A date picker member is recognised only by the "DP_" prefix of its unique name.
                return UniqueName.StartsWith("DP_");
            }
        }


        public string FormatString
        {
            get
            {
                return _formatString;
            }
            set
            {
                if (_formatString != value)
                {
                    _formatString = value;
                    RaisePropertyChanged("FormatString");
					// Expression is raised as well, as in ColumnType, so listeners bound to the
					// expression are notified of format changes.
					RaisePropertyChanged("Expression");
				}
            }
        }
		#endregion

        #region ICopyableObject Members

        /// <summary>
        /// MemberwiseClone makes a shallow copy: reference fields such as the parent definition are
        /// shared with the source, not duplicated.
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone() as QueryDefinitionBaseElement;
        }

        /// <summary>
        /// Builds the same shallow copy as Clone.
        /// </summary>
        public object Copy()
        {
            return MemberwiseClone() as QueryDefinitionBaseElement;
        }

        #endregion

        /// <summary>
        /// Pulls changes from the parent into this element, under the same parent-type rule as the
        /// forward handler.
        /// </summary>
        void _parentDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (ParentDefinition == null)
                return;

            // Elements from Source Types CalculatedMemberDefinition or ParameterDefinition will update 
            // ParentDefinition properties to synchronize with detail tabs when check-in
            if (ParentDefinition.SourceType != ElementSourceType.CalculatedMemberDefinition && (ParentDefinition.SourceType != ElementSourceType.ParameterDefinition))
                return;


            CalculatedMember thisElementCalcMember = this as CalculatedMember;
            CalculatedMember parentElementCalcMember = ParentDefinition as CalculatedMember;

            // Dimension and Hierarchy have no case here, so parent changes to them are not copied
            // into this element.
            switch (e.PropertyName.ToLower())
            {

                case "name":
                    Name = ParentDefinition.Name;
                    break;
                case "uniquename":
                    UniqueName = ParentDefinition.UniqueName;
                    break;
                case "caption":
                    Caption = ParentDefinition.Caption;
                    break;
                case "expression":
                    // An equal expression is skipped. When the expression differs, the setter on
                    // this element raises its change event, which the forward handler then
                    // compares with the parent and stops.
                    if (this.Expression.Equals(ParentDefinition.Expression))                        
                        break;                    
                         Expression = ParentDefinition.Expression;                    
                    break;
                case "description":
                    Description = ParentDefinition.Description;
                    break;
                case "comments":
                    if (thisElementCalcMember != null && parentElementCalcMember != null)
                        thisElementCalcMember.Comments = parentElementCalcMember.Comments;
                    break;
                case "columntype":
                    if (thisElementCalcMember != null && parentElementCalcMember != null)
                        thisElementCalcMember.ColumnType = parentElementCalcMember.ColumnType;
                    break;
                case "doctypeid":
                    if (thisElementCalcMember != null && parentElementCalcMember != null)
                        thisElementCalcMember.DocTypeId = parentElementCalcMember.DocTypeId;
                    break;
                case "isset":
                    IsSet = ParentDefinition.IsSet;
                    break;
				case "formatstring":
					if (thisElementCalcMember != null && parentElementCalcMember != null)
						thisElementCalcMember.FormatString = parentElementCalcMember.FormatString;
					break;
			}
        }


        /// <summary>
        /// Replaces FormatString with the value the settings engine returns for calculated members,
        /// keyed by this element's ColumnType and "FormatString". The current format string and an
        /// empty default are passed in, and the setter raises events only if the returned value
        /// differs.
        /// </summary>
        internal void ApplyConfigs(SettingsEngine settingsEngine)
		{
			FormatString = settingsEngine.Get(FormatString, string.Empty, LannoRio.Pellalix.Engine.General.ObjectType.CalculatedMember, ColumnType, "FormatString");
		}
    }

}
