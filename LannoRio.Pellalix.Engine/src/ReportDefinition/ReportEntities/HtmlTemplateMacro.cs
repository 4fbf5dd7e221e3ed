/*
 * Holds one named template macro whose string Value is the only stored form of its setting, and
 * exposes typed views of that string for four kinds chosen by ValueType: a font size, four CSS
 * sizes, four colors, or a shadow. Each typed getter parses Value afresh and caches the part in a
 * backing field. Each typed setter updates that field and rebuilds the whole Value from all cached
 * fields of its kind, which re-enters the Value setter and re-announces every typed property.
 * Typed getters and setters of a kind other than the current ValueType return fixed results or do
 * nothing. ID, Caption and Description are checked against their data annotations, and failures
 * are reported through INotifyDataErrorInfo.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    public class HtmlTemplateMacro: INotifyPropertyChanged, INotifyDataErrorInfo
    {
        #region Fields
        private string _id;
        private string _caption;
        private string _description;
        private string _value;
        /// <summary>
        /// The fields from _fontSize to _shadowSizeUnit cache the parts of Value. Each one is
        /// refreshed only when its own getter runs, but the rebuild methods read all the fields of
        /// a kind. A part whose getter has not run since Value last changed is therefore written
        /// back with its old value, 0 or a blank.
        /// </summary>
        private double _fontSize;
        private string _fontSizeUnit;
        private double _cssSizeTop;
        private double _cssSizeRight;
        private double _cssSizeBottom;
        private double _cssSizeLeft;
        private string _cssSizeUnit;
        private string _colorsTop;
        private string _colorsRight;
        private string _colorsBottom;
        private string _colorsLeft;
        private string _shadowColor;
        private double _shadowSize1;
        private double _shadowSize2;
        private double _shadowSize3;
        private string _shadowSizeUnit;
        private string _valueType;
        private string _group;
        private bool _changedInReport;
        private int _occurences;
        /// <summary>
        /// Validation messages keyed by property name. A key exists only while that property has at
        /// least one failure, because ValidateProperty removes the key when a check passes.
        /// </summary>
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        #endregion Fields
        #region Contructors
        public HtmlTemplateMacro()
        {

        }
        #endregion Constructors

        #region Properties

        [XmlAttribute("ID")]
        [JsonProperty("id")]
        [StringLength(50, MinimumLength = 1)]
        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    // Validation runs after the assignment, so a value outside the 1 to 50
                    // character rule is still stored and is only recorded in _errors for GetErrors
                    // and HasErrors to report.
                    ValidateProperty("ID", value);
                    RaisePropertyChanged("ID");
                }
            }

        }

        [XmlAttribute("Caption")]
        [JsonProperty("caption")]
        [StringLength(256, MinimumLength = 1)]
        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    ValidateProperty("Caption", value);
                    RaisePropertyChanged("Caption");
                    // DesignerCaption is announced together with Caption so that anything bound
                    // under that name re-reads it after every caption change.
                    RaisePropertyChanged("DesignerCaption");
                }
            }
        }


        [XmlAttribute("Description")]
        [JsonProperty("description")]
        [StringLength(1024)]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    ValidateProperty("Description", value);
                    RaisePropertyChanged("Description");
                }
            }
        }


        [XmlAttribute("Value")]
        [JsonProperty("value")]
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (_value != value)
                {
                    // A change counts as an edit in the report only when a previous value existed
                    // and UsedInTemplatePresenter is true. The first assignment, while _value is
                    // still null, leaves ChangedInReport untouched.
                    if (_value != null && UsedInTemplatePresenter == true)
                    {
                        this.ChangedInReport = true;
                    }
                    _value = value;

                    //Update all the nodes
                    //FontSize
                    RaisePropertyChanged("FontSize");
                    RaisePropertyChanged("FontSizeUnit");
                    //CssSize
                    RaisePropertyChanged("CssSizeTop");
                    RaisePropertyChanged("CssSizeRight");
                    RaisePropertyChanged("CssSizeBottom");
                    RaisePropertyChanged("CssSizeLeft");
                    RaisePropertyChanged("CssSizeUnit");
                    //Colors
                    RaisePropertyChanged("ColorsTop");
                    RaisePropertyChanged("ColorsRight");
                    RaisePropertyChanged("ColorsBottom");
                    RaisePropertyChanged("ColorsLeft");
                    //Shadow
                    RaisePropertyChanged("ShadowColor");
                    RaisePropertyChanged("ShadowSize1");
                    RaisePropertyChanged("ShadowSize2");
                    RaisePropertyChanged("ShadowSize3");
                    RaisePropertyChanged("ShadowSizeUnit");

                    RaisePropertyChanged("Value");
                }
            }
        }
        #region FontSize Part
        /// <summary>
        /// Rebuilds Value from the cached size and unit using invariant formatting, so the decimal
        /// separator is always a dot; 14.5 with px gives 14.5px. Assigning Value already raises
        /// Value through its setter, so the next line repeats that notification.
        /// </summary>
        private void CalculateFontSizeValue()
        {
            Value = FormattableString.Invariant($"{_fontSize}{_fontSizeUnit}");
            RaisePropertyChanged("Value");
        }

        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public double FontSize
        {
            get
            {
                // Any other ValueType, or none, reads as 0 without looking at Value.
                if (ValueType == null || ValueType != "FontSize")
                {
                    return 0;
                }

                // The units are tested in the order px, rem, em because rem also contains em;
                // testing em first would cut 1.5rem to 1.5r, which does not parse. For example,
                // 12px gives 12 and 1.5rem gives 1.5, while null, empty or 12pt fall through to
                // 25.
                if (Value != null && Value.Contains("px"))
                {
                    _fontSize = Convert.ToDouble(Value.Substring(0, Value.IndexOf("px")).Trim(), CultureInfo.InvariantCulture);
                }
                else if (Value != null && Value.Contains("rem"))
                {
                    _fontSize = Convert.ToDouble(Value.Substring(0, Value.IndexOf("rem")).Trim(), CultureInfo.InvariantCulture);
                }
                else if (Value != null && Value.Contains("em"))
                {
                    _fontSize = Convert.ToDouble(Value.Substring(0, Value.IndexOf("em")).Trim(), CultureInfo.InvariantCulture);
                }
                else
                {
                    _fontSize = 25;
                }
                return _fontSize;
            }
            set
            {
                if (ValueType == null || ValueType != "FontSize")
                {
                    return;
                }

                // The comparison is made against the cache, and the rebuild also uses the cached
                // _fontSizeUnit. If the unit getter has not run, that cache is null and 12 is
                // written as the bare text 12.
                if (_fontSize != value)
                {
                    _fontSize = value;
                    RaisePropertyChanged("FontSize");
                    CalculateFontSizeValue();
                }
            }
        }


        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public string FontSizeUnit
        {
            get
            {
                // For any other ValueType the unit reads as XX and writes are ignored.
                if (ValueType == null || ValueType != "FontSize")
                {
                    return "XX";
                }

                // Any Value containing em, including rem values, reports em; everything else, null
                // included, reports px. The result is cached for CalculateFontSizeValue.
                _fontSizeUnit = Value != null && Value.Contains("em") ? "em" : "px";
                return _fontSizeUnit;
            }
            set
            {
                if (ValueType == null || ValueType != "FontSize")
                {
                    return;
                }

                if (_fontSizeUnit != value)
                {
                    _fontSizeUnit = value;
                    RaisePropertyChanged("FontSizeUnit");
                    CalculateFontSizeValue();
                }
            }
        }


        #endregion
        #region CssSize Part
        /// <summary>
        /// Writes the four sides in top, right, bottom, left order, each followed by the shared
        /// unit, with invariant formatting; the sides 1, 2, 0.5 and 4 with em give 1em 2em 0.5em
        /// 4em.
        /// </summary>
        private void CalculateCssSizeValue()
        {
            Value = FormattableString.Invariant($"{_cssSizeTop}{_cssSizeUnit} {_cssSizeRight}{_cssSizeUnit} {_cssSizeBottom}{_cssSizeUnit} {_cssSizeLeft}{_cssSizeUnit}");
            RaisePropertyChanged("Value");
        }

        /// <summary>
        /// Returns the index-th space-separated number of Value as text after removing the unit.
        /// For 1px 2px 3px 4px, removing px leaves 1 2 3 4, so index 2 returns 3. A part that does
        /// not parse as an invariant number returns 0, and repeated spaces produce empty parts that
        /// also return 0. A Value with neither px nor em returns 5, and so does a null Value or an
        /// index past the last part, through the exception handler.
        /// </summary>
        private string GetCssSizePart(int index)
        {
            try
            {
                if (Value.Contains("px"))
                {
                    string part = Value.Replace("px", "").Trim().Split(' ')[index];
                    double result;
                    if (!double.TryParse(part, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                    {
                        return "0";
                    }

                    return part;
                }
                else if (Value.Contains("em"))
                {
                    string part = Value.Replace("em", "").Trim().Split(' ')[index];
                    double result;
                    if (!double.TryParse(part, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                    {
                        return "0";
                    }

                    return part;
                }
                else
                {
                    return "5";
                }
            }
            catch (Exception)
            {
                return "5";
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public double CssSizeTop
        {
            get
            {
                // Other value types read as 0 and ignore writes. For CssSize the side is parsed
                // from Value on every read.
                if (ValueType == null || ValueType != "CssSize")
                {
                    return 0;
                }

                _cssSizeTop = Convert.ToDouble(GetCssSizePart(0), CultureInfo.InvariantCulture);
                return _cssSizeTop;
            }
            set
            {
                if (ValueType == null || ValueType != "CssSize")
                {
                    return;
                }

                if (_cssSizeTop != value)
                {
                    _cssSizeTop = value;
                    RaisePropertyChanged("CssSizeTop");
                    // The rebuild takes the other three sides and the unit from their caches,
                    // which match Value only if their getters ran after Value last changed.
                    CalculateCssSizeValue();
                }
            }
        }


        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public double CssSizeRight
        {
            get
            {
                if (ValueType == null || ValueType != "CssSize")
                {
                    return 0;
                }

                // Index 1 is the second space-separated part, the right side.
                _cssSizeRight = Convert.ToDouble(GetCssSizePart(1), CultureInfo.InvariantCulture);
                return _cssSizeRight;
            }
            set
            {
                if (ValueType == null || ValueType != "CssSize")
                {
                    return;
                }

                if (_cssSizeRight != value)
                {
                    _cssSizeRight = value;
                    RaisePropertyChanged("CssSizeRight");
                    CalculateCssSizeValue();
                }
            }
        }
        
        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public double CssSizeBottom
        {
            get
            {
                if (ValueType == null || ValueType != "CssSize")
                {
                    return 0;
                }

                // Index 2 is the third part, the bottom side.
                _cssSizeBottom = Convert.ToDouble(GetCssSizePart(2), CultureInfo.InvariantCulture);
                return _cssSizeBottom;
            }
            set
            {
                if (ValueType == null || ValueType != "CssSize")
                {
                    return;
                }

                if (_cssSizeBottom != value)
                {
                    _cssSizeBottom = value;
                    RaisePropertyChanged("CssSizeBottom");
                    CalculateCssSizeValue();
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public double CssSizeLeft
        {
            get
            {
                if (ValueType == null || ValueType != "CssSize")
                {
                    return 0;
                }

                // Index 3 is the fourth part, the left side.
                _cssSizeLeft = Convert.ToDouble(GetCssSizePart(3), CultureInfo.InvariantCulture);
                return _cssSizeLeft;
            }
            set
            {
                if (ValueType == null || ValueType != "CssSize")
                {
                    return;
                }

                if (_cssSizeLeft != value)
                {
                    _cssSizeLeft = value;
                    RaisePropertyChanged("CssSizeLeft");
                    CalculateCssSizeValue();
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public string CssSizeUnit
        {
            get
            {
                if (ValueType == null || ValueType != "CssSize")
                {
                    return "XX";
                }

                // Any Value containing em, including rem values, reports em; otherwise it reports
                // px.
                _cssSizeUnit = Value.Contains("em") ? "em" : "px";
                return _cssSizeUnit;
            }
            set
            {
                if (ValueType == null || ValueType != "CssSize")
                {
                    return;
                }

                if (_cssSizeUnit != value)
                {
                    _cssSizeUnit = value;
                    RaisePropertyChanged("CssSizeUnit");
                    CalculateCssSizeValue();
                }
            }
        }
        #endregion
        #region Colors Part

        /// <summary>
        /// Joins the four cached colors with single spaces in top, right, bottom, left order. No
        /// culture formatting applies because the parts are already strings.
        /// </summary>
        private void CalculateColorsValue()
        {
            Value = $"{_colorsTop} {_colorsRight} {_colorsBottom} {_colorsLeft}";
            RaisePropertyChanged("Value");
        }

        /// <summary>
        /// Takes the index-th part of Value split on single spaces and keeps it only if it starts
        /// with rgba; otherwise it returns rgba(0,0,0,0). For rgba(1,2,3,1) rgba(4,5,6,1), index 1
        /// returns rgba(4,5,6,1). A color written with spaces inside its parentheses splits into
        /// several parts and shifts the later indexes. A null Value or a missing index is caught
        /// and also gives rgba(0,0,0,0).
        /// </summary>
        private string GetColorsPart(int index)
        {
            try
            {
                var part = Value.Split(' ')[index];
                if(!part.StartsWith("rgba"))
                {
                    return "rgba(0,0,0,0)";
                }

                return part;
            }
            catch (Exception)
            {
                return "rgba(0,0,0,0)";
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public string ColorsTop
        {
            get
            {
                // Other value types read as XX and ignore writes.
                if (ValueType == null || ValueType != "Colors")
                {
                    return "XX";
                }

                _colorsTop = GetColorsPart(0);
                return _colorsTop;
            }
            set
            {
                if (ValueType == null || ValueType != "Colors")
                {
                    return;
                }

                if (_colorsTop != value)
                {
                    _colorsTop = value;
                    RaisePropertyChanged("ColorsTop");
                    // One changed side rebuilds Value from all four caches, so a side whose getter
                    // has not run since Value changed is written as a blank or an old color.
                    CalculateColorsValue();
                }
            }
        }


        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public string ColorsRight
        {
            get
            {
                if (ValueType == null || ValueType != "Colors")
                {
                    return "XX";
                }

                _colorsRight = GetColorsPart(1);
                return _colorsRight;
            }
            set
            {
                if (ValueType == null || ValueType != "Colors")
                {
                    return;
                }

                if (_colorsRight != value)
                {
                    _colorsRight = value;
                    RaisePropertyChanged("ColorsRight");
                    CalculateColorsValue();
                }
            }
        }


        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public string ColorsBottom
        {
            get
            {
                if (ValueType == null || ValueType != "Colors")
                {
                    return "XX";
                }

                _colorsBottom = GetColorsPart(2);
                return _colorsBottom;
            }
            set
            {
                if (ValueType == null || ValueType != "Colors")
                {
                    return;
                }

                if (_colorsBottom != value)
                {
                    _colorsBottom = value;
                    RaisePropertyChanged("ColorsBottom");
                    CalculateColorsValue();
                }
            }
        }


        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public string ColorsLeft
        {
            get
            {
                if (ValueType == null || ValueType != "Colors")
                {
                    return "XX";
                }

                _colorsLeft = GetColorsPart(3);
                return _colorsLeft;
            }
            set
            {
                if (ValueType == null || ValueType != "Colors")
                {
                    return;
                }

                if (_colorsLeft != value)
                {
                    _colorsLeft = value;
                    RaisePropertyChanged("ColorsLeft");
                    CalculateColorsValue();
                }
            }
        }


        #endregion
        #region Shadow Parts
        /// <summary>
        /// Writes the color followed by three sizes that share one unit, with invariant formatting:
        /// rgba(0,0,0,0.5), 2, 2, 4 and px give rgba(0,0,0,0.5) 2px 2px 4px. This is the layout
        /// that GetShadowColor and GetShadowSizePart read back.
        /// </summary>
        private void CalculateShadowValue()
        {
            Value = FormattableString.Invariant($"{_shadowColor} {_shadowSize1}{_shadowSizeUnit} {_shadowSize2}{_shadowSizeUnit} {_shadowSize3}{_shadowSizeUnit}");
            RaisePropertyChanged("Value");
        }

        /// <summary>
        /// Removes px, em and semicolons, then takes the first space-separated part, so
        /// rgba(0,0,0,0.5) 2px 2px 4px; yields rgba(0,0,0,0.5). A first part that does not start
        /// with rgba, or any exception such as one from a null Value, gives rgba(0,0,0,0).
        /// </summary>
        private string GetShadowColor()
        {
            try
            {
                string part = Value.Replace("px", "").Replace("em", "").Replace(";", "").Split(' ')[0];
                if (!part.StartsWith("rgba"))
                {
                    return "rgba(0,0,0,0)";
                }

                return part;
            }
            catch (Exception)
            {
                return "rgba(0,0,0,0)";
            }
        }

        private string GetShadowSizePart(int index)
        {
            try
            {
                return Value.Replace("px", "").Replace("em", "").Replace(";", "").Split(' ')[index];
            }
            catch (Exception)
            {
                return "0";
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public string ShadowColor
        {
            get
            {
                // Other value types read the color as XX and the sizes below as 0, and all of them
                // ignore writes.
                if (ValueType == null || ValueType != "Shadow")
                {
                    return "XX";
                }

                _shadowColor = GetShadowColor();
                return _shadowColor;
            }
            set
            {
                if (ValueType == null || ValueType != "Shadow")
                {
                    return;
                }

                if (_shadowColor != value)
                {
                    _shadowColor = value;
                    RaisePropertyChanged("ShadowColor");
                    CalculateShadowValue();
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public double ShadowSize1
        {
            get
            {
                if (ValueType == null || ValueType != "Shadow")
                {
                    return 0;
                }

                // Part 1 is the first size after the color.
                _shadowSize1 = Convert.ToDouble(GetShadowSizePart(1), CultureInfo.InvariantCulture);
                return _shadowSize1;
            }
            set
            {
                if (ValueType == null || ValueType != "Shadow")
                {
                    return;
                }

                if (_shadowSize1 != value)
                {
                    _shadowSize1 = value;
                    RaisePropertyChanged("ShadowSize1");
                    CalculateShadowValue();
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public double ShadowSize2
        {
            get
            {
                if (ValueType == null || ValueType != "Shadow")
                {
                    return 0;
                }

                _shadowSize2 = Convert.ToDouble(GetShadowSizePart(2), CultureInfo.InvariantCulture);
                return _shadowSize2;
            }
            set
            {
                if (ValueType == null || ValueType != "Shadow")
                {
                    return;
                }

                if (_shadowSize2 != value)
                {
                    _shadowSize2 = value;
                    RaisePropertyChanged("ShadowSize2");
                    CalculateShadowValue();
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public double ShadowSize3
        {
            get
            {
                if (ValueType == null || ValueType != "Shadow")
                {
                    return 0;
                }

                _shadowSize3 = Convert.ToDouble(GetShadowSizePart(3), CultureInfo.InvariantCulture);
                return _shadowSize3;
            }
            set
            {
                if (ValueType == null || ValueType != "Shadow")
                {
                    return;
                }

                if (_shadowSize3 != value)
                {
                    _shadowSize3 = value;
                    RaisePropertyChanged("ShadowSize3");
                    CalculateShadowValue();
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public string ShadowSizeUnit
        {
            get
            {
                if (ValueType == null || ValueType != "Shadow")
                {
                    return "XX";
                }

                // Any Value containing em reports em; otherwise it reports px.
                _shadowSizeUnit = Value.Contains("em") ? "em" : "px";
                return _shadowSizeUnit;
            }
            set
            {
                if (ValueType == null || ValueType != "Shadow")
                {
                    return;
                }

                if (_shadowSizeUnit != value)
                {
                    _shadowSizeUnit = value;
                    RaisePropertyChanged("ShadowSizeUnit");
                    CalculateShadowValue();
                }
            }
        }
        #endregion

        /// <summary>
        /// Selects which typed view is active. The typed accessors compare it with FontSize,
        /// CssSize, Colors and Shadow, and any other string disables all of them. Changing it
        /// raises only ValueType, not the typed views.
        /// </summary>
        [XmlAttribute("ValueType")]
        [JsonProperty("valueType")]
        public string ValueType
        {
            get
            {
                return _valueType;
            }
            set
            {
                if (_valueType != value)
                {
                    _valueType = value;
                    
                    RaisePropertyChanged("ValueType");
                }
            }
        }

        [XmlAttribute("MacroExpression")]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public string MacroExpression
        {
            get
            {
                // Built from ID on every read: ID title gives {{title}}, and a null ID gives {{}}.
                return "{{" + ID + "}}";
            }
        }

        [XmlAttribute("Group")]
        [JsonProperty("Group")]
        public string Group
        {
            get
            {
                return _group;
            }
            set
            {
                if (_group != value)
                {
                    _group = value;
                    RaisePropertyChanged("Group");
                }
            }
        }


        /// <summary>
        /// Stored with the macro, so a flag set by the Value setter is saved and loaded along with
        /// it.
        /// </summary>
        [XmlAttribute("ChangedInReport")]
        [JsonProperty("ChangedInReport")]
        public bool ChangedInReport
        {
            get
            {
                return _changedInReport;
            }
            set
            {
                if (_changedInReport != value)
                {
                    _changedInReport = value;
                    RaisePropertyChanged("ChangedInReport");
                }
            }
        }

        /// <summary>
        /// A plain counter with no change notification, so bindings do not see updates to it.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public int Occurences
        {
            get
            {
                return _occurences;
            }
            set
            {
                _occurences = value;
            }
        }

        /// <summary>
        /// Gates the ChangedInReport marking in the Value setter. It is not serialized, so it
        /// starts false on every new or loaded instance.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public bool UsedInTemplatePresenter { get; set; } = false;

        #region Methods
        /// <summary>
        /// Returns the result of Clone typed as object.
        /// </summary>
        public object Copy()
        {
            HtmlTemplateMacro clone = Clone() as HtmlTemplateMacro;
            if (clone == null)
            {
                //If the clone failed.
                return null;
            }
            else
            {
                return clone;
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. The copy shares the _errors dictionary and keeps
        /// the same PropertyChanged and ErrorsChanged subscribers, because event fields are copied
        /// like the other fields.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone() as HtmlTemplateMacro;
        }

        /// <summary>
        /// Compares only the descriptive metadata, using ordinal string equality on Caption,
        /// Description, ValueType and Group; ID and Value are ignored. A null argument returns
        /// false.
        /// </summary>
        public bool CompareTo(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            HtmlTemplateMacro p = (HtmlTemplateMacro)obj;
            if (p == null)
            {
                return false;
            }

            return string.Equals(this.Caption, p.Caption)
                && string.Equals(this.Description, p.Description)
                && string.Equals(this.ValueType, p.ValueType)
                && string.Equals(this.Group, p.Group);
        }

        /// <summary>
        /// Copies the same four fields that CompareTo checks and leaves ID, Value and
        /// ChangedInReport as they are. Each assignment goes through its setter, so validation and
        /// notifications run.
        /// </summary>
        public void CopyFrom(HtmlTemplateMacro other)
        {
            this.Caption = other.Caption;
            this.Description = other.Description;
            this.ValueType = other.ValueType;
            this.Group = other.Group;
        }

        public void CopyAllFrom(HtmlTemplateMacro other)
        {
            // ValueType is assigned before Value, so when the Value setter announces the typed
            // views they parse under the new kind. Assigning Value can set ChangedInReport when
            // this macro already had a value and UsedInTemplatePresenter is true.
            this.Caption = other.Caption;
            this.Description = other.Description;
            this.ValueType = other.ValueType;
            this.Group = other.Group;
            this.Value = other.Value;
            this.ID = other.ID;
        }
        #endregion
        #endregion

        #region INotifyPropertyChanged Methods
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region INotifyDataErrorInfo
        [XmlIgnore]
        [JsonIgnore]
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public bool HasErrors
        {
            // True when any property has at least one message. The catch falls through to true, so
            // a failure while enumerating counts as having errors.
            get
            {
                try
                {
                    if (_errors.Values.FirstOrDefault(r => r.Count > 0) != null)
                    {
                        return true;
                    }

                    return false;
                }
                catch
                {
                    // ignored
                }
                return true;
            }
        }

        /// <summary>
        /// A null name returns null rather than errors for the whole object. An unknown name also
        /// returns null, because TryGetValue replaces the empty list with null when the key is
        /// missing.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            var errorsForName = new List<string>();

            if (propertyName != null)
            {
                _errors.TryGetValue(propertyName, out errorsForName);

                return errorsForName;
            }
            return null;
        }

        /// <summary>
        /// Checks the candidate value against the data annotation attributes of the named property
        /// through Validator.TryValidateProperty. On failure it replaces that property's message
        /// list, and on success it deletes it. ErrorsChanged is raised after every check, even when
        /// the result has not changed.
        /// </summary>
        private void ValidateProperty<T>(string propertyName, T value)
        {
            var validationResults = new List<ValidationResult>();
            var context = new ValidationContext(this);
            context.MemberName = propertyName;

            Validator.TryValidateProperty(
                value,
                context,
                validationResults);

            if (validationResults.Any())
            {
                _errors[propertyName] = validationResults.Select(x => x.ErrorMessage).ToList();
            }
            else
            {
                _errors.Remove(propertyName);
            }

            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }

}
