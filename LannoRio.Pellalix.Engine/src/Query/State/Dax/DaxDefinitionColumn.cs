/*
 * Holds one DAX column in the query definition as a bindable object, and each setter stores a
 * value and raises a property-changed notification only when the value actually changes. A column
 * may own a TopNFilter. HasTopNFilter and TopNFilter are two views of the same field, and any
 * filter held there is subscribed so that its own change notifications are raised again by the
 * column. UniqueName and ImageKey are computed on each read and kept out of XML.
 * DaxDefinitionConditionalColumn is a plain data holder that can refer back to a column.
 */
using Newtonsoft.Json;
using Pellalix.Common;
using LannoRio.Pellalix.Engine.Schemas;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    [Serializable]
    public class DaxDefinitionColumn : DaxDefinitionBaseElement
    {
        [XmlIgnore]
        public override DefinitionObjectType DefinitionType 
        { 
            get {return  DefinitionObjectType.Column;} 
        }

        /// <summary>
        /// Built from the base element's names with the column in brackets, using the longest form
        /// whose parts are present. Dimension Sales, hierarchy Region, level City and column Name
        /// give Sales.Region.City.[Name]. Without a level the result is Sales.Region.[Name], and
        /// without a hierarchy it is Sales.[Name], even when a level is set.
        /// </summary>
        [XmlIgnore]
        public string UniqueName
        {
            get
            {
                if (!string.IsNullOrEmpty(this.HierarchyName) && !string.IsNullOrEmpty(this.LevelName))
                {
                    return $"{this.DimensionName}.{this.HierarchyName}.{this.LevelName}.[{ColumnName}]";
                }
                else if (!string.IsNullOrEmpty(this.HierarchyName))
                {
                    return $"{this.DimensionName}.{this.HierarchyName}.[{ColumnName}]";
                }
                else
                {
                    return this.DimensionName + ".[" + ColumnName + "]";
                }
            }
        }

        string columnName;
        bool included;
        bool includeEmptyMembers;

        string filterName;
        TopNFilter topNFilter;

        public string ColumnName
        {
            get
            {
                return columnName;
            }

            set
            {
                if (columnName != value)
                {
                    columnName = value;
                    RaisePropertyChanged("ColumnName");
                }
            }
        }

        public bool Included
        {
            get
            {
                return included;
            }

            set
            {
                if (included != value)
                {
                    included = value;
                    RaisePropertyChanged("Included");
                }
            }
        }

        public bool IncludeEmptyMembers
        {
            get
            {
                return includeEmptyMembers;
            }

            set
            {
                if(includeEmptyMembers != value)
                {
                    includeEmptyMembers = value;
                    RaisePropertyChanged("IncludeEmptyMembers");
                }
            }
        }

        /// <summary>
        /// Chosen from the base IsVisible flag: hiddencolumn when it is false, column otherwise.
        /// </summary>
        [XmlIgnore]
        public string ImageKey
        {

            get
            {
                if (IsVisible == false)
                {
                    return "hiddencolumn";
                }
                else
                {
                    return "column";
                }
            }
        }

        /// <summary>
        /// The name of the filter (usually number) that shows the list of dax filters applied
        /// </summary>
        public string FilterName
        {
            get
            {
                return filterName;
            }

            set
            {
                if (filterName != value)
                {
                    filterName = value;
                    RaisePropertyChanged("FilterName");
                }
            }
        }


        public List<DaxDefinitionConditionalColumn> ConditionalColumns { get; } 

        /// <summary>
        /// Setting true creates an empty TopNFilter only when none exists, so an existing filter
        /// keeps its settings, and setting false drops the filter. Both paths go through the
        /// TopNFilter setter, which handles the subscription and the notifications.
        /// </summary>
        public bool HasTopNFilter
        {
            get
            {
                return this.TopNFilter != null;
            }
            set
            {
                if (value == false)
                {
                    if (this.TopNFilter != null)
                    {
                        this.TopNFilter = null;
                    }
                }
                else
                {
                    if (this.TopNFilter == null)
                    {
                        this.TopNFilter = new TopNFilter();
                    }
                }
            }
        }

        public TopNFilter TopNFilter
        {
            get
            {
                return topNFilter;
            }

            // Unsubscribes from the old filter before storing the new one, so a replaced filter no
            // longer raises events through this column. It then notifies both TopNFilter and
            // HasTopNFilter, because HasTopNFilter is derived from this field.
            set
            {
                if (topNFilter != value)
                {
                    if (topNFilter != null)
                        topNFilter.PropertyChanged -= topNFilter_PropertyChanged;

                    topNFilter = value;
                    if (topNFilter != null)
                        topNFilter.PropertyChanged += topNFilter_PropertyChanged;

                    RaisePropertyChanged("TopNFilter");
                    RaisePropertyChanged("HasTopNFilter");
                }
            }
        }

        /// <summary>
        /// Raises the inner filter's property name again unchanged, so listeners see it as a change
        /// on this column itself.
        /// </summary>
        void topNFilter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Shallow copy made by MemberwiseClone, except the TopNFilter, which is cloned and written
        /// straight to the field, bypassing the setter and its notifications. References such as
        /// ConditionalColumns are shared with the source.
        /// </summary>
        public object Clone()
        {
            var result = this.MemberwiseClone() as DaxDefinitionColumn;

            if (this.TopNFilter != null)
            {
                result.topNFilter = this.TopNFilter.Clone() as TopNFilter;
            }

            return result;
        }
    }


    [Serializable]
    public class DaxDefinitionConditionalColumn
    {
        public int Rank { get; set; }
        public string FilterId { get; set; }
        public List<KeyValuePair<string, string>> Conditions { get; set; }
        public string Condition { get; set; }
        public DaxDefinitionColumn Column { get; set; }
    }

}
