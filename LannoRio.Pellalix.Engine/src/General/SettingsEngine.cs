namespace LannoRio.Pellalix.Engine.General
{
    #region Usings
    using Microsoft.Extensions.Logging;
    using global::Pellalix.Common;
    using global::Pellalix.Common.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    #endregion

    /// <summary>
    /// Keeps four in-memory layers of Config rows, split by Type (Default or Site) and by whether
    /// EvalTag is "GLOBAL" (applies to every item of an ObjectType) or names one item, and a fifth
    /// of the editor defaults (Type EditorConfig). All lookups read these layers, not the database.
    /// </summary>
    public class SettingsEngine
    {
        #region Private member fields     
        private ILogger<SettingsEngine> log;
        #endregion

        #region Public properties Int32
        /// <summary>
        /// Counts every row returned by the last Reload, including rows whose Type is none of
        /// Default, Site and EditorConfig and so fall into no layer. Set and Clear do not change it.
        /// </summary>
        public int NumberOfSettings { get; set; }
        #endregion

        #region Public properties Dictionary<string, string>
        /// <summary>
        /// The settings for calculated measures, as pairs of EvalTag and SettingsValue
        /// </summary>
        public Dictionary<string, string> CalcMemberFormatStrings { get; private set; } = new Dictionary<string, string>();

        public Dictionary<string, string> TextStyleFontStyles { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> TextStyleFontWeights{ get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> TextStyleFontFamilies { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, double> TextStyleFontSizes { get; private set; } = new Dictionary<string, double>();
        public Dictionary<string, string> TextStyleForegrounds { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> TextStyleHorizontalAlignments { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> TextStyleVerticalAlignments { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> TextStyleWidths { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> TextStyleHeights { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> TextStyleMargins { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> TextStyleBackgrounds { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> TextStyleOpacitys { get; private set; } = new Dictionary<string, string>();
        #endregion

        #region Private properties IPellalixFrameworkProvider
        /// <summary>
        /// The interface to the Framework Database
        /// </summary>
        private global::Pellalix.Engine.Providers.Database.IPellalixFrameworkProvider FrameworkDbProvider { get; set; }
        #endregion

        #region Private properties ObservableCollection<Config>
        /// <summary>
        /// Caching for Default Global Configs
        /// </summary>
        private ObservableCollection<Config> DefaultGlobalConfigs { get; set; }

        /// <summary>
        /// Caching for Default Individual Configs
        /// </summary>
        private ObservableCollection<Config> DefaultIndividualConfigs { get; set; }

        /// <summary>
        /// Caching for Site Global Configs
        /// </summary>
        private ObservableCollection<Config> SiteGlobalConfigs { get; set; }

        /// <summary>
        /// Caching for Site Individual Configs
        /// </summary>
        private ObservableCollection<Config> SiteIndividualConfigs { get; set; }

        /// <summary>
        /// Caching for Editor Configs, global and individual
        /// </summary>
        private ObservableCollection<Config> EditorConfigs { get; set; }
        #endregion

        #region Constructors
        public SettingsEngine(global::Pellalix.Engine.Providers.Database.IPellalixFrameworkProvider frameworkDbProvider)
        {
            log = global::Pellalix.Common.Logging.Logging.LoggerFactory.CreateLogger<SettingsEngine>();
            FrameworkDbProvider = frameworkDbProvider;
            // The layers are only assigned when the provider is non-null, so with a null provider
            // they stay null after construction.
            Reload();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Reloads the settings from the database.
        /// </summary>
        public void Reload()
        {
            // Each dictionary is rebuilt and then swapped into its property. Code holding a
            // reference to an earlier dictionary keeps seeing the old contents.
            Dictionary<string, string> calcMemberFormatStrings = new();

            Dictionary<string, string> textStyleFontStyles = new();
            Dictionary<string, string> textStyleFontWeights = new();
            Dictionary<string, string> textStyleFontFamilies = new();
            Dictionary<string, double> textStyleFontSizes = new();
            Dictionary<string, string> textStyleForegrounds = new();
            Dictionary<string, string> textStyleHorizontalAlignments = new();
            Dictionary<string, string> textStyleVerticalAlignments = new();
            Dictionary<string, string> textStyleWidths = new();
            Dictionary<string, string> textStyleHeights = new();
            Dictionary<string, string> textStyleMargins = new();
            Dictionary<string, string> textStyleBackgrounds = new();
            Dictionary<string, string> textStyleOpacitys = new();


            if (FrameworkDbProvider != null)
            {
                List<Config> theConfigs = FrameworkDbProvider.GetConfigs();

                NumberOfSettings = theConfigs.Count;

                // A row whose Type is none of Default, Site and EditorConfig ends up in no layer.
                DefaultGlobalConfigs = theConfigs.Where(x => x.Type == ConfigType.Default && x.EvalTag == "GLOBAL").ToObservableCollection();
                DefaultIndividualConfigs = theConfigs.Where(x => x.Type == ConfigType.Default && x.EvalTag != "GLOBAL").ToObservableCollection();
                SiteGlobalConfigs = theConfigs.Where(x => x.Type == ConfigType.Site && x.EvalTag == "GLOBAL").ToObservableCollection();
                SiteIndividualConfigs = theConfigs.Where(x => x.Type == ConfigType.Site && x.EvalTag != "GLOBAL").ToObservableCollection();
                EditorConfigs = theConfigs.Where(x => x.Type == ConfigType.EditorConfig).ToObservableCollection();

                // Format strings
                foreach (Config theConfig in theConfigs
                    .Where(x =>
                        x.Type == ConfigType.Default &&
                        x.ObjectType == ObjectType.CalculatedMember &&
                        x.SettingsKey == "FormatString"))
                {
                    // Add throws on a repeated EvalTag. That aborts the rest of Reload, so
                    // properties assigned before this point are already replaced and the later
                    // ones keep their previous values.
                    calcMemberFormatStrings.Add(theConfig.EvalTag!, theConfig.SettingsValue!);
                }
                CalcMemberFormatStrings = calcMemberFormatStrings;


                // --- TextStyles FontStyles ---
                foreach (Config theConfig in theConfigs
                    .Where(x =>
                        x.Type == ConfigType.Default &&
                        x.ObjectType == ObjectType.TextStyle &&
                        x.SettingsKey == "FontStyle"))
                {
                    textStyleFontStyles.Add(theConfig.EvalTag!, theConfig.SettingsValue!);
                }
                TextStyleFontStyles = textStyleFontStyles;


                // --- TextStyles FontWeights ---
                foreach (Config theConfig in theConfigs
                    .Where(x =>
                        x.Type == ConfigType.Default &&
                        x.ObjectType == ObjectType.TextStyle &&
                        x.SettingsKey == "FontWeight"))
                {
                    textStyleFontWeights.Add(theConfig.EvalTag!, theConfig.SettingsValue!);
                }
                TextStyleFontWeights = textStyleFontWeights;


                // --- TextStyles FontFamilies ---
                foreach (Config theConfig in theConfigs
                    .Where(x =>
                        x.Type == ConfigType.Default &&
                        x.ObjectType == ObjectType.TextStyle &&
                        x.SettingsKey == "FontFamily"))
                {
                    textStyleFontFamilies.Add(theConfig.EvalTag!, theConfig.SettingsValue!);
                }
                TextStyleFontFamilies = textStyleFontFamilies;


                // --- TextStyles FontSizes ---
                foreach (Config theConfig in theConfigs
                    .Where(x =>
                        x.Type == ConfigType.Default &&
                        x.ObjectType == ObjectType.TextStyle &&
                        x.SettingsKey == "FontSize"))
                {
                    double parsedValue = Convert.ToDouble(theConfig.SettingsValue);
                    textStyleFontSizes.Add(theConfig.EvalTag!, parsedValue);
                }
                TextStyleFontSizes = textStyleFontSizes;


                // --- TextStyles Foregrounds ---
                foreach (Config theConfig in theConfigs
                    .Where(x =>
                        x.Type == ConfigType.Default &&
                        x.ObjectType == ObjectType.TextStyle &&
                        x.SettingsKey == "Foreground"))
                {
                    textStyleForegrounds.Add(theConfig.EvalTag!, theConfig.SettingsValue!);
                }
                TextStyleForegrounds = textStyleForegrounds;


                // --- TextStyles HorizontalAlignments ---
                foreach (Config theConfig in theConfigs
                    .Where(x =>
                        x.Type == ConfigType.Default &&
                        x.ObjectType == ObjectType.TextStyle &&
                        x.SettingsKey == "HorizontalAlignment"))
                {
                    textStyleHorizontalAlignments.Add(theConfig.EvalTag!, theConfig.SettingsValue!);
                }
                TextStyleHorizontalAlignments = textStyleHorizontalAlignments;


                // --- TextStyles VerticalAlignments ---
                foreach (Config theConfig in theConfigs
                    .Where(x =>
                        x.Type == ConfigType.Default &&
                        x.ObjectType == ObjectType.TextStyle &&
                        x.SettingsKey == "VerticalAlignment"))
                {
                    textStyleVerticalAlignments.Add(theConfig.EvalTag!, theConfig.SettingsValue!);
                }
                TextStyleVerticalAlignments = textStyleVerticalAlignments;


                // --- TextStyles Widths ---
                foreach (Config theConfig in theConfigs
                    .Where(x =>
                        x.Type == ConfigType.Default &&
                        x.ObjectType == ObjectType.TextStyle &&
                        x.SettingsKey == "Width"))
                {
                    textStyleWidths.Add(theConfig.EvalTag!, theConfig.SettingsValue!);
                }
                TextStyleWidths = textStyleWidths;


                // --- TextStyles Heights ---
                foreach (Config theConfig in theConfigs
                    .Where(x =>
                        x.Type == ConfigType.Default &&
                        x.ObjectType == ObjectType.TextStyle &&
                        x.SettingsKey == "Height"))
                {
                    textStyleHeights.Add(theConfig.EvalTag!, theConfig.SettingsValue!);
                }
                TextStyleHeights = textStyleHeights;


                // --- TextStyles Margins ---
                foreach (Config theConfig in theConfigs
                    .Where(x =>
                        x.Type == ConfigType.Default &&
                        x.ObjectType == ObjectType.TextStyle &&
                        x.SettingsKey == "Margin"))
                {
                    textStyleMargins.Add(theConfig.EvalTag!, theConfig.SettingsValue!);
                }
                TextStyleMargins = textStyleMargins;


                // --- TextStyles Backgrounds ---
                foreach (Config theConfig in theConfigs
                    .Where(x =>
                        x.Type == ConfigType.Default &&
                        x.ObjectType == ObjectType.TextStyle &&
                        x.SettingsKey == "Background"))
                {
                    textStyleBackgrounds.Add(theConfig.EvalTag!, theConfig.SettingsValue!);
                }
                TextStyleBackgrounds = textStyleBackgrounds;


                // --- TextStyles Opacitys ---
                foreach (Config theConfig in theConfigs
                    .Where(x =>
                        x.Type == ConfigType.Default &&
                        x.ObjectType == ObjectType.TextStyle &&
                        x.SettingsKey == "Opacity"))
                {
                    textStyleOpacitys.Add(theConfig.EvalTag!, theConfig.SettingsValue!);
                }
                TextStyleOpacitys = textStyleOpacitys;
            }
            else
            {
                // Nothing is replaced here, so every layer and dictionary keeps the values of the
                // previous successful Reload.
                log.LogError("SettingsEngine Reload: FrameworkDbProvider is null.");
            }
        }

        /// <summary>
        /// Resolution order: if the caller's value equals defaultValue (or both are null), Default
        /// GLOBAL and then Default per-item replace it. Site GLOBAL and then Site per-item are
        /// applied afterwards in every case, so a site row wins even over an explicit non-default
        /// value. Example: provided 10, default 10, Default GLOBAL "11", Default per-item "12", no
        /// site rows gives 12. Adding Site GLOBAL "14" gives 14.
        /// </summary>
        public T Get<T>(T providedValue, T defaultValue, ObjectType objectType, string evalTag, string settingsKey)
        {
            T result = providedValue;
            result = EvaluateDefault(providedValue, defaultValue, objectType, evalTag, settingsKey, result);
            result = EvaluateSite(providedValue, objectType, evalTag, settingsKey, result);
            return result;
        }

        /// <summary>
        /// Used by the Get methods to evaluate config values between the parameters passed in.
        /// It gets the value from the defaults.
        /// </summary>
        private T EvaluateDefault<T>(T providedValue, T defaultValue, ObjectType objectType, string evalTag, string settingsKey, T result)
        {
            // A null provided value with a non-null default skips the Default layers entirely.
            // Equality uses T's own Equals.
            if ((providedValue == null && defaultValue == null) || (providedValue != null && providedValue.Equals(defaultValue)))
            {
                // FirstOrDefault tolerates several matching rows here. GetConfig and EvaluateSite
                // use SingleOrDefault, which throws InvalidOperationException when two rows match.
                Config foundSetting = DefaultGlobalConfigs.FirstOrDefault(x =>
                    x.ObjectType == objectType &&
                    x.Type == ConfigType.Default &&
                    x.SettingsKey == settingsKey)!;
                result = GetFromConfig(result, foundSetting)!;

                // The per-item lookup runs second, so it overrides the GLOBAL value. A miss leaves
                // the earlier result, because GetFromConfig returns its fallback for a null
                // config.
                foundSetting = DefaultIndividualConfigs.FirstOrDefault(x =>
                    x.ObjectType == objectType &&
                    x.Type == ConfigType.Default &&
                    x.EvalTag == evalTag &&
                    x.SettingsKey == settingsKey)!;
                result = GetFromConfig(result, foundSetting)!;
            }
            return result;
        }

        /// <summary>
        /// Used by the Get methods to evaluate config values between the parameters passed in.
        /// It gets the value from the site configs.  If there's nothing here, it falls back to the defaults.
        /// </summary>
        private T EvaluateSite<T>(T providedValue, ObjectType objectType, string evalTag, string settingsKey, T result)
        {
            // SingleOrDefault throws if two site GLOBAL rows share the same ObjectType and
            // SettingsKey.
            Config foundSetting = SiteGlobalConfigs.SingleOrDefault(x => 
                x.ObjectType == objectType &&
                x.Type == ConfigType.Site && 
                x.SettingsKey == settingsKey)!;
            result = GetFromConfig(result, foundSetting)!;

            foundSetting = SiteIndividualConfigs.SingleOrDefault(x => 
                x.ObjectType == objectType &&
                x.Type == ConfigType.Site && 
                x.EvalTag == evalTag && 
                x.SettingsKey == settingsKey)!;

            // The per-item site row is applied last and so has the highest priority of all layers.
            return GetFromConfig(result, foundSetting)!;
        }

        /// <summary>
        /// Helper method to get an object of type T from a Config, provided the type matches the Config,
        /// returns the result provided as a parameter otherwise.
        /// </summary>
        /// <typeparam name="T">The type of object to retrieve</typeparam>
        /// <param name="result">A fall back value if conversion doesn't work</param>
        /// <param name="config">The Config</param>
        private T GetFromConfig<T>(T? result, Config? config)
        {
            // The row's EditType must equal the CLR type name with Nullable unwrapped. For
            // example, int and int? both need "Int32", bool needs "Boolean" and double needs
            // "Double". On any mismatch the fallback comes back unchanged.
            Type theType = GetType<T>();
            if (config != null && config.EditType == theType.Name)
            {
                try
                {

                    // Enum.Parse accepts a member name or a numeric string and is case-sensitive.
                    if (typeof(T).IsEnum)
                    {
                        result = (T?)Enum.Parse(typeof(T), config.SettingsValue!);
                        return result!;
                    }
                    else
                    {
                        // Reached for a nullable enum. The parsed enum is unboxed into T as its
                        // Nullable form.
                        if (theType.IsEnum)
                        {
                            result = (T?)Enum.Parse(theType, config.SettingsValue!);
                        }
                        else
                        {
                            // ChangeType uses the current culture. Types that are not IConvertible
                            // throw InvalidCastException and go to the handler below. Bad text
                            // throws FormatException, which the outer catch absorbs, leaving
                            // result as the fallback.
                            result = (T?)Convert.ChangeType(config.SettingsValue, theType);
                        }
                    }
                }
                catch (InvalidCastException)
                {
                    // What we really want is not ChangeType (which works on Primitives) but a way to convert
                    // a serialized object definition into an object of the type we ask for.

                    try
                    {
                        // A null value for a value type also lands here after ChangeType, so it
                        // yields default(T), for example 0 for int.
                        if (config.SettingsValue == null)
                        {
                            result = (T?)default;
                            if (log.IsEnabled(LogLevel.Debug))
                            {
                                log.LogDebug("GetFromConfig found null value after failed ChangeType, returning null for Config " + config.ToString());
                            }
                        }
                        else 
                        {                            
                            // If this throws, result keeps the fallback it had on entry.
                            result = config.SettingsValue.Deserialize<T>();
                            if (log.IsEnabled(LogLevel.Debug))
                            {
                                log.LogDebug("GetFromConfig returns a Deserialized value from Config " + config.ToString());
                            }
                        }
                       
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception)
                {
                }
            }
            return result!;
        }

        /// <summary>
        /// Unwrapping lets int and int? share one EditType name, both when Set writes a row and
        /// when GetFromConfig checks it.
        /// </summary>
        private static Type GetType<T>()
        {
            Type returnType = typeof(T);

            // Check if the type is a nullable type
            if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                returnType = returnType.GetGenericArguments()[0];
            }

            return returnType;
        }

        /// <summary>
        /// Tests whether a settings Config exists for the source parameters exactly
        /// </summary>
        public bool Exists(ObjectType objectType, ConfigType configType, string evalTag, string settingsKey)
        {
            // Checks the single named layer only, with no fallback to other layers.
            return GetConfig(objectType, configType, evalTag, settingsKey) != null;
        }
        /// <summary>
        /// Duplicates Settings for one EvalTag (and ObjectType) to another EvalTag (and ObjectType)
        /// </summary>
        public void Duplicate(ObjectType objectType, string sourceEvalTag, string destinationEvalTag)
        {
            // Reads from the database rather than the layers and copies rows of every Type for the
            // source tag, each under a new ConfigId. Existing destination rows are not checked, so
            // a repeated run adds second copies, and SingleOrDefault lookups on those keys then
            // throw.
            List<Config> theConfigs = FrameworkDbProvider.GetConfigs();
            foreach (Config theConfig in theConfigs.Where(x => x.ObjectType == objectType & x.EvalTag == sourceEvalTag))
            {
                Config newConfig = new()
                {
                    ConfigId = Guid.NewGuid().ToString(),
                    Type = theConfig.Type,
                    ObjectType = theConfig.ObjectType,
                    EvalTag = destinationEvalTag,
                    SettingsKey = theConfig.SettingsKey,
                    SettingsValue = theConfig.SettingsValue,
                    EditType = theConfig.EditType
                };
                FrameworkDbProvider.SaveConfig(newConfig, true);
            }

            // Reload brings the new rows into the layers and also rebuilds the format-string and
            // text-style dictionaries.
            Reload();
        }
        /// <summary>
        /// Main method to get a setting as an object of type T.  If none exists with the parameters specified
        /// it return the value stored in the default for the type, specified by the GetDefaultXXX methods.
        /// </summary>
        public T Get<T>(ObjectType objectType, ConfigType configType, string evalTag, string settingsKey)
        {
            // Reads the one named layer with no fallback. A missing row or a failed conversion
            // gives GetDefault's value.
            T result = GetDefault<T>();
            Config foundSetting = GetConfig(objectType, configType, evalTag, settingsKey);

            return foundSetting != null ? GetFromConfig(result, foundSetting) : result;
        }

        /// <summary>
        /// Main method to try to get a valid setting, returns no value if it can't.
        /// </summary>
        public bool Get<T>(ObjectType objectType, ConfigType configType, string evalTag, string settingsKey, out T result)
        {
            // Returns true whenever a row exists, even if its EditType does not match or
            // conversion fails. In that case result holds GetDefault's value.
            result = GetDefault<T>();
            Config foundSetting = GetConfig(objectType, configType, evalTag, settingsKey);

            if (foundSetting != null)
            {
                result = GetFromConfig(result, foundSetting);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// default(T) for an enum is its zero value. This enum is pinned to its None member
        /// instead.
        /// </summary>
        private static T GetDefault<T>()
        {
            // we need to sort out the default enum values.
            if (typeof(T) == typeof(ReportDefinition.Presenters.PellalixGridSelectionMode))
            {
                return (T) Enum.Parse(typeof(T), ReportDefinition.Presenters.PellalixGridSelectionMode.None.ToString());
            }
            else
            {
                return default!;
            }

        }

        /// <summary>
        /// Sets the value of a setting of a T type.
        /// </summary>
        public void Set<T>(T providedValue, ObjectType objectType, ConfigType configType, string evalTag, string settingsKey)
        {
            // Values are written with ToString. An existing row keeps its old EditType, so writing
            // a different T to an existing key makes later typed reads fall back.
            Config foundSetting = GetConfig(objectType, configType, evalTag, settingsKey);

            if (foundSetting != null)
            {
                // The row comes from a layer, so changing it in place also updates the in-memory
                // copy.
                foundSetting.SettingsValue = providedValue == null ? null : providedValue.ToString();
                FrameworkDbProvider.SaveConfig(foundSetting, false);
            }
            else
            {
                Type type = GetType<T>();
                foundSetting = new Config
                {
                    ConfigId = Guid.NewGuid().ToString(),
                    Type = configType,
                    ObjectType = objectType,
                    EvalTag = evalTag,
                    SettingsKey = settingsKey,
                    SettingsValue = providedValue == null ? null : providedValue.ToString(),
                    EditType = type.Name,
                };
                FrameworkDbProvider.SaveConfig(foundSetting, true);
                // The new row is added to its layer so later reads see it without a Reload. The
                // format-string and text-style dictionaries change only on Reload.
                AddConfig(configType, evalTag, foundSetting);
            }
        }
        /// <summary>
        /// Uses the same split as Reload. A ConfigType other than Default, Site or EditorConfig is
        /// added to no layer.
        /// </summary>
        private void AddConfig(ConfigType configType, string evalTag, Config config)
        {
            if (configType == ConfigType.Default && evalTag == "GLOBAL")
            {
                DefaultGlobalConfigs.Add(config);
            }
            else if (configType == ConfigType.Default && evalTag != "GLOBAL")
            {
                DefaultIndividualConfigs.Add(config);
            }
            else if (configType == ConfigType.Site && evalTag == "GLOBAL")
            {
                SiteGlobalConfigs.Add(config);
            }
            else if (configType == ConfigType.Site && evalTag != "GLOBAL")
            {
                SiteIndividualConfigs.Add(config);
            }
            else if (configType == ConfigType.EditorConfig)
            {
                EditorConfigs.Add(config);
            }
        }
        /// <summary>
        /// Removes a setting, so it returns to using the thing above it, for example remove a setting for an individual form,
        /// so the form returns to using the value stored in the Default Global
        /// </summary>
        public void Clear(ObjectType objectType, ConfigType configType, string evalTag, string settingsKey)
        {
            // Only the row in the named layer is removed. Lookups that fall back to other layers
            // then see the next value up.
            Config foundSetting = GetConfig(objectType, configType, evalTag, settingsKey);
            if (foundSetting != null)
            {
                FrameworkDbProvider.DeleteConfig(foundSetting);
                if (configType == ConfigType.Default && evalTag == "GLOBAL")
                {
                    DefaultGlobalConfigs.Remove(foundSetting);
                }
                else if (configType == ConfigType.Default && evalTag != "GLOBAL")
                {
                    DefaultIndividualConfigs.Remove(foundSetting);
                }
                else if (configType == ConfigType.Site && evalTag == "GLOBAL")
                {
                    SiteGlobalConfigs.Remove(foundSetting);
                }
                else if (configType == ConfigType.Site && evalTag != "GLOBAL")
                {
                    SiteIndividualConfigs.Remove(foundSetting);
                }
                else if (configType == ConfigType.EditorConfig)
                {
                    EditorConfigs.Remove(foundSetting);
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns a Config from the cache, for the config parameters specified.
        /// Returns a null if doesn't exist.
        /// </summary>
        private Config GetConfig(ObjectType objectType, ConfigType configType, string evalTag, string settingsKey)
        {
            // Given configType and evalTag, at most one of the five branches can match, so this
            // chain acts as a switch. Any other ConfigType returns null.
            Config foundConfig;
            foundConfig =
                (configType == ConfigType.Default && evalTag == "GLOBAL")
                ? DefaultGlobalConfigs.SingleOrDefault(x => x.ObjectType == objectType && x.SettingsKey == settingsKey)!
                : null!;

            if (foundConfig == null)
            {
                foundConfig =
                    (configType == ConfigType.Default && evalTag != "GLOBAL")
                    ? DefaultIndividualConfigs.SingleOrDefault(x => x.ObjectType == objectType && x.EvalTag == evalTag && x.SettingsKey == settingsKey)!
                    : null!;
            }

            if (foundConfig == null)
            {
                foundConfig =
                    (configType == ConfigType.Site && evalTag == "GLOBAL")
                    ? SiteGlobalConfigs.SingleOrDefault(x => x.ObjectType == objectType && x.SettingsKey == settingsKey)!
                    : null!;
            }

            if (foundConfig == null)
            {
                foundConfig =
                    (configType == ConfigType.Site && evalTag != "GLOBAL")
                    ? SiteIndividualConfigs.SingleOrDefault(x => x.ObjectType == objectType && x.EvalTag == evalTag && x.SettingsKey == settingsKey)!
                    : null!;
            }

            if (foundConfig == null)
            {
                foundConfig =
                    (configType == ConfigType.EditorConfig)
                    ? EditorConfigs.SingleOrDefault(x => x.ObjectType == objectType && x.EvalTag == evalTag && x.SettingsKey == settingsKey)!
                    : null!;
            }
            return foundConfig!;
        }

        #endregion 
    }
}
