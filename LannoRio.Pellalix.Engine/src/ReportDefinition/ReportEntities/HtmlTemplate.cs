using LannoRio.Pellalix.Engine.General;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Pellalix.Common;
using Pellalix.Common.Collections;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities
{
    /// <summary>
    /// HTML that template presenters show. The text names its macros as {{ID}}; each macro in
    /// HtmlTemplateMacros holds the value that takes the macro's place.
    /// </summary>
    public class HtmlTemplate : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged, ICopyableObject
    {
        private static readonly Regex _macroExpression = new Regex(@"\{\{([^{}]+)\}\}");

        private HtmlTemplateType _htmlTemplateType = HtmlTemplateType.Local;
        private string _rawHtmlTemplate = String.Empty;
        private byte[] _previewImg;
        private string _created;
        private ObservableCollectionEx<HtmlTemplateMacro> _htmlTemplateMacros;
        private CopyableObjectType _copyType;

        public HtmlTemplate()
        {
            CopyType = CopyableObjectType.HtmlTemplate;
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder { get { return 100; } }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType { get { return PellalixEntityType.HtmlTemplate; } }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public CopyableObjectType CopyType
        {
            get { return _copyType; }
            set { _copyType = value; }
        }

        [XmlAttribute("HtmlTemplateType")]
        public HtmlTemplateType HtmlTemplateType
        {
            get { return _htmlTemplateType; }
            set
            {
                if (_htmlTemplateType != value)
                {
                    _htmlTemplateType = value;
                    RaisePropertyChanged("HtmlTemplateType");
                }
            }
        }

        /// <summary>
        /// The template text with its {{ID}} macro expressions.
        /// </summary>
        [XmlElement("RawHtmlTemplate")]
        public string RawHtmlTemplate
        {
            get { return _rawHtmlTemplate; }
            set
            {
                if (_rawHtmlTemplate != value)
                {
                    _rawHtmlTemplate = value;
                    RaisePropertyChanged("RawHtmlTemplate");
                }
            }
        }

        [XmlElement("PreviewImg")]
        public byte[] PreviewImg
        {
            get { return _previewImg; }
            set
            {
                if (_previewImg != value)
                {
                    _previewImg = value;
                    RaisePropertyChanged("PreviewImg");
                }
            }
        }

        [XmlAttribute("Created")]
        public string Created
        {
            get { return _created; }
            set
            {
                if (_created != value)
                {
                    _created = value;
                    RaisePropertyChanged("Created");
                }
            }
        }

        [XmlArray("HtmlTemplateMacros")]
        public ObservableCollectionEx<HtmlTemplateMacro> HtmlTemplateMacros
        {
            get
            {
                if (_htmlTemplateMacros == null)
                {
                    _htmlTemplateMacros = new ObservableCollectionEx<HtmlTemplateMacro>();
                    _htmlTemplateMacros.CollectionChanged += _htmlTemplateMacros_CollectionChanged;
                    _htmlTemplateMacros.PropertyChanged += HtmlTemplateMacros_PropertyChanged;
                }
                return _htmlTemplateMacros;
            }
            set
            {
                if (_htmlTemplateMacros != value)
                {
                    _htmlTemplateMacros = value;
                    RaisePropertyChanged("HtmlTemplateMacros");
                }
            }
        }

        /// <summary>
        /// The reports using the template, report ID to report name, filled by the loader.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public Dictionary<string, string> UsedIn { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Scans RawHtmlTemplate for {{ID}} expressions. Macros found keep their values and get
        /// their Occurences counted, macros whose expression is gone are removed, and IDs without
        /// a macro get a new one with that ID as caption and no value.
        /// </summary>
        public void RefreshTemplateMacros()
        {
            // ID to number of occurrences, in the order of first appearance.
            List<string> ids = new List<string>();
            Dictionary<string, int> occurences = new Dictionary<string, int>();
            foreach (Match match in _macroExpression.Matches(RawHtmlTemplate ?? String.Empty))
            {
                string id = match.Groups[1].Value;
                if (occurences.ContainsKey(id))
                {
                    occurences[id]++;
                }
                else
                {
                    ids.Add(id);
                    occurences.Add(id, 1);
                }
            }

            for (int i = HtmlTemplateMacros.Count - 1; i >= 0; i--)
            {
                if (HtmlTemplateMacros[i].ID == null || !occurences.ContainsKey(HtmlTemplateMacros[i].ID))
                {
                    HtmlTemplateMacros.RemoveAt(i);
                }
            }

            foreach (string id in ids)
            {
                HtmlTemplateMacro macro = HtmlTemplateMacros.FirstOrDefault(x => x.ID == id);
                if (macro == null)
                {
                    macro = new HtmlTemplateMacro() { ID = id, Caption = id };
                    HtmlTemplateMacros.Add(macro);
                }
                macro.Occurences = occurences[id];
            }
        }

        /// <summary>
        /// The template text with each macro's expression replaced by the macro's Value, e.g.
        /// "font-size:{{TitleSize}}" with Value "14px" gives "font-size:14px". Macros without a
        /// value leave their expression in place.
        /// </summary>
        public string UpdateTemplate()
        {
            string template = RawHtmlTemplate;
            if (template == null)
            {
                return null;
            }
            foreach (HtmlTemplateMacro macro in HtmlTemplateMacros)
            {
                if (macro.Value != null)
                {
                    template = template.Replace(macro.MacroExpression, macro.Value);
                }
            }
            return template;
        }

        /// <summary>
        /// Copy with its own macros (copied one by one) and its own UsedIn; the ID stays, so the
        /// caller gives the copy a new one.
        /// </summary>
        public object Copy()
        {
            HtmlTemplate newTemplate = MemberwiseClone() as HtmlTemplate;
            // Filled before the handlers are attached, so copying raises nothing.
            ObservableCollectionEx<HtmlTemplateMacro> macros = new ObservableCollectionEx<HtmlTemplateMacro>();
            foreach (HtmlTemplateMacro macro in HtmlTemplateMacros)
            {
                macros.Add(macro.Copy() as HtmlTemplateMacro);
            }
            macros.CollectionChanged += newTemplate._htmlTemplateMacros_CollectionChanged;
            macros.PropertyChanged += newTemplate.HtmlTemplateMacros_PropertyChanged;
            newTemplate._htmlTemplateMacros = macros;
            newTemplate.UsedIn = new Dictionary<string, string>(UsedIn);
            return newTemplate;
        }

        /// <summary>
        /// Always true.
        /// </summary>
        public bool Validate()
        {
            return true;
        }

        private void _htmlTemplateMacros_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("HtmlTemplateMacros");
        }

        private void HtmlTemplateMacros_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("HtmlTemplateMacros");
            }
        }
    }
}
