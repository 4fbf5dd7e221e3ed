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
  /// This class is used to convert the difference between the first and second value into a visibility type.
  /// If the values differ Visible will be returned based on the parameter, otherwise Collapsed will be returned.
  /// 
  /// To allow more comparers to be used the comparer can defined in the paramater field. 
  /// Each custom comparer have to be defined in the switch statement.
  /// </summary>
  internal class DifferenceToVisibilityConverter : IMultiValueConverter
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
    /// Convert values
    /// </summary>
    /// <param name="values">the first value is the original value to be compared and the second value is the new value.</param>
    /// <param name="targetType"></param>
    /// <param name="parameter">Define which comparer you would like to use</param>
    /// <param name="culture"></param>
    /// <returns>Visibility.Visible if not the same otherwise Visibility.Collapsed</returns>
    public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Anything other than an original and a new value hides the marker.
      if( values == null || values.Length != 2)
        return Visibility.Collapsed;

      // The marker stays collapsed until both bindings have produced real values.
      foreach( var value in values)
        if( value == DependencyProperty.UnsetValue)
          return Visibility.Collapsed;

      bool? result = null;
      // The parameter selects a type-specific comparer; unknown names leave result null for the
      // generic check.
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

      // Null equals only null; otherwise the original value's Equals is used, which compares
      // references unless the type overrides it.
      if( !result.HasValue)
      {
        if( values[ 0] == null)
          result = values[ 1] == null;
        else
          result = values[ 0].Equals( values[ 1]);
      }

      // Equal values collapse the marker and a difference makes it visible.
      return result.Value ? Visibility.Collapsed : Visibility.Visible;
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
