namespace LannoRio.Pellalix.Engine.General
{
    /// <summary>
    /// One row of the Configs table: a setting value for an object type, keyed by EvalTag and
    /// SettingsKey.
    /// </summary>
    public class Config
    {
        public string ConfigId { get; set; }

        public ConfigType Type { get; set; }

        public ObjectType ObjectType { get; set; }

        public string EvalTag { get; set; }

        public string SettingsKey { get; set; }

        public string SettingsValue { get; set; }

        /// <summary>
        /// The CLR type name of the value, e.g. "String" or "Double".
        /// </summary>
        public string EditType { get; set; }
    }
}
