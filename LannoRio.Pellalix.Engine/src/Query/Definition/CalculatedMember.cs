/*
 * Models a calculated measure in a query definition. It starts in the [Measures] dimension and
 * hierarchy, copies each new Name into UniqueName, and shows Name when no caption is given. Its
 * Expression is returned in braces when the member is a set, and as empty when it only repeats the
 * unique name. The static GetIndexForFirstSpecialMember returns the position of the first
 * date-picker or special calculated member, which AddItem uses to keep those members after
 * ordinary ones. The folder number and folder name have Reset methods that write the fields
 * without raising notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using MongoDB.Bson.Serialization.Attributes;
using Pellalix.Common.Olap;

namespace LannoRio.Pellalix.Engine.Query.Definition	
{
    public class CalculatedMember : QueryDefinitionBaseElement
    {
        public CalculatedMember()
            : base()
        {
            this.Dimension = "[Measures]";
            this.Hierarchy = "[Measures]";
            this.CopyType = global::Pellalix.Common.CopyableObjectType.CalculatedMember;
        }

        private string _caption = string.Empty;
        public override string Caption
        {
            get
            {
                // A null or empty caption falls back to Name, so clearing the caption makes it
                // follow Name again.
                if (string.IsNullOrEmpty(_caption))
                {
                    return this.Name;
                }                

                return _caption;
            }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    this.RaisePropertyChanged("Caption");
                }
            }
        }
        private string _name = string.Empty;
        public override string Name
        {

            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    // Renaming also rewrites UniqueName, replacing any value assigned to it
                    // separately.
                    this.UniqueName = value; 
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        private string _comments = string.Empty;
        public string Comments
        {
            get
            {
                return _comments;
            }
            set {
                if (_comments != value)
                {                    
                    _comments = value;
                    RaisePropertyChanged("Comments");
                    RaisePropertyChanged("Expression");
                }
            }
        }
		
        public override string Expression
        {
            get
            {
                string returnMe = base.Expression;

                // For sets, braces are added only where missing. Example: [D].[A],[D].[B] becomes
                // {[D].[A],[D].[B]}, while a value already in braces is unchanged.
                if (IsSet)
                {                    
                    if (!returnMe.StartsWith("{"))
                    {
                        returnMe = "{" + returnMe;
                    }
                    if (!returnMe.EndsWith("}"))
                    {
                        returnMe = returnMe + "}";
                    }
                }

                // The comparison uses the text after any braces were added, and an expression
                // equal to UniqueName is returned as empty.
                if (returnMe == this.UniqueName)
                {
                    return string.Empty;
                }
                else
                {
                    return returnMe;
                }                
            }
            set
            {
                base.Expression = value;
            }
        }

        public override bool Validate()
        {
            // Set members skip the check and always pass. Others need a non-empty Hierarchy and a
            // Dimension that is neither empty nor [], and a failure stores a message naming the
            // caption.
            if (!this.IsSet)
            {
                if (string.IsNullOrEmpty(this.Hierarchy) || string.IsNullOrEmpty(this.Dimension) || this.Dimension =="[]")
                {
                    this.ValidationMessage = "All calculated members need to have Hierarchy and Dimension set. " + this.Caption + " is missing one of them.";
                    return false;
                }
            }
            return true; 
        }

        public override object Clone()
        {
            // Builds a new member property by property rather than memberwise.
            var ret = new CalculatedMember();
            ret.FormatString = this.FormatString;
            // Reads through the Caption getter, so a member without a caption gives its clone an
            // explicit caption equal to its Name.
            ret.Caption = this.Caption;
            ret.SourceType = this.SourceType;
            ret.Description = this.Description;
            ret.Comments = this.Comments;
            ret.ColumnType = this.ColumnType;
            ret.DocTypeId = this.DocTypeId;
            ret.CalcMemberFolderName = this.CalcMemberFolderName;
            ret.CalcMemberFolderNo = this.CalcMemberFolderNo;
            // CalcMemberFolders, QueryConnection and ParentDefinition are copied as references, so
            // the clone shares them.
            ret.CalcMemberFolders = this.CalcMemberFolders;
            ret.CopyType = this.CopyType;
            ret.CubeName = this.CubeName;            
            ret.IsIncludedInSubCubeWhere = this.IsIncludedInSubCubeWhere;
            ret.DatabaseName = this.DatabaseName;
            ret.Dimension = this.Dimension;
            ret.UniqueName = this.UniqueName;
            ret.EntityTypeOtherThanQueryMember = this.EntityTypeOtherThanQueryMember;
            ret.ValidationMessage = this.ValidationMessage;
            ret.ExcludeFromSort = this.ExcludeFromSort;
            // Copies the Expression getter's output, so the clone stores the braced or emptied
            // form rather than the raw base value; IsSet is assigned only afterwards.
            ret.Expression = this.Expression;
            ret.Hierarchy = this.Hierarchy;
            ret.ImageKey = this.ImageKey;  
            // Name is assigned after UniqueName, so the Name setter overwrites the clone's
            // UniqueName with Name whenever Name is non-empty.
            ret.Name = this.Name;
            ret.SortOrder = this.SortOrder;
            ret.UniqueNameOld = this.UniqueNameOld;
            ret.IsSet = this.IsSet;            
            ret.NewPosition = this.NewPosition;            
            ret.QueryConnection = this.QueryConnection;            
            ret.ParentDefinition = this.ParentDefinition;
            return ret;            
        }


        public void ApplyConfigs(LannoRio.Pellalix.Engine.General.SettingsEngine settingsEngine)
        {
            // Passes the current FormatString, an empty default, the CalculatedMember object type,
            // ColumnType and the setting key to the settings engine, and stores what it returns.
            this.FormatString = settingsEngine.Get<string>(this.FormatString, string.Empty, Engine.General.ObjectType.CalculatedMember, ColumnType, "FormatString");            
        }

        /// <summary>
        /// Stays -1 until a folder number is assigned, which makes the generated folder name
        /// CalculatedMember -1.
        /// </summary>
        private int _calcMemberFolderNo = -1;
        /// <summary>
        /// CalcMemberFolder Number in a Axis section.
        /// </summary>
        [XmlAttribute("CalcMemberFolderNo")]
        public int CalcMemberFolderNo
        {
            get
            {
                return _calcMemberFolderNo;
            }
            set
            {
                if (_calcMemberFolderNo != value)
                {
                    _calcMemberFolderNo = value;
                    this.RaisePropertyChanged("CalcMemberFolderNo");
                }
            }
        }

        private string _calcMemberFolderName = string.Empty;
        [XmlAttribute("CalcMemberFolderName")]
        public string CalcMemberFolderName
        {
            get { 
                // An empty name is replaced by one built from the folder number and stored without
                // a notification; folder number 3 gives CalculatedMember 3. Once stored, the name
                // does not follow later changes to the number.
                if (string.IsNullOrEmpty(_calcMemberFolderName))
                {
                    _calcMemberFolderName = "CalculatedMember " + this.CalcMemberFolderNo.ToString();
                    
                }
                return _calcMemberFolderName;
            }
            set
            {
                if (_calcMemberFolderName != value)
                {
                    _calcMemberFolderName = value;
                    this.RaisePropertyChanged("CalcMemberFolderName");
                }
            }
        }
        [XmlIgnore]
        public ObservableCollection<CalcMemberFolder> CalcMemberFolders { get; set; }

        public void ResetCalcMemberFolderNo(int calcMemberFolderNo)
        {
            // Writes the field directly, with no change check and no notification.
            _calcMemberFolderNo = calcMemberFolderNo;
        }

        public void ResetCalcMemberFolderName(string name)
        {
            // Writes directly, without notification; passing null or empty makes the next read
            // rebuild the name from the folder number.
            _calcMemberFolderName = name;
        }

        /// <summary>
        /// Returns null when no CalculatedMember in items is a date-picker or special member, and
        /// otherwise the index of the first such member; other element types are never treated as
        /// special. Example: [plain member, dimension element, date picker, special] returns 2.
        /// </summary>
        public static int? GetIndexForFirstSpecialMember(ICollection<BaseElement> items)
        {
            if (items.Count == 0 || !items.Any(x => x is CalculatedMember && ((x as CalculatedMember).IsDatePickerMember || (x as CalculatedMember).IsSpecialCalculatedMember)))
            {
                return null;
            }

            int index = 0;
            foreach (BaseElement item in items)
            {
                if (item is CalculatedMember)
                {
                    if ((item as CalculatedMember).IsDatePickerMember) break;
                    if ((item as CalculatedMember).IsSpecialCalculatedMember) break;
                }

                index = index + 1;
            }

            return index;
        }
    }
}
