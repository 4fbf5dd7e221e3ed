/*
 * Builds a multi-line info text for a Pellalix element that lists its ID, Name, Caption and
 * Description, and adds its caching policy for filters and reports; null or non-element values
 * give "<No info>".
 */
using System;
using System.Windows.Data;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Designer.ValueConverters;
using Pellalix.Common;
using System.Text;
using System.Globalization;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
  public class ExtendedDescriptionConverter : IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
        return "<No info>";

      var item = value as IPellalixBaseElement;
      if (item == null)
        return "<No info>";

      // Lines are separated, not terminated, so the text has no trailing newline: an element gives
      // four lines, from "ID = 7" down to "Description = ...".
      StringBuilder sb = new StringBuilder();
      sb.Append( "ID = " + item.ID);
      sb.AppendLine();
      sb.Append( "Name = " + item.Name);
      sb.AppendLine();
      sb.Append( "Caption = " + item.Caption);
      sb.AppendLine();
      sb.Append( "Description = " + item.Description);
      // The cast is chosen by EntityType, so the extra line is added only for the Filter and
      // Report entity types.
      if( item.EntityType == PellalixEntityType.Filter)
      {
        sb.AppendLine();
        sb.Append( $"Caching policy = {(((item as Filter))).CachePolicy}");
      }
      else if( item.EntityType == PellalixEntityType.Report)
      {
        sb.AppendLine();
        sb.Append( $"Caching policy = {(((item as Report))).CachePolicy}");
      }
      return sb.ToString();
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException("This method should never be called");
    }
  }
}
