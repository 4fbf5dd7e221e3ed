/*
 * Defines one user input: its id, kind and datatype, numeric bounds, text layout, mask, tooltip,
 * placeholder, and collections of options and filters. Each setter raises `PropertyChanged` only
 * when the value actually changes. The `Is…Datatype` flags and `NumberOfDecimals` are computed
 * from `InputDatatype`, so changing the datatype announces them as well. Both collections are
 * created on first read and report changes inside them as a change of the whole collection.
 * `Clone` gives the copy its own filter collection.
 */
namespace LannoRio.Pellalix.Engine.General
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using MongoDB.Bson.Serialization.Attributes;
    using Newtonsoft.Json;
    using global::Pellalix.Common;
    using global::Pellalix.Common.Collections;
    using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;

    public class InputDefinition : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        public InputDefinition()
        {
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType
        {
            get => PellalixEntityType.InputDefinition;
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder
        {
            get => 100;
        }

        private String inputId = String.Empty;

        [XmlAttribute("InputID")]
        public string InputID
        {
            get
            {
                return this.inputId;
            }

            set
            {
                // Comparing first avoids notifying listeners when the same value is assigned
                // again. The other setters in this class follow the same pattern.
                if (this.inputId != value)
                {
                    this.inputId = value;
                    this.RaisePropertyChanged("InputID");
                }
            }
        }

        /// <summary>
        /// Until it is set, the field holds the enum's default value, as `inputDatatype` does.
        /// </summary>
        private InputType inputTypeId;

        [XmlAttribute("InputTypeID")]
        public InputType InputTypeID
        {
            get
            {
                return this.inputTypeId;
            }

            set
            {
                if (this.inputTypeId != value)
                {
                    this.inputTypeId = value;
                    this.RaisePropertyChanged("InputTypeID");
                }
            }
        }

        private InputDatatype inputDatatype;

        [XmlAttribute("InputDatatype")]
        public InputDatatype InputDatatype
        {
            get
            {
                return this.inputDatatype;
            }

            set
            {
                // The derived properties have no setters of their own, so their listeners learn of
                // a change only through these extra notifications.
                if (this.inputDatatype != value)
                {
                    this.inputDatatype = value;
                    this.RaisePropertyChanged("InputDatatype");
                    this.RaisePropertyChanged("IsStringDatatype");
                    this.RaisePropertyChanged("IsNumericDatatype");
                    this.RaisePropertyChanged("IsDecimalNumericDatatype");
                    this.RaisePropertyChanged("NumberOfDecimals");
                    this.RaisePropertyChanged("IsOptionsDatatype");
                    this.RaisePropertyChanged("IsMaskedInputDatatype");
                }
            }
        }

        /// <summary>
        /// `Min` and `Max` are stored independently of each other and of their enable flags.
        /// Nothing here compares them.
        /// </summary>
        private double min;

        [XmlAttribute("Min")]
        public double Min
        {
            get
            {
                return this.min;
            }

            set
            {
                if (this.min != value)
                {
                    this.min = value;
                    this.RaisePropertyChanged("Min");
                }
            }
        }

        private bool minEnabled;

        [XmlAttribute("MinEnabled")]
        public bool MinEnabled
        {
            get
            {
                return this.minEnabled;
            }

            set
            {
                if (this.minEnabled != value)
                {
                    this.minEnabled = value;
                    this.RaisePropertyChanged("MinEnabled");
                }
            }
        }

        private double max;

        [XmlAttribute("Max")]
        public double Max
        {
            get
            {
                return this.max;
            }

            set
            {
                if (this.max != value)
                {
                    this.max = value;
                    this.RaisePropertyChanged("Max");
                }
            }
        }

        private bool maxEnabled;

        [XmlAttribute("MaxEnabled")]
        public bool MaxEnabled
        {
            get
            {
                return this.maxEnabled;
            }

            set
            {
                if (this.maxEnabled != value)
                {
                    this.maxEnabled = value;
                    this.RaisePropertyChanged("MaxEnabled");
                }
            }
        }

        /// <summary>
        /// The stored value defaults to 2 and is kept across datatype changes, even while the
        /// getter hides it.
        /// </summary>
        private int numberOfDecimals = 2;

        public int NumberOfDecimals
        {
            get
            {
                // Only `Double` and `Percent` expose the stored count. For example, with 3 stored,
                // switching to `Int` reads 0, and switching back to `Double` reads 3 again. The
                // setter compares against the stored field, not the value the getter shows.
                if (this.inputDatatype == InputDatatype.Double || this.inputDatatype == InputDatatype.Percent)
                {
                    return this.numberOfDecimals;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (this.numberOfDecimals != value)
                {
                    this.numberOfDecimals = value;
                    this.RaisePropertyChanged("NumberOfDecimals");
                }
            }
        }

        private bool multipleLines;

        [XmlAttribute("MultipleLines")]
        public bool MultipleLines
        {
            get
            {
                return this.multipleLines;
            }

            set
            {
                if (this.multipleLines != value)
                {
                    this.multipleLines = value;
                    this.RaisePropertyChanged("MultipleLines");
                }
            }
        }

        /// <summary>
        /// A new definition starts with two text area rows.
        /// </summary>
        private int textAreaRows = 2;

        [XmlAttribute("TextAreaRows")]
        public int TextAreaRows
        {
            get
            {
                return this.textAreaRows;
            }

            set
            {
                if (this.textAreaRows != value)
                {
                    this.textAreaRows = value;
                    this.RaisePropertyChanged("TextAreaRows");
                }
            }
        }

        private String inputMask = String.Empty;

        [XmlAttribute("InputMask")]
        public string InputMask
        {
            get
            {
                return this.inputMask;
            }

            set
            {
                if (this.inputMask != value)
                {
                    this.inputMask = value;
                    this.RaisePropertyChanged("InputMask");
                }
            }
        }

        private ObservableCollectionEx<InputOption> inputOptions;

        [XmlArray("InputOptions")]
        public ObservableCollectionEx<InputOption> InputOptions
        {
            get
            {
                // The handlers are attached only here, when the collection is created on first
                // read. A collection assigned through the setter is stored as is, without them.
                if (this.inputOptions == null)
                {
                    this.inputOptions = new ObservableCollectionEx<InputOption>();
                    this.inputOptions.CollectionChanged +=
                        new NotifyCollectionChangedEventHandler(this.inputOptions_CollectionChanged);
                    ((INotifyPropertyChanged)this.inputOptions).PropertyChanged += this.InputOptionsChanged;
                }

                return this.inputOptions;
            }

            set
            {
                if (this.inputOptions != value)
                {
                    this.inputOptions = value;
                    this.RaisePropertyChanged("InputOptions");
                }
            }
        }

        private void InputOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property name the collection raises is forwarded as a change of `InputOptions`,
            // except names listed in `GlobalConstants.PropertyIgnore`.
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                this.RaisePropertyChanged("InputOptions");
            }
        }

        private void inputOptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        private ObservableCollectionEx<InputDefinitionFilter> inputFilters;

        [XmlArray("InputFilters")]
        public ObservableCollectionEx<InputDefinitionFilter> InputFilters
        {
            get
            {
                // Created and wired on first read, in the same way as `InputOptions`.
                if (this.inputFilters == null)
                {
                    this.inputFilters = new ObservableCollectionEx<InputDefinitionFilter>();
                    this.inputFilters.CollectionChanged +=
                        new NotifyCollectionChangedEventHandler(this.inputFilters_CollectionChanged);
                    ((INotifyPropertyChanged)this.inputFilters).PropertyChanged += this.InputFiltersChanged;
                }

                return this.inputFilters;
            }

            set
            {
                if (this.inputFilters != value)
                {
                    this.inputFilters = value;
                    this.RaisePropertyChanged("InputFilters");
                }
            }
        }

        private void InputFiltersChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards the collection's property changes as a change of `InputFilters`, except
            // names listed in `GlobalConstants.PropertyIgnore`.
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                this.RaisePropertyChanged("InputFilters");
            }
        }

        private void inputFilters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        private bool ignoreContextFilter;

        [XmlAttribute("IgnoreContextFilter")]
        public bool IgnoreContextFilter
        {
            get
            {
                return this.ignoreContextFilter;
            }

            set
            {
                if (this.ignoreContextFilter != value)
                {
                    this.ignoreContextFilter = value;
                    this.RaisePropertyChanged("IgnoreContextFilter");
                }
            }
        }

        private bool inputOptionsMultiple = false;

        [XmlAttribute("InputOptionsMultiple")]
        public bool InputOptionsMultiple
        {
            get
            {
                return this.inputOptionsMultiple;
            }

            set
            {
                if (this.inputOptionsMultiple != value)
                {
                    this.inputOptionsMultiple = value;
                    this.RaisePropertyChanged("InputOptionsMultiple");
                }
            }
        }

        private String tooltip = string.Empty;

        [XmlElement("Tooltip")]
        public string Tooltip
        {
            get
            {
                return this.tooltip;
            }

            set
            {
                if (this.tooltip != value)
                {
                    this.tooltip = value;
                    this.RaisePropertyChanged("Tooltip");
                }
            }
        }

        private String inputPlaceholder = String.Empty;

        [XmlAttribute("InputPlaceholder")]
        public string InputPlaceholder
        {
            get
            {
                return this.inputPlaceholder;
            }

            set
            {
                if (this.inputPlaceholder != value)
                {
                    this.inputPlaceholder = value;
                    this.RaisePropertyChanged("InputPlaceholder");
                }
            }
        }

        public bool IsStringDatatype
        {
            get
            {
                return this.InputDatatype == InputDatatype.String;
            }
        }

        public bool IsNumericDatatype
        {
            get
            {
                // `Percent` counts as both numeric and decimal, which matches the datatypes for
                // which `NumberOfDecimals` returns its stored value.
                return this.InputDatatype == InputDatatype.Double || this.InputDatatype == InputDatatype.Int || this.inputDatatype == InputDatatype.Percent;
            }
        }

        public bool IsDecimalNumericDatatype
        {
            get
            {
                return this.InputDatatype == InputDatatype.Double || this.inputDatatype == InputDatatype.Percent;
            }
        }

        public bool IsMaskedInputDatatype
        {
            get
            {
                return this.InputDatatype == InputDatatype.MaskedInput;
            }
        }

        public bool IsOptionsDatatype
        {
            get
            {
                return this.InputDatatype == InputDatatype.Options;
            }
        }

        public bool Validate()
        {
            return true;
        }

        public object Clone()
        {
            // `MemberwiseClone` copies field references, so both collections are shared at first.
            // Only the filters are replaced below, and `inputOptions` stays shared between the
            // original and the copy.
            var returnValue = this.MemberwiseClone() as InputDefinition;
            if (returnValue == null)
            {
                return returnValue;
            }

            List<InputDefinitionFilter> clonedItems = new List<InputDefinitionFilter>();
            // Reading `InputFilters` on the original creates its collection if needed. Each filter
            // is copied through its own `Clone`, and the `as` cast yields null for a clone that is
            // not an `InputDefinitionFilter`.
            foreach (InputDefinitionFilter currItem in this.InputFilters)
            {
                clonedItems.Add(currItem.Clone() as InputDefinitionFilter);
            }

            // Clearing the shared reference makes the copy's getter build a new collection whose
            // handlers are bound to the copy. Without this, filters added to the copy would go
            // into the original's collection and raise notifications on the original.
            returnValue.inputFilters = null;
            foreach (InputDefinitionFilter currItem in clonedItems)
            {
                returnValue.InputFilters.Add(currItem);
            }

            return returnValue;
        }
    }
}
