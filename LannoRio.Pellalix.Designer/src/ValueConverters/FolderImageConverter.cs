/*
 * Picks the image path for a tree item by its kind: folders, known element types by class name,
 * and a yellow folder icon as the fallback for anything not recognised. A replace-result pair or a
 * list is first unwrapped to the element it holds.
 */
using System;
using System.Windows.Data;
using Pellalix.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
  public class FolderImageConverter : IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
        return null;

      // A key/value pair from replace results is reduced to its key, which is the element itself,
      // before the type checks below.
      if (value is KeyValuePair<IPellalixBaseElement, LannoRio.Pellalix.Engine.General.ReplaceResultItem>)
        value = (value as KeyValuePair<IPellalixBaseElement, LannoRio.Pellalix.Engine.General.ReplaceResultItem>?).Value.Key;

      // For a list, only the first item decides the icon.
      if ( value is IList )
        value = (value as IList)[0];

      if (value is PellalixFolder)
      {
        // Only with the "Advanced" parameter do the "Default folders" and "Root" captions get
        // their own icons; otherwise every folder is yellow.
        if (parameter != null && parameter is string && !string.IsNullOrWhiteSpace(parameter as string) && ((parameter as string).Equals("Advanced")))
        {
          if ((value as PellalixFolder).Caption.Equals("Default folders"))
            return "/Images/FavoriteFolder_32.png";
          if ((value as PellalixFolder).Caption.Equals("Root"))
            return "/Images/Home_32.png";
        }
        return "/Images/FolderYellow.png";
      }
      else if (value is IPellalixBaseElement)
      {
        // The switch uses the short name of the runtime class, so a subclass with another name
        // falls to the default folder icon even if it derives from a listed type.
        switch( value.GetType().Name)
        {
          case "QueryConnection": return "/Images/Database.png";
          case "QueryDefinition": return "/Images/MdxQuery.png";
          case "DatabaseQueryDefinition": return "/Images/SqlQuery.png";
          case "DaxQueryDefinition": return "/Images/Dachshund_Contoured_64.png";
          case "Report":
            return (value as Report).CachePolicy == QueryResultCacheType.Public ? "/Images/Report_Cached_Public_32.png" : "/Images/Report.png";
          case "TileTemplate": return "/Images/TileTemplate_32.png";
          case "Filter":
            // Order matters: a system filter keeps its icon even if it is custom or publicly
            // cached, custom filters come next, and only then does the public cache policy choose
            // between the cached and plain funnel icons.
            if ((value as Filter)?.IsSystemFilter ?? false)
              return "/Images/SystemFilter.png";
            if (value != null && ((Filter)value).FilterType == global::Pellalix.Common.FilterType.Custom)
              return "/Images/Custom_Filter_32.png";
            return ((Filter)value).CachePolicy == QueryResultCacheType.Public ? "/Images/Filter_Cached_Public_32.png" : "/Images/Funnel.png";
          case "ContextFilter": return "/Images/ContextFilter_32.png";
          case "Image": return "/Images/Presenter_Image_32.png";
          case "UserRole": return "/Images/UserRole.png";
          case "Menu": return "/Images/Menu.png";
          case "MenuGroup": return "/Images/Menu.png";
          case "ReportContainer": return "/Images/ReportContainer.png";
          case "HtmlDocument": return "/Images/HTML_32.png";
          case "TemplateGroup": return "/Images/TemplateGroup_32.png";
          default:
            return "/Images/FolderYellow.png";
        }
      }
      else
      {
        return "/Images/FolderYellow.png";
      }
    }
    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException("This method should never be called");
    }
  }
}
