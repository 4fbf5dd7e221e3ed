namespace Pellalix.Engine.ReportDefinition.ReportEntities.Presenters
{
    /// <summary>
    /// All font-sizes to be used with the "ReportFontSize" column-style.
    /// Should only be used with column-styles.
    /// </summary>
    public enum FontSizeType
    {
        /// <summary>
        /// 16px
        /// </summary>
        XLarge = -20,
        /// <summary>
        /// 13px
        /// </summary>
        Large = -10,
        /// <summary>
        /// 12px - Default fontsize.
        /// </summary>
        Medium = 0,
        /// <summary>
        /// 12px
        /// </summary>
        Small = 20,
        /// <summary>
        /// 10px
        /// </summary>
        XSmall = 30
    }
}
