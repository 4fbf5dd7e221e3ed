/*
 * Holds one system parameter as string data (ID, value, edit type, tooltip) plus a category and a
 * nullable hidden flag. Each setter calls RaisePropertyChanged with its own property name.
 * ParameterBoolValue is a bool view over ParameterValue that only yields true when EditType is
 * "bool".
 */
namespace LannoRio.Pellalix.Engine.General
{
    using System.Xml.Serialization;
    using global::Pellalix.Common;
    using Newtonsoft.Json;
    using MongoDB.Bson.Serialization.Attributes;

    public class SysParam : VersionControlElement
    {
        #region Public property enum

        /// <summary>
        /// The explicit numbers keep each member's value fixed even if members are reordered or new
        /// ones inserted between them.
        /// </summary>
        public enum SysParamType
        {
            All = 0,
            Config = 10,
            DatePicker = 20,
            Misc = 30,
            ServerSettings = 40,
        }

        #endregion


        #region Private member fields.

        private string _parameterID = string.Empty;

        private string _parameterValue = string.Empty;

        private string _editType = string.Empty;

        private string _tooltip = string.Empty;

        /// <summary>
        /// A new parameter starts in the Config category, not All.
        /// </summary>
        private SysParamType _parameterType = SysParamType.Config;

        /// <summary>
        /// Starts as false rather than null, so null is a third state only a caller can set.
        /// </summary>
        private bool? _hiddenInList = false;

        #endregion


        #region Construction.

        public SysParam()
        {

        }

        #endregion

        #region Public properties String

        public string ParameterID 
        {
            get
            {
                return _parameterID;
            }
            set
            {
                // Notification is skipped when the new string equals the old one, using an
                // ordinal, case-sensitive comparison.
                if (_parameterID != value)
                {
                    _parameterID = value;
                    this.RaisePropertyChanged("ParameterID");
                }
            }
        }
        public string ParameterValue
        {
            get
            {
                return _parameterValue;
            }
            set
            {
                if (_parameterValue != value)
                {
                    _parameterValue = value;
                    this.RaisePropertyChanged("ParameterValue");
                }
            }
        }
        public string EditType 
        {
            get
            {
                return _editType;
            }
            set
            {
                if (_editType != value)
                {
                    _editType = value;
                    this.RaisePropertyChanged("EditType");
                }
            }
        }

        /// <summary>
        /// EditType must be exactly "bool" (case-sensitive), and bool.TryParse then accepts "true"
        /// or "True". For example, EditType "Boolean" with value "true" reads as false, and so does
        /// an unparsable value such as "yes".
        /// </summary>
        public bool ParameterBoolValue
        {
            get
            {
                if (EditType == "bool")
                {
                    if (bool.TryParse(ParameterValue, out bool value))
                    {
                        return value;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            // Writes lowercase "true" or "false" but leaves EditType alone, so on a parameter
            // whose EditType is not "bool" the getter still reads false. ParameterBoolValue is
            // notified on every set, even when the value does not change.
            set
            {
                if (value)
                {
                    ParameterValue = "true";
                }
                else
                {
                    ParameterValue = "false";
                }

                this.RaisePropertyChanged("ParameterBoolValue");
            }
        }

        public string Tooltip 
        {
            get
            {
                return _tooltip;
            }
            set
            {
                if (_tooltip != value)
                {
                    _tooltip = value;
                    this.RaisePropertyChanged("Tooltip");
                }
            }
        }

        public SysParamType ParameterType 
        {
            get
            {
                return _parameterType;
            }
            set
            {
                if (_parameterType != value)
                {
                    _parameterType = value;
                    this.RaisePropertyChanged("ParameterType");
                }
            }
        }

        public bool? HiddenInList
        {
            get
            {
                return _hiddenInList;
            }
            set
            {
                // With bool?, null and false count as different, so switching between them raises
                // a notification.
                if (_hiddenInList != value)
                {
                    _hiddenInList = value;
                    this.RaisePropertyChanged("HiddenInList");
                }
            }
        }

        #endregion
    }
}
