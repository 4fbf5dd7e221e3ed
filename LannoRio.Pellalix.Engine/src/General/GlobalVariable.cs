/*
 * Defines a named variable with a description, a string value and a type, and raises change
 * notifications when these are set. Its ID is also exposed as `VariableID` and as `Caption`. The
 * ID-taking constructor wraps the ID in double braces. `Caption` and `Description` are derived
 * from the other properties, and their setters discard input.
 */
namespace LannoRio.Pellalix.Engine.General
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using MongoDB.Bson.Serialization.Attributes;
    using Newtonsoft.Json;
    using global::Pellalix.Common;
    using global::Pellalix.Common.Utilities;

    /// <summary>
    /// Definition of a GlobalVariable.
    /// </summary>
    public class GlobalVariable : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        /// <summary>
        /// Fields start as empty strings and `QueryConstant`, so a new variable never holds null
        /// text unless null is assigned explicitly.
        /// </summary>
        private string _variableDescription = string.Empty;
        private string _variableValue = string.Empty;
        private GlobalVariableType _variableType = GlobalVariableType.QueryConstant;

        /// <summary>
        /// Initializes a new instance of the GlobalVariable class.
        /// </summary>
        public GlobalVariable()
        {
        }

        /// <summary>
        /// Initializes a new instance of the GlobalVariable class.
        /// </summary>
        /// <param name="variableID">The ID of the variable.</param>
        public GlobalVariable(string variableID)
        {
            // Adds whichever brace pair is missing. "Year" becomes "{{Year}}", "{{Year" becomes
            // "{{Year}}", and "{{Year}}" stays unchanged. A null ID throws
            // `NullReferenceException` on `StartsWith`. The parameterless constructor and the
            // `VariableID` setter add no braces.
            if (!variableID.StartsWith("{{"))
            {
                variableID = "{{" + variableID;
            }
            if (!variableID.EndsWith("}}"))
            {
                variableID = variableID + "}}";
            }
            this.ID = variableID;
        }

        [XmlAttribute("VariableID")]
        public string VariableID
        {
            get
            {
                return this.ID;
            }

            set
            {
                this.ID = value;
                // The change is announced under the name "ID", the underlying property, not
                // "VariableID".
                this.RaisePropertyChanged("ID");
            }
        }

        /// <summary>
        /// Gets or sets the VariableDescription.
        /// </summary>
        [XmlAttribute("VariableDescription")]
        public string VariableDescription
        {
            get
            {
                return this._variableDescription;
            }

            set
            {
                this._variableDescription = value;
                this.RaisePropertyChanged("VariableDescription");
            }
        }

        /// <summary>
        /// Gets or sets the VariableValue.
        /// </summary>
        [XmlAttribute("VariableValue")]
        public string VariableValue
        {
            get
            {
                return this._variableValue;
            }

            set
            {
                this._variableValue = value;
                this.RaisePropertyChanged("VariableValue");
            }
        }

        /// <summary>
        /// Gets or sets the VariableType.
        /// </summary>
        [XmlAttribute("VariableType")]
        public GlobalVariableType VariableType
        {
            get
            {
                return this._variableType;
            }

            set
            {
                this._variableType = value;
                this.RaisePropertyChanged("VariableType");
            }
        }

        /// <summary>
        /// Gets the GlobalVariableTypes.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public List<GlobalVariableType> GlobalVariableTypes
        {
            get
            {
                // Builds a new list from the enum on each read, so changes callers make to the
                // list do not persist.
                return Utilities.EnumToList<GlobalVariableType>();
            }
        }

        [XmlAttribute("Caption")]
        public override string Caption
        {
            // `Caption` always mirrors `VariableID`, and the setter is a no-op, so reading the
            // `Caption` attribute during XML deserialization cannot overwrite the ID.
            get => this.VariableID;
            set
            {
                // Nothing should happen here
            }
        }

        [XmlAttribute("Description")]
        public override string Description
        {
            // A description of "Tax rate" with a value of "10" reads "Tax rate Value = 10". A null
            // field appears as empty text in the concatenation.
            get => this.VariableDescription + " Value = " + this.VariableValue;
            set
            {
                // Nothing should happen here
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType
        {
            get => PellalixEntityType.GlobalVariable;
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder
        {
            // `UpdateOrder` is a fixed 100, the same value `InputDefinition` returns.
            get => 100;
        }

        /// <summary>
        /// Validates the member.
        /// </summary>
        /// <returns>true if no errors or warnings were detected.</returns>
        public bool Validate()
        {
            return true;
        }

        public object Clone()
        {
            // `MemberwiseClone` is a shallow copy. The fields declared here are strings and an
            // enum, so the copy can be changed without affecting the source.
            var returnValue = this.MemberwiseClone() as GlobalVariable;
            if (returnValue == null)
            {
                return null;
            }

            return returnValue;
        }
    }
}
