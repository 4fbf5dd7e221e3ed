using System;
using System.Windows.Data;
using Pellalix.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
    /// <summary>A caption name converter.</summary>
    /// <seealso cref="T:System.Windows.Data.IValueConverter"/>
    public class CaptionNameConverter : IValueConverter
    {
        /// <summary>Converts a value. </summary>
        /// <param name="value">      The value produced by the binding source.</param>
        /// <param name="targetType"> The type of the binding target property.</param>
        /// <param name="parameter">  The converter parameter to use.</param>
        /// <param name="culture">    The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            // Order matters: types are tested top to bottom and the first match wins, so a value
            // that is also an IPellalixBaseElement never reaches the later branches.
            if (value is IPellalixBaseElement)
            {
                TranslateConverter converter = new TranslateConverter();

                if (!string.IsNullOrEmpty(((IPellalixBaseElement) value).Name))
                {
                    // Only a non-empty Name goes through TranslateConverter; the Caption fallback
                    // is returned untranslated.
                    return (string)converter.Convert(((IPellalixBaseElement) value).Name, null, null, null);
                }

                return ((IPellalixBaseElement) value).Caption;
            }

            if (value is FilterAssociation)
            {
                // With a filter attached, the filter's own Name, then its Caption, take priority;
                // the association's Caption is used only when both are empty, and its Name is
                // never consulted in that case.
                if (((FilterAssociation) value).Filter != null)
                {
                    if (!string.IsNullOrEmpty(((FilterAssociation) value).Filter.Name))
                    {
                        return ((FilterAssociation) value).Filter.Name;
                    }
                    else if (!string.IsNullOrEmpty(((FilterAssociation) value).Filter.Caption))
                    {
                        return ((FilterAssociation) value).Filter.Caption;
                    }
                    else
                        return ((FilterAssociation) value).Caption;
                }
                else
                {
                    // Without a filter, the association's own Name is preferred, falling back to
                    // its Caption.
                    if (!string.IsNullOrEmpty(((FilterAssociation) value).Name))
                        return ((FilterAssociation) value).Name;
                    else
                        return ((FilterAssociation) value).Caption;
                }
            }
            
            if (value is ReportLink)
            {
                // Unlike the other branches, a whitespace-only Name counts as missing here, so a
                // link named "  " shows its Caption.
                if (string.IsNullOrWhiteSpace(((ReportLink) value).Name))
                {
                    return ((ReportLink) value).Caption;
                }
                else
                { 
                    return ((ReportLink) value).Name;
                }
            }

            if (value is ReportGroup)
            {
                // Groups have no fallback; an empty or null Name is returned as is.
                return ((ReportGroup) value).Name;
            }

            if (value is LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu)
            {
                if (!string.IsNullOrEmpty(((LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu)value).Name))
                    return ((LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu)value).Name;
                else
                    return ((LannoRio.Pellalix.Engine.ReportDefinition.Menu.Menu)value).Caption;
            }

            if (value is global::Pellalix.Common.Olap.BaseElement)
            {
                if (!string.IsNullOrEmpty(((global::Pellalix.Common.Olap.BaseElement)value).Name))
                    return ((global::Pellalix.Common.Olap.BaseElement)value).Name;
                else
                    return ((global::Pellalix.Common.Olap.BaseElement)value).Caption;
            }

            // These types always show the Caption, even when it is null or empty.
            if (value is ContextFilterAssociation)
            {
                return ((ContextFilterAssociation)value).Caption;
            }

            if (value is ColDef)
            {
                return ((ColDef)value).Caption;
            }

            if (value is RowDef)
            {
                return ((RowDef)value).Caption;
            }

            if (value is Layer)
            {
                return ((Layer)value).Caption;
            }
                       
            if (value is AlternativeView)
            {
                return ((AlternativeView)value).Caption;
            }
            // Any other type is passed through unchanged, so the binding shows it in its default
            // string form.
            return value;
        }

        /// <summary>Converts a value. </summary>
        /// <param name="value">      The value that is produced by the binding target.</param>
        /// <param name="targetType"> The type to convert to.</param>
        /// <param name="parameter">  The converter parameter to use.</param>
        /// <param name="culture">    The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The label is display-only, so the converter is one-way.
            throw new NotSupportedException("This method should never be called");
        }
    }
}
