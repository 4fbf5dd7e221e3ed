/*
 * Describes one click action as plain settings: a type, caption and description, an untyped
 * argument with its display name, a container ID, parameters, and row and column filter IDs with
 * their names. Each setter raises PropertyChanged only on a real change, and the parameter list
 * raises Parameters when items are added or removed. Clone and Copy give a duplicate whose
 * parameter list is separate from the original's.
 */
using LannoRio.Pellalix.Engine.Query.Definition;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Pellalix.Common;
using Pellalix.Common.Collections;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// What happens when a user clicks a presenter, series, column or toolbar icon. The meaning
    /// of ActionArgument depends on ActionType: a report or container ID, a URL, a filter ID.
    /// </summary>
    public class ReportClickAction : INotifyPropertyChanged, ICopyableObject
    {
        /// <summary>
        /// New actions start as None; GetValidClickActionTypes lists the values an editor can
        /// choose from.
        /// </summary>
        private ReportClickActionType _actionType = ReportClickActionType.None;
        private string _caption = String.Empty;
        private string _description = String.Empty;
        private object _actionArgument;
        private string _actionArgumentName = String.Empty;
        /// <summary>
        /// Null until set, unlike the caption and description strings; the filter IDs and names
        /// below start null as well.
        /// </summary>
        private string _reportContainerId;
        private ObservableCollectionEx<Parameter> _parameters;
        private string _rowFilterId;
        private string _rowFilterName;
        private string _columnFilterId;
        private string _columnFilterName;
        /// <summary>
        /// Set in the constructor and carried over by MemberwiseClone; its setter raises no change.
        /// </summary>
        private CopyableObjectType _copyType;

        public ReportClickAction()
        {
            CopyType = CopyableObjectType.ReportClickAction;
        }

        [XmlAttribute("ActionType")]
        public ReportClickActionType ActionType
        {
            get { return _actionType; }
            set { if (_actionType != value) { _actionType = value; RaisePropertyChanged("ActionType"); } }
        }

        [XmlAttribute("Caption")]
        public string Caption
        {
            get { return _caption; }
            set { if (_caption != value) { _caption = value; RaisePropertyChanged("Caption"); } }
        }

        [XmlAttribute("Description")]
        public string Description
        {
            get { return _description; }
            set { if (_description != value) { _description = value; RaisePropertyChanged("Description"); } }
        }

        [XmlElement("ActionArgument")]
        public object ActionArgument
        {
            get { return _actionArgument; }
            // On object, != compares references, so assigning a different boxed copy of an equal
            // value, such as a new boxed 5 over a boxed 5, still raises ActionArgument.
            set { if (_actionArgument != value) { _actionArgument = value; RaisePropertyChanged("ActionArgument"); } }
        }

        /// <summary>
        /// Display name of what ActionArgument points at.
        /// </summary>
        [XmlAttribute("ActionArgumentName")]
        public string ActionArgumentName
        {
            get { return _actionArgumentName; }
            set { if (_actionArgumentName != value) { _actionArgumentName = value; RaisePropertyChanged("ActionArgumentName"); } }
        }

        [XmlAttribute("ReportContainerId")]
        public string ReportContainerId
        {
            get { return _reportContainerId; }
            set { if (_reportContainerId != value) { _reportContainerId = value; RaisePropertyChanged("ReportContainerId"); } }
        }

        /// <summary>
        /// Values passed on to the target of the action.
        /// </summary>
        [XmlArray("Parameters")]
        public ObservableCollectionEx<Parameter> Parameters
        {
            get
            {
                // Made on first read; only its CollectionChanged is hooked, so edits inside a
                // Parameter that leave the list's membership unchanged do not raise Parameters.
                if (_parameters == null)
                {
                    _parameters = new ObservableCollectionEx<Parameter>();
                    _parameters.CollectionChanged += _parameters_CollectionChanged;
                }
                return _parameters;
            }
            // A list given here is stored as it is, without the handler the getter attaches to a
            // list it makes.
            set { if (_parameters != value) { _parameters = value; RaisePropertyChanged("Parameters"); } }
        }

        [XmlAttribute("RowFilterId")]
        public string RowFilterId
        {
            get { return _rowFilterId; }
            set { if (_rowFilterId != value) { _rowFilterId = value; RaisePropertyChanged("RowFilterId"); } }
        }

        [XmlAttribute("RowFilterName")]
        public string RowFilterName
        {
            get { return _rowFilterName; }
            set { if (_rowFilterName != value) { _rowFilterName = value; RaisePropertyChanged("RowFilterName"); } }
        }

        [XmlAttribute("ColumnFilterId")]
        public string ColumnFilterId
        {
            get { return _columnFilterId; }
            set { if (_columnFilterId != value) { _columnFilterId = value; RaisePropertyChanged("ColumnFilterId"); } }
        }

        [XmlAttribute("ColumnFilterName")]
        public string ColumnFilterName
        {
            get { return _columnFilterName; }
            set { if (_columnFilterName != value) { _columnFilterName = value; RaisePropertyChanged("ColumnFilterName"); } }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public CopyableObjectType CopyType
        {
            get { return _copyType; }
            set { _copyType = value; }
        }

        /// <summary>
        /// The action types offered for new and edited actions: every member of
        /// ReportClickActionType.
        /// </summary>
        public static List<ReportClickActionType> GetValidClickActionTypes()
        {
            // Enum.GetValues yields the members sorted by their underlying value, so the list
            // follows that order, None included.
            return Enum.GetValues(typeof(ReportClickActionType)).Cast<ReportClickActionType>().ToList();
        }

        /// <summary>
        /// The copy gets its own parameter list with cloned parameters; ActionArgument is shared.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies every field, so until the list is replaced below the copy
            // would share this action's parameter list and its handler target.
            ReportClickAction newAction = MemberwiseClone() as ReportClickAction;
            // Filled before the handler is attached, so copying raises nothing.
            ObservableCollectionEx<Parameter> parameters = new ObservableCollectionEx<Parameter>();
            // Reading Parameters here creates an empty list on the source if it had none, so the
            // copy always gets a list.
            foreach (Parameter parameter in Parameters)
            {
                parameters.Add(parameter.Clone());
            }
            // Hooked to the copy's own handler, so adding to the copy's parameters raises
            // Parameters on the copy and not on this action.
            parameters.CollectionChanged += newAction._parameters_CollectionChanged;
            newAction._parameters = parameters;
            return newAction;
        }

        public object Copy()
        {
            // Copy is the ICopyableObject entry point and returns the same object Clone builds.
            return Clone();
        }

        private void _parameters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Parameters");
        }

        /// <summary>
        /// Nothing is raised when no handler is attached.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
