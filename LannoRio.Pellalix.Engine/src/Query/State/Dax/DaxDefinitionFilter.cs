/*
 * Describes one DAX filter as a bindable element. ColumnName holds a column reference string,
 * FilterValue holds the selected values as a comma-separated list of double-quoted strings, and
 * FilterMembers can hold column/value pairs. The three constructors fill these from a single name
 * and value, from parallel name and value paths, or from tuple members parsed by
 * DaxHelperFunctions. FilterValueCollection exposes FilterValue as an editable list and writes
 * every change back to it, while FilterTuple and FilterTupleValue rebuild tuple text from the
 * members on each read.
 */
using Newtonsoft.Json;
using Pellalix.Common;
using LannoRio.Pellalix.Engine.Schemas;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    [Serializable]
    public class DaxDefinitionFilter : DaxDefinitionBaseElement
    {
        string _filterId;
        public DaxDefinitionFilter() : base() { }

        /// <summary>
        /// ColumnName keeps the full DAX name, while the member receives only the extracted column
        /// part. FilterValue is set even when daxName is empty, and in that case no member is added
        /// and TableName stays unset.
        /// </summary>
        public DaxDefinitionFilter(string daxName, string value) : this()
        {
            if (!string.IsNullOrEmpty(daxName))
            {
                TableName = DaxHelperFunctions.ExtractTableNameFromDaxName(daxName);
                ColumnName = daxName;

                DaxFilterMember filter = new DaxFilterMember()
                {
                    ColumnName = DaxHelperFunctions.ExtractColumnNameFromDaxName(daxName),
                    Value = DaxHelperFunctions.EnsureDoubleQuotes(value)
                };
                this.FilterMembers.Add(filter);
            } 

            FilterValue = DaxHelperFunctions.EnsureDoubleQuotes(value);
        }

        /// <summary>
        /// Names are joined with commas in order, and the table is taken from the first name only.
        /// Each value is wrapped in double quotes unless it already starts or ends with one, so the
        /// values 2020 and "Q1" yield "2020","Q1". A null entry in ValuePath throws at StartsWith.
        /// </summary>
        public DaxDefinitionFilter(List<string> DaxNamesPath, List<string> ValuePath) : this()
        {
            this.DefinitionType = DefinitionObjectType.Filter;
            for (int i = 0; i < DaxNamesPath.Count; i++)
            {
                this.ColumnName = this.ColumnName + DaxNamesPath[i] + ",";
            }
            this.ColumnName = ColumnName.TrimEnd(',');
            if(DaxNamesPath.Count >0)
              this.TableName = DaxHelperFunctions.ExtractTableNameFromDaxName(DaxNamesPath[0]);

            string val = "";
            foreach (string item in ValuePath)
            {
                string a = item;
                if (!a.StartsWith("\""))
                    a = "\"" + a;
                if (!a.EndsWith("\""))
                    a = a + "\"";
                val = val + a + ",";
            }
            val = val.TrimEnd(',');
            if (val == null)
                val = "";
            this.FilterValue = val;

        }

        /// <summary>
        /// Items for which SplitTupleMember returns null are skipped. Each parsed item adds its
        /// member and attribute to ColumnName and its value to FilterValue, in the same order.
        /// TableName ends up as the member of the last parsed item, and FilterMembers stays empty.
        /// </summary>
        public DaxDefinitionFilter(List<string> daxTuple, string filterId)
        {
            string arr = "";
            string vals = "";
            foreach (var item in daxTuple)
            {
                var result = DaxHelperFunctions.SplitTupleMember(item);
                if (result != null)
                {
                    string member = result[0];
                    string attr = result[1];
                    string val = result[2];
                    arr = arr + DaxHelperFunctions.EnsureSingleQuotes(member) + DaxHelperFunctions.EnsureSquareBrackets(attr) + ",";
                    vals = vals + DaxHelperFunctions.EnsureDoubleQuotes(val) + ",";
                    this.TableName = member;
                }
            }
            this.ColumnName = arr.TrimEnd(',');
            this.FilterValue = vals.Trim(',');

        }
        /// <summary>
        /// A GUID is generated on the first read when the id is empty and is then kept, so the id
        /// stays stable for this instance. Assigning null or an empty string makes the next read
        /// produce a new GUID.
        /// </summary>
        public string FilterId { get 
            {
                if (string.IsNullOrEmpty(_filterId))
                    _filterId = Guid.NewGuid().ToString();

                return _filterId;
            }
            set
            {
                _filterId = value; 
            }
        }

        /// <summary>
        /// Cuts the id at pos - 1, one character before the first dash. In a GUID the first dash is
        /// at index 8, so this returns the first seven characters. An id with no dash, or one that
        /// starts with a dash, is returned whole.
        /// </summary>
        public string SafeFilterId
        {
            get
            {
                string result = FilterId;
                int pos = result.IndexOf('-');
                if (pos > 0)
                {
                    result = result.Substring(0, pos - 1);
                }
                return result;
            }

        }

        public string DaxNames { get; set; }


        public string FilterOriginType
        {
            get
            {
                return filterOriginType;
            }

            set
            {
                filterOriginType = value;
            }
        }
        /// <summary>
        /// Wraps the base TableName so that a change raises a TableName notification; assigning an
        /// equal value does nothing.
        /// </summary>
        public string TableName
        {
            get
            {
                return base.TableName;
            }

            set
            {
                if (value != base.TableName)
                {
                    base.TableName = value;
                    RaisePropertyChanged("TableName");
                }
            }
        }



        //Filter Value 
        string filterValue;
        /// <summary>
        /// Origin used for any filter whose FilterOriginType is never assigned.
        /// </summary>
        string filterOriginType = "static";

        public string FilterValue
        {
            get
            {
                return filterValue;
            }

            set
            {
                if (filterValue != value)
                {
                    filterValue = value;
                    RaisePropertyChanged("FilterValue");
                }
            }
        }

        /// <summary>
        /// The filter tuple i.e "'product'[Shipment Type]", 
        /// </summary>
        public string FilterTuple
        {
            // Builds one quoted-table, bracketed-column entry per member, all using this filter's
            // TableName, and joins them with commas. With no members the result is empty.
            get
            {
                string val = "";
                foreach (DaxFilterMember item in FilterMembers)
                {
                    val = val + DaxHelperFunctions.EnsureSingleQuotes(TableName) + DaxHelperFunctions.EnsureSquareBrackets(item.ColumnName) + ",";
                }
                val = val.Trim(',');
                return val;
            }
        }

        /// <summary>
        /// Member values are joined in member order exactly as stored, with no quotes added. Trim
        /// removes commas at both ends.
        /// </summary>
        public string FilterTupleValue
        {
            get
            {
                string val = "";
                foreach (DaxFilterMember item in FilterMembers)
                {
                    val = val + item.Value + ",";
                }
                val = val.Trim(',');
                return val;
            }
        }


        ObservableCollection<string> filterValueCollection;
        /// <summary>
        /// Built once from FilterValue on the first read and cached, and not rebuilt if FilterValue
        /// is assigned later. The change handler is attached only at that point, so every later
        /// add, remove or replace rewrites FilterValue.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<string> FilterValueCollection
        {
            get
            {
                if (filterValueCollection == null)
                {
                    this.filterValueCollection = new ObservableCollection<string>();
                    if (!string.IsNullOrWhiteSpace(FilterValue))
                    {
                        // Commas inside double-quoted values do not split them.
                        List<string> values = SplitOutsideQuotes(FilterValue);
                        foreach (var v in values)
                        {
                            this.filterValueCollection.Add(v.Trim());
                        }

                    }
                    this.filterValueCollection.CollectionChanged += FilterValueCollection_CollectionChanged;
                }
                return filterValueCollection;
            }
        }

        /// <summary>
        /// Joins every item with a comma and a space, so the items "A, B" and "C" become "A, B",
        /// "C". The FilterValue setter notifies only if the resulting text differs.
        /// </summary>
        void FilterValueCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.FilterValue = string.Join(", ", this.filterValueCollection.Select(x => x.Trim()));
        }

        /// <summary>
        /// Flips the in-quotes state at every double quote, with no escape handling, and splits
        /// only on commas outside quotes. "A, B","C" gives two parts, a,,b gives a, an empty part
        /// and b, and a trailing comma leaves an empty last part. Parts keep their surrounding
        /// spaces, and the caller trims them.
        /// </summary>
        private static List<string> SplitOutsideQuotes(string text)
        {
            var parts = new List<string>();
            bool inQuotes = false;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '"')
                {
                    inQuotes = !inQuotes;
                }
                else if (text[i] == ',' && !inQuotes)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }




        string columnName;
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




        /// <summary>
        /// New filters start with UseMembers set to true.
        /// </summary>
        bool useMembers = true;
        public bool UseMembers
        {
            get
            {
                return useMembers;
            }
            set 
            { 
                if(useMembers != value)
                {
                    useMembers = value;
                    RaisePropertyChanged("UseMembers");
                }
            }
        }


        /// <summary>
        /// Comparison type for dropdown list
        /// </summary>
        ComparerType conditionComparerType;
        string conditionValue;

        public ComparerType ConditionComparerType
        {
            get
            {
                return conditionComparerType;
            }

            set
            {
                if (conditionComparerType != value)
                {
                    conditionComparerType = value;
                    RaisePropertyChanged("ConditionComparerType");
                }
            }
        }

        public string ConditionValue
        {
            get
            {
                return conditionValue;
            }

            set
            {
                if (conditionValue != value)
                {
                    conditionValue = value;
                    RaisePropertyChanged("ConditionValue");
                }
            }
        }

        List<DaxFilterMember> _daxFilterMembers = new List<DaxFilterMember>();


        /// <summary>
        /// Returns the same text as ColumnName, so for a filter built from paths or a tuple it
        /// holds the whole comma-separated column list.
        /// </summary>
        public string DaxName
        {
            get
            {
                return this.ColumnName;
            }
        }

        /// <summary>
        /// Starts as an empty list; the setter stores whatever list is passed, null included.
        /// </summary>
        public List<DaxFilterMember> FilterMembers
        {
            get
            {
                return _daxFilterMembers;
            }

            set
            {
                _daxFilterMembers = value;
            }
        }


        [XmlIgnore]
        public string Summary
        {
            get
            {
                return $"TBD";
            }
        }
    }

    /// <summary>
    /// One column/value pair of a filter; FilterTupleValue emits Value exactly as it is stored
    /// here.
    /// </summary>
    [Serializable]
    public class DaxFilterMember
    {
        public string ColumnName { get; set; }
        public string Value { get; set; }
    }
}
