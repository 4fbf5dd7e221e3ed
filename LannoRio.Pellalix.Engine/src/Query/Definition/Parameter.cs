/*
 * Models a query parameter whose caption is kept wrapped in << and >> markers. Assigning Caption
 * copies the wrapped text into UniqueName, Expression and Name, and assigning Name copies into
 * UniqueName, so a caption change leaves all four equal. Each setter stores only when the value
 * differs and then calls RaisePropertyChanged with the property name. The Is...Parameter flags are
 * plain auto-properties set by whoever creates the parameter, and only IsSystemParameter changes
 * behaviour here, through ImageKey.
 */
using GalaSoft.MvvmLight;
using Pellalix.Common;
using System;

namespace LannoRio.Pellalix.Engine.Query.Definition
{
    public class Parameter : QueryDefinitionBaseElement
    {
        /// <summary>
        /// Markers the Caption getter adds to any non-empty caption that lacks them.
        /// </summary>
        const string _startString = "<<";
        const string _endString = ">>";

        private string _caption = string.Empty;

        public Parameter()
        {
            CopyType = CopyableObjectType.Parameter;
        }

        public override string Caption
        {
            get
            {
                // An empty caption is returned unwrapped. Otherwise each missing marker is added
                // and written back into _caption, so "Sales" and "<<Sales" both become
                // "<<Sales>>", and after the first read the field holds the wrapped form.
                if (!string.IsNullOrEmpty(_caption))
                {
                    if (!_caption.StartsWith(_startString))
                    {
                        _caption = _startString + _caption;
                    }
                    if (!_caption.EndsWith(_endString))
                    {
                        _caption += _endString;
                    }
                }
                return _caption;
            }
            set
            {
                if (_caption != value)
                {
                    // The assignments below read Caption, not value, so they receive the wrapped
                    // text: setting "Region" gives UniqueName, Expression and Name the value
                    // "<<Region>>".
                    _caption = value;
                    UniqueName = Caption;
                    Expression = Caption;
                    Name = Caption;
                    RaisePropertyChanged("Caption");
                }

            }
        }
        /// <summary>
        /// The name of the parameter. A Parameter will always have identically values for the Name and the UniqueName
        /// property. In a Parameter, the UniqueName is replicated to the Name-property
        /// </summary>
        private string _name = string.Empty;
        public override string Name
        {
            get { return _name; }
            // Name does not touch Caption, so assigning Name directly can leave it different from
            // Caption while UniqueName follows Name.
            set
            {
                if (_name != value)
                {
                    _name = value;
                    UniqueName = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        private string _defaultValue = string.Empty;
        public string DefaultValue
        {
            get { return _defaultValue; }
            set
            {
                if (_defaultValue != value)
                {
                    _defaultValue = value;
                    RaisePropertyChanged("DefaultValue");
                }
            }
        }
        private string _designtimeDefaultValue = string.Empty;
        public string DesigntimeDefaultValue
        {
            get { return _designtimeDefaultValue; }
            set
            {
                if (_designtimeDefaultValue != value)
                {
                    _designtimeDefaultValue = value;
                    RaisePropertyChanged("DesigntimeDefaultValue");
                }
            }
        }

        public override string ImageKey
        {
            // The getter ignores anything stored through the setter and picks the icon key only
            // from IsSystemParameter.
            get
            {
                if (IsSystemParameter)
                {
                    return "Parameter_system_32";
                }
                else
                {
                    return "Parameter_32";
                }
            }
            set
            {
                base.ImageKey = value;
            }
        }


        public bool IsSystemParameter { get; set; }
        public bool IsCoordinateParameter { get; set; }
        public bool IsOperationsActionParameter { get; set; }
        public bool IsEmailParameter { get; set; }

        public bool _alwaysIncludeInWhere { get; set; }
        /// <summary>
        /// Wraps the _alwaysIncludeInWhere auto-property so that changes raise a notification; that
        /// auto-property is itself public and can be set without one.
        /// </summary>
        public bool AlwaysIncludeInWhere
        {
            get { return _alwaysIncludeInWhere; }
            set
            {
                if (_alwaysIncludeInWhere != value)
                {
                    _alwaysIncludeInWhere = value;
                    RaisePropertyChanged("AlwaysIncludeInWhere");
                }

            }
        }

        public override string ToString()
        {
            return Caption;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy of every field, including those declared in base
        /// classes.
        /// </summary>
        public virtual Parameter Clone()
        {
            return (Parameter)MemberwiseClone();
        }
    }
}
