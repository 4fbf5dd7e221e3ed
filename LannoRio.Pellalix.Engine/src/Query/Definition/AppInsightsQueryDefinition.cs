/*
 * Holds the text, target database and row limit of a non-MDX query, and keeps its parameter and
 * custom-filter lists in step with that text. Elements enter through AddNewElement, which routes
 * them by area and type, and leave through RemoveElement or RemoveParameter, which match by
 * case-insensitive unique name and source type. When the parameter collection reports a UniqueName
 * change, ParameterDef_PropertyChanged rewrites the old names inside Expression so the text still
 * refers to its parameters. Validate checks only that a caption is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using Pellalix.Common.Collections;
using System.ComponentModel;
using LannoRio.Pellalix.Engine.General;

using Microsoft.AnalysisServices.AdomdClient;
using System.Xml;
using Pellalix.Common.Olap;
using Pellalix.Common.Logging;
using Microsoft.Extensions.Logging;

namespace LannoRio.Pellalix.Engine.Query.Definition
{
    /// <summary>
    /// A query whose text goes unchanged into Expression and is sent to the application-monitoring
    /// service, not MDX.
    /// </summary>
    [XmlInclude(typeof(Parameter))]
    [XmlInclude(typeof(AppInsightsParameter))]
    public class AppInsightsQueryDefinition : CommonQueryDefinition
    {
        private string _database = string.Empty;
        private string _expression = string.Empty;
        private int _maxRowCount = 0;
        private ILogger<AppInsightsQueryDefinition> log;

        public AppInsightsQueryDefinition() : base()
        {
            // Runs after the base constructor, so this value replaces any value the base sets.
            IsMDXQuery = false;
            log = global::Pellalix.Common.Logging.Logging.LoggerFactory.CreateLogger<AppInsightsQueryDefinition>();
        }
        #region methods
        #region properties
        [XmlElement("Database")]
        public string Database
        {
            get { return _database; }
            set
            {
                // The setters compare before assigning, so assigning the value already held raises
                // no notification.
                if (_database != value)
                {
                    _database = value;
                    RaisePropertyChanged("Database");
                }
            }
        }
        [XmlElement("Expression")]
        public string Expression
        {
            get { return _expression; }
            set
            {
                if (_expression != value)
                {
                    // Both statements sit inside the check, so Expression is announced only when
                    // the text really changes.
                    _expression = value; RaisePropertyChanged("Expression");
                }
            }
        }

        /// <summary>
        /// Zero means no row limit.
        /// </summary>
        [XmlElement(ElementName = "MaxRowCount")]
        [Category("Result Limitiations")]
        [Description("Integer used to limit the number of rows returned by the query. If set to 0 (default), no limitations are enforced.")]
        public int MaxRowCount
        {
            get { return _maxRowCount; }
            set
            {
                // Any integer is stored as given; the setter does no range check.
                if (_maxRowCount != value)
                {
                    _maxRowCount = value;
                    RaisePropertyChanged("MaxRowCount");
                }
            }
        }
        #endregion

        /// <summary>
        /// A plain substring test on the caption, so a caption found inside a longer word also
        /// counts as in use.
        /// </summary>
        public bool IsElementInUseInQuery(QueryDefinitionBaseElement param)
        {
            // Contains is ordinal and case-sensitive, so a caption "Region" is not found in text
            // that only has "region".
            if (this.Expression.Contains(param.Caption))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shallow: the clone shares its parameter and filter collections with this query.
        /// </summary>
        public override object Clone()
        {
            // Shallow copy only
            return this.MemberwiseClone() as AppInsightsQueryDefinition;
        }

        public override bool Validate()
        {
            // Only the caption is checked, so an empty Expression or Database still passes.
            // ValidationMessage is set only on failure, and a passing call leaves any earlier
            // message in place.
            if (string.IsNullOrEmpty(this.Caption))
            {
                this.ValidationMessage = "The caption of an AppInsights query cannot be empty. Please supply a caption for the query.";
                return false;
            }
            
            return true;
        }

        public void RemoveParameter(Parameter param)
        {
            // Uses the same matching as RemoveElement, so a different instance with an equal name
            // and source type is removed too.
            this.RemoveFromParameters(param);
        }

        public override Parameter GetParameter(string paramName)
        {
            // Exact, case-sensitive match, unlike the removal helpers; returns the first of any
            // duplicates, or null when none matches.
            return this.Parameters.Where(c => c.UniqueName == paramName).FirstOrDefault();            
        }
        /// <summary>
        /// Elements of the wrong type for the chosen area are ignored without an error.
        /// </summary>
        public void AddNewElement(QueryDefinitionBaseElement Element, AppInsightsQueryStructureArea Area)
        {
            switch (Area)
            {
                case AppInsightsQueryStructureArea.Parameters:
                    
                    // Only AppInsightsParameter is accepted here. No duplicate check is made, so
                    // the same element can be added twice.
                    if (Element is AppInsightsParameter)
                    {
                        this.Parameters.Add(Element as Parameter);
                    }

                    break;
                case AppInsightsQueryStructureArea.CustomFilters:

                    // This area accepts only CustomFilterDefault elements.
                    if (Element is CustomFilterDefault)
                    {
                        this.CustomFilterDefaults.Add(Element as CustomFilterDefault);
                    }

                    break;

            }

        }

        public void RemoveElement(QueryDefinitionBaseElement Element, AppInsightsQueryStructureArea Area)
        {
            // Any other area value matches no case, and nothing is removed.
            switch (Area)
            {
                case AppInsightsQueryStructureArea.Parameters:
                    this.RemoveFromParameters(Element);
                    break;                

                case AppInsightsQueryStructureArea.CustomFilters:
                    this.RemoveFromCustomFilters(Element);
                    break;

            }
        }

        void RemoveFromParameters(QueryDefinitionBaseElement Element)
        {

            // Matches by unique name ignoring case and also by source type; only the first match
            // is removed.
            var param = this.Parameters.Where(m => m.UniqueName.ToLower() == Element.UniqueName.ToLower() && m.SourceType == Element.SourceType).FirstOrDefault();
            // When nothing matches, the list is left unchanged and no notification is raised.
            if (param != null)
            {
                this.Parameters.Remove(param);
                RaisePropertyChanged("Parameters");
            }
        }

        void RemoveFromCustomFilters(QueryDefinitionBaseElement Element)
        {
            // Same rule as for parameters: for example "[Date]" matches "[DATE]" only when both
            // share the same SourceType. ToLower follows the current culture.
            var filter = this.CustomFilterDefaults.Where(m => m.UniqueName.ToLower() == Element.UniqueName.ToLower() && m.SourceType == Element.SourceType).FirstOrDefault();
            if (filter != null)
            {
                this.CustomFilterDefaults.Remove(filter);
                RaisePropertyChanged("CustomFilterDefaults");
            }
        }       

        #region overrides

        /// <summary>
        /// When a parameter is renamed, replaces its old name in the expression with the new one,
        /// so the query text keeps referring to it.
        /// </summary>
        protected override void ParameterDef_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only events whose sender is the parameter collection itself are handled; anything
            // else returns without raising Parameters.
            var instance = sender as ObservableCollectionEx<Parameter>;
            if (instance == null)
            {
                return;
            }

            // Other property changes still fall through and raise Parameters.
            if (e.PropertyName.ToLower() == "uniquename")
            {
                // Every parameter in the collection is checked against its UniqueNameOld, not only
                // the one that changed.
                foreach (QueryDefinitionBaseElement p in instance)
                {
                    // Replace changes every occurrence, including inside longer words: renaming
                    // "Top" to "TopN" also turns "TopCount" into "TopNCount".
                    if (p != null && this.Expression.Contains(p.UniqueNameOld))
                    {
                        // Assigning through the property raises Expression once for each rewritten
                        // parameter.
                        this.Expression = this.Expression.Replace(p.UniqueNameOld, p.UniqueName);                        
                    }
                }
            }

            RaisePropertyChanged("Parameters");
        }
        #endregion
        #endregion
    }
}
