/*
 * Defines a filter over query data and the tuples it holds. DaxDefinitionFilter2 keeps an
 * identifier that is created on first read, a table name stored in the base element, a flag for
 * using members, and a measure condition made of a comparer and a value. Several setters raise
 * change notifications, and only when the value really changes. AddTuple wraps names and values
 * into paths and appends a DaxDefinitionTuple to the Tuples list. DaxDefinitionTuple pairs a list
 * of names with a list of values.
 */
using Newtonsoft.Json;
using Pellalix.Common;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    #region definition
    [Serializable()]
    public class DaxDefinitionFilter2 : DaxDefinitionBaseElement
    {
        /// <summary>
        /// Backing store for FilterId; stays null until the getter or a caller fills it.
        /// </summary>
        private string _filterId;

        public string FilterId
        {
            get
            {
                // A null or empty id is replaced by a new GUID string on read. Clearing FilterId
                // therefore makes the next read produce a different id.
                if (string.IsNullOrEmpty(_filterId))
                {
                    _filterId = Guid.NewGuid().ToString();
                }
                return _filterId;
            }
            set { _filterId = value; }
        }

        public string SafeFilterId
        {
            get
            {
                // Reading FilterId here generates the id if none exists yet.
                string tempFilterId = FilterId;
                int index = tempFilterId.IndexOf('-');

                if (index > 0)
                {
                    tempFilterId = tempFilterId.Substring(0, index - 1);
                }

                return tempFilterId;
            }
        }

        public string DaxNames { get; set; }

        /// <summary>
        /// Defaults to static; this setter raises no change notification.
        /// </summary>
        private string filterOriginType = "static";

        public string FilterOriginType
        {
            get { return filterOriginType; }
            set { filterOriginType = value; }
        }

        public string TableName
        {
            get { return base.TableName; }
            set
            {
                // The value lives in the base element's TableName. Setting the same name twice
                // raises only one event.
                if (value != base.TableName)
                {
                    base.TableName = value;
                    RaisePropertyChanged("TableName");
                }
            }
        }

        /// <summary>
        /// Starts true, so a new filter uses members until told otherwise.
        /// </summary>
        private bool useMembers = true;

        public bool UseMembers
        {
            get { return useMembers; }
            set
            {
                if (useMembers != value)
                {
                    useMembers = value;
                    RaisePropertyChanged("UseMembers");
                }
            }
        }

        // conditions are applied on measures
        // this is the condition type
        // e.g. generally if the measure is > 1000
        private ComparerType conditionComparerType;

        public ComparerType ConditionComparerType
        {
            get { return conditionComparerType; }
            set
            {
                if (conditionComparerType != value)
                {
                    conditionComparerType = value;
                    RaisePropertyChanged("ConditionComparerType");
                }
            }
        }

        /// <summary>
        /// Stored as plain text next to ConditionComparerType; nothing here parses it.
        /// </summary>
        private string conditionValue;

        public string ConditionValue
        {
            get { return conditionValue; }
            set
            {
                if (conditionValue != value)
                {
                    conditionValue = value;
                    RaisePropertyChanged("ConditionValue");
                }
            }
        }

        /// <summary>
        /// The filter never creates this list, so it must be assigned before AddTuple is called.
        /// </summary>
        public List<DaxDefinitionTuple> Tuples { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string Summary
        {
            get
            {
                return "TBD";
            }
        }

        /// <summary>
        /// Wraps the single name and value into one-element lists and delegates to the list
        /// overload. For example, Region and West become the paths [Region] and [West].
        /// </summary>
        public DaxDefinitionTuple AddTuple(string daxName, string daxValue)
        {
            List<string> daxNamePath = new List<string>();
            daxNamePath.Add(daxName);

            List<string> daxValuePath = new List<string>();
            daxValuePath.Add(daxValue);

            return AddTuple(daxNamePath, daxValuePath);
        }

        public DaxDefinitionTuple AddTuple(List<string> daxNames, List<string> daxValues)
        {
            // The lists are stored as passed, not copied, so later edits by the caller show in the
            // tuple.
            DaxDefinitionTuple tuple = new DaxDefinitionTuple(daxNames, daxValues);
            Tuples.Add(tuple);
            return tuple;
        }
    }
    #endregion

    [Serializable()]
    public class DaxDefinitionTuple
    {
        /// <summary>
        /// This parameterless form, which XmlSerializer needs, gives a tuple made this way two
        /// empty, non-null paths.
        /// </summary>
        public DaxDefinitionTuple()
        {
            DaxValuePath = new List<string>();
            DaxNamePath = new List<string>();
        }

        public DaxDefinitionTuple(List<string> daxNamePath, List<string> daxValuePath)
        {
            this.DaxNamePath = daxNamePath;
            this.DaxValuePath = daxValuePath;
        }

        public List<string> DaxNamePath { get; set; }
        public List<string> DaxValuePath { get; set; }
    }
}
