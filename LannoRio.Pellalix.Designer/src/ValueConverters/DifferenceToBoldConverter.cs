using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
  /// <summary>
  /// This class is used to convert the difference between the first and second value into a font weight type.
  /// If the values differ Bold font weight will be returned based on the parameter, otherwise Normal font weight will be returned.
  /// 
  /// To allow more comparers to be used the comparer can defined in the paramater field. 
  /// Each custom comparer have to be defined in the switch statement.
  /// </summary>
  internal class DifferenceToBoldConverter : IMultiValueConverter
  {
    /// <summary>
    /// Layout size comparer
    /// </summary>
    private static LayoutSizeComparer layoutSizeComparer = new LayoutSizeComparer();

    /// <summary>
    /// Result section comparer
    /// </summary>
    private static ResultSectionComparer resultSectionComparer = new ResultSectionComparer();

    /// <summary>
    /// LayoutBorderComparer 
    /// </summary>
    private static LayoutBorderComparer layoutBorderComparer = new LayoutBorderComparer();

    /// <summary>
    /// Represents the Pellalix simple gradient brush comparer.
    /// </summary>
    private static PellalixSimpleGradientBrushComparer pellalixSimpleGradientBrushComparer = new PellalixSimpleGradientBrushComparer();

    private static ReportGraphicComparer reportGraphicComparer = new ReportGraphicComparer();

    /// <summary>
    /// Convert values to FontWeight
    /// </summary>
    /// <param name="values">the first value is the original value to be compared and the second value is the new value.</param>
    /// <param name="targetType"></param>
    /// <param name="parameter">Define which comparer you would like to use</param>
    /// <param name="culture"></param>
    /// <returns>Bold if not the same fonrt otherwise Normal</returns>
    public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Bindings pass exactly the original and the new value; any other count is treated as
      // unchanged and shown in normal weight.
      if( values == null || values.Length != 2)
        return FontWeights.Normal;

      // While a binding source is still unresolved WPF supplies UnsetValue, so nothing is flagged
      // until both values exist.
      foreach( var value in values)
        if( value == DependencyProperty.UnsetValue)
          return FontWeights.Normal;

      bool? result = null;
      
      // The parameter names the comparer to use; an unknown or empty name leaves the result unset
      // so the fallback comparison below decides.
      if( !string.IsNullOrWhiteSpace( parameter as string))
      {
        switch( parameter as string)
        {
          case "LayoutSize":
            result = layoutSizeComparer.Equals( values[ 0] as LayoutSize, values[ 1] as LayoutSize);
            break;
          case "ResultSection":
            result = resultSectionComparer.Equals( values[ 0] as ResultSection, values[ 1] as ResultSection);
            break;
          case "LayoutBorder":
            result = layoutBorderComparer.Equals( values[ 0] as LayoutBorder, values[ 1] as LayoutBorder);
            break;
          case "PellalixSimpleGradientBrush":
            result = pellalixSimpleGradientBrushComparer.Equals( values[ 0] as PellalixSimpleGradientBrush, values[ 1] as PellalixSimpleGradientBrush);
            break;
          case "ReportGraphic":
            result = reportGraphicComparer.Equals( values[ 0] as ReportGraphic, values[ 1] as ReportGraphic);
            break;
          default:
            break;
        }
      }

      // Fallback when no named comparer matched: two nulls count as equal, and a null original
      // with a non-null new value counts as changed.
      if( !result.HasValue)
      {
        if( values[ 0] == null && values[ 1] == null)
          result = true;
        else if( values[ 0] == null && values[ 1] != null)
          result = false;
        else
          result = values[ 0].Equals( values[ 1]);
      }

      // Equal values keep Normal weight and differing values become Bold, so only changed settings
      // stand out.
      return result.Value ? FontWeights.Normal : FontWeights.Bold; 
    }

    /// <summary>
    /// Not supported
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetTypes"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException( "This method should never be called");
    }
  }
}
