/*
 * Gathers everything an Excel export needs (report definition, query result and state, filters,
 * settings, translations and colors) and hands it to ExcelEngine, which does the actual work.
 * Create copies the report and query inputs to ExcelEngine and has it build the reports. Each Save
 * overload copies the language, translation and color inputs and then asks ExcelEngine to write
 * the xlsx. The container holds no workbook itself, so the shared state lives on ExcelEngine and
 * is only refreshed when Create or Save runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LannoRio.Export;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Result;
using Microsoft.Extensions.Logging;
using Pellalix.Common.Logging;

namespace LannoRio.Export
{
    public class PellalixExcelContainer
    {
        /// <summary>
        /// Logger taken from the shared Pellalix logging factory; used only for the debug and
        /// warning messages below.
        /// </summary>
        private ILogger<PellalixExcelContainer> log = LoggerFactoryExtensions.CreateLogger<PellalixExcelContainer>(global::Pellalix.Common.Logging.Logging.LoggerFactory);  
        /// <summary>
        /// Set by Create(bool) before CreateReports reads it, so it always reflects the most recent
        /// Create call.
        /// </summary>
        private bool SkipHeaders;
        private ReportContainer _reportContainer;
        private string _languageCode;
        private List<FlatTranslation> _flatTranslations;

        public Report ReportDefinition { get; set; }
        public QueryResult ReportQueryResult { get; set; }
        public QueryState ReportQueryState { get; set; }
        public List<PellalixExcelFilter> QueryFilters { get; set; }
        public List<PellalixExcelFilter> ContextFilters { get; set; }
        public SettingsEngine SettingsEngine { get; set; }
        public string GlobalExcelDecimalCharacter { get; set; }
        public bool? ExcelIgnoreFormatString { get; set; }
        public string[] HiddenRegions { get; set; }

        public PellalixExcelContainer(ReportContainer reportContainerDefinition)
        {
            ReportContainer = reportContainerDefinition;
        }

        /// <summary>
        /// The inequality check only skips a reassignment of the same reference; the result is the
        /// same as a plain setter.
        /// </summary>
        public ReportContainer ReportContainer {
            get {
                return _reportContainer;
            }
            set {
                if (_reportContainer != value) {
                    _reportContainer = value;
                }
            }
        }

        public String LanguageCode {
            get {
                return _languageCode;
            }
            set {
                _languageCode = value;
            }
        }

        /// <summary>
        /// Lazily creates an empty list, so reading this never yields null, even right after
        /// FlatTranslations has been set to null.
        /// </summary>
        public List<FlatTranslation> FlatTranslations {
            get {
                if (_flatTranslations == null)
                {
                    _flatTranslations = new List<FlatTranslation>();
                }
                return _flatTranslations;
            }
            set {
                _flatTranslations = value;
            }
        }

        public IDictionary<string, string> Translations { get; set; }  
        public Dictionary<int, SystemColor> SystemColors { get; set; }
        public Dictionary<string, Palette> SystemPalettes { get; set; }
        /// <summary>
        /// Same as Create(false), so headers are produced.
        /// </summary>
        public void Create()
        {
            Create(false);
        }

        /// <summary>
        /// Order matters: the flag must be stored before CreateReports reads it, and Initialize
        /// must push the inputs into ExcelEngine before the reports are built.
        /// </summary>
        public void Create(bool skipHeaders)
        {

            SkipHeaders = skipHeaders;
            
            Initialize();

            CreateReports();
        }

        /// <summary>
        /// Copies the container's current property values into ExcelEngine; assigning a new value
        /// to one of these properties later has no effect until Create runs again.
        /// </summary>
        private void Initialize()
        {
            ExcelEngine.ReportDefinition = ReportDefinition;
            ExcelEngine.ReportQueryResult = ReportQueryResult;
            ExcelEngine.QueryFilters = QueryFilters;
            ExcelEngine.ContextFilters = ContextFilters;
            ExcelEngine.ReportQueryState = ReportQueryState;
            ExcelEngine.SettingsEngine = SettingsEngine;
            ExcelEngine.GlobalExcelDecimalCharacter = GlobalExcelDecimalCharacter;
            ExcelEngine.ExcelIgnoreFormatString = ExcelIgnoreFormatString;

            // Logs the flag at warning level, so it appears whenever warnings are enabled, even
            // though nothing is wrong.
            if (log.IsEnabled(LogLevel.Warning))
                log.LogWarning($"ExcelIgnoreFormatString is {ExcelEngine.ExcelIgnoreFormatString}");
            ExcelEngine.HiddenRegions = HiddenRegions;
        }


        private void CreateReports()
        {
            ExcelEngine.CreateReports(SkipHeaders);
        }

        /// <summary>
        /// FileMode.Create replaces an existing file; the FileStream argument resolves to the
        /// Save(Stream) overload, and the using closes the file after that call returns.
        /// </summary>
        public bool Save(string FileName)
        {
            using FileStream fStream = new FileStream(FileName, FileMode.Create);
            return Save(fStream);
        }

        /// <summary>
        /// Replaces the engine's QueryFilters with one fixed filter captioned "TEST" holding
        /// members Test1 and Test2, then saves through Save(Stream); the filters set by Initialize
        /// stay replaced until Create runs again.
        /// </summary>
        public bool TestSave(Stream stream)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Starting TEST Export to Excel in PellalixExcelContainer for stream.");
            }

            var filters = new List<PellalixExcelFilter>();
            var filter = new PellalixExcelFilter();
            filter.FilterCaption = "TEST";
            filter.FilterID = "3263ac7d-5da1-4215-9bf4-d3b0a61df15a";
            var members = new List<string>();
            members.Add("Test1");
            members.Add("Test2");
            filter.FilterMembers = members;
            filters.Add(filter);
            ExcelEngine.QueryFilters = filters;

            return Save(stream);
        }

        /// <summary>
        /// Translation, language and color inputs are pushed here rather than in Initialize, so
        /// changes made between Create and Save still reach the output; returns ExcelEngine's own
        /// success flag.
        /// </summary>
        public bool Save(Stream stream)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Starting Export to Excel in PellalixExcelContainer for stream.");
            }

            ExcelEngine.LanguageCode = LanguageCode;
            ExcelEngine.FlatTranslations = FlatTranslations;
            ExcelEngine.Translations = Translations;
            ExcelEngine.SystemColors = SystemColors;
            ExcelEngine.SystemPalettes = SystemPalettes;

            return ExcelEngine.SaveXlsxFile(stream);
        }

        /// <summary>
        /// A MemoryStream argument picks this overload over Save(Stream) because it is the more
        /// specific type, so callers get the bytes from ExcelEngine instead of a bool.
        /// </summary>
        public byte[] Save(MemoryStream stream)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Starting Export to Excel in PellalixExcelContainer for memorystream.");
            }

            ExcelEngine.LanguageCode = LanguageCode;
            ExcelEngine.FlatTranslations = FlatTranslations;
            ExcelEngine.Translations = Translations;
            ExcelEngine.SystemColors = SystemColors;
            ExcelEngine.SystemPalettes = SystemPalettes;

            return ExcelEngine.SaveXlsxFile(stream);
        }
    }

}
