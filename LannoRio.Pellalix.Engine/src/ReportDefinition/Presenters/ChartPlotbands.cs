/*
 * Holds a chart plot band's caption, color and opacity as strings, plus a result section, and
 * raises PropertyChanged only when a stored value actually changes. DesignerCaption is computed
 * from Caption and the section's identification mode and query. Changes to the caption, or to
 * those section fields, therefore also announce DesignerCaption. Assigning Section subscribes to
 * the section's own notifications and forwards them. Clone and Copy build a copy with no listeners
 * whose Section is replaced by the section's Clone result.
 */
using Pellalix.Common;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;

namespace LannoRio.Pellalix.Engine.ReportDefinition.Presenters
{
    public class ChartPlotbands : INotifyPropertyChanged, ICopyableObject
    {
        public ChartPlotbands()
        {
            // Tags the instance so callers working through ICopyableObject can tell which kind of
            // object they hold.
            this.CopyType = CopyableObjectType.ChartPlotbands;
        }

        private LannoRio.Pellalix.Engine.ReportDefinition.ResultSections.ResultSection _section;
        private string _caption = string.Empty;
        private string _color = string.Empty;
        private string _opacity = "";

        public CopyableObjectType CopyType { get; set; }

        [XmlAttribute("Caption")]
        public string Caption
        {
            get { return _caption; }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    RaisePropertyChanged("Caption");
                    // DesignerCaption is derived from Caption, so bindings to it must refresh as
                    // well.
                    RaisePropertyChanged("DesignerCaption");
                }
            }
        }

        /// <summary>
        /// Computed on demand and excluded from XML, JSON and BSON so it is never stored or read
        /// back.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string DesignerCaption
        {
            get
            {
                // Without a section or with an empty identification query, the plain Caption is
                // shown.
                if (Section != null && ! string.IsNullOrEmpty(Section.SectionIdentificationQuery))
                {
                    if (string.IsNullOrEmpty(this.Caption) && this.Caption != "/")
                    {
                        return Section.SectionIdentificationMode.ToString() + " - " + Section.SectionIdentificationQuery;                        
                    }
                    else
                    {
                        // With mode M, query "Q" and caption "Band", this returns "M - Q  Band",
                        // with two spaces before the caption.
                        return Section.SectionIdentificationMode.ToString() + " - " + Section.SectionIdentificationQuery + "  " + this.Caption;
                    }
                }
                else
                {
                    return this.Caption;
                }
            }
        }

        [XmlAttribute("Color")]
        public string Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    RaisePropertyChanged("Color");
                }
            }
        }

        [XmlAttribute("Opacity")]
        public string Opacity
        {
            get { return _opacity; }
            set
            {
                if (_opacity != value)
                {
                    _opacity = value;
                    RaisePropertyChanged("Opacity");
                }
            }
        }

        [XmlElement("Section")]
        public LannoRio.Pellalix.Engine.ReportDefinition.ResultSections.ResultSection Section
        {
            get
            {
                return _section;
            }
            set
            {
                if (_section != value)
                {
                    _section = value;
                    if (_section != null)
                    {
                        // Subscribing lets edits inside the section reach listeners of this
                        // object.
                        _section.PropertyChanged += _section_PropertyChanged;
                    }
                    RaisePropertyChanged("Section");
                }
            }
        }



        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;





        public object Copy()
        {
            ChartPlotbands f = this.Clone() as ChartPlotbands;
            // A null from Clone is passed straight back to the caller.
            if (f == null) return null;

            f.Section = this.Section == null ? null : this.Section.Clone() as ResultSections.ResultSection;
            
            return f;
        }

        public object Clone()
        {
            ChartPlotbands f = this.MemberwiseClone() as ChartPlotbands;
            if (f == null) return f;
            // Clearing the copied event field keeps the copy from notifying this object's
            // subscribers.
            f.PropertyChanged = null;

            // The section is reassigned through the setter, which subscribes the copy's handler to
            // the new section.
            f.Section = this.Section == null ? null : this.Section.Clone() as ResultSections.ResultSection;
            return f;
        }

        private void _section_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two section fields feed DesignerCaption; any other section change is
            // reported only as Section.
            if (e.PropertyName == "SectionIdentificationQuery" || e.PropertyName == "SectionIdentificationMode")
            {
                RaisePropertyChanged("DesignerCaption");
            }
            RaisePropertyChanged("Section");
        }

    }
}
