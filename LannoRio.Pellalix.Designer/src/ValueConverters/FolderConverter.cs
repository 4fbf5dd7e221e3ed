/*
 * Turns a folder reference into its full path caption for display. A string is treated as a folder
 * ID and looked up through the running App's solution browser folders view model, while a
 * PellalixFolder supplies its caption directly. Null, other types, a missing browser or an unknown
 * ID give null. Debug logging runs only for chosen callers.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Pellalix.Common;
using Pellalix.Common.Logging;

using Microsoft.Extensions.Logging;

namespace LannoRio.Pellalix.Designer.ValueConverters
{
  public class FolderConverter : IValueConverter
  {
    /// <summary>
    /// One static logger is shared by every instance of the converter.
    /// </summary>
    private static ILogger log = Logging.LoggerFactory.CreateLogger("FolderConverter");

    /// <summary>
    /// Turns a folder ID string or a PellalixFolder into its full path caption; anything else, or
    /// an unknown folder, gives null.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Only the parameters "FolderPresenter" and "SelectObjectInBrowser" turn on the debug trace;
      // any other parameter leaves the conversion silent but otherwise the same.
      bool hasLogger = parameter != null && parameter is string && (parameter as string == "FolderPresenter" || (parameter as string == "SelectObjectInBrowser"));
      if (hasLogger)
        log.LogDebug($"FolderConverter started from {parameter}");
      if (value == null)
      {
        return null;
      }
      else
      {
        if (value is string)
        {
          if (hasLogger)
            log.LogDebug($"FolderConverter got a string {value} from {parameter}");
          var app = Application.Current as App;
          // Each link of the chain is checked in turn, and if any link is missing the ID cannot be
          // resolved, so null is returned.
          if (app != null && app.MainShell != null && app.MainShell.SolutionBrowser != null)
          {
            var folder = app.MainShell.SolutionBrowser.FoldersViewModel.GetFolder(value as string);
            if (folder == null)
            {
              if (hasLogger)
                log.LogDebug($"FolderConverter returns null (because FoldersViewModel.GetFolder returned null) to {parameter}");
              return null;
            }
            if (hasLogger)
              log.LogDebug($"FolderConverter returns {folder.FullPathCaption} to {parameter}");
            return folder.FullPathCaption;
          }
          else
          {
            if (hasLogger)
              log.LogDebug($"FolderConverter returns null (because SolutionBrowser is null) to {parameter}");
            return null;
          }
        }
        else if (value is PellalixFolder)
        {
          PellalixFolder folder = value as PellalixFolder;
          if (hasLogger)
            log.LogDebug($"FolderConverter got a PellalixFolder and returns {folder.FullPathCaption} to {parameter}");
          // No lookup is needed here, so this path works without the application shell.
          return folder.FullPathCaption;
        }
        else
        {
          if (hasLogger)
            log.LogDebug($"FolderConverter returns null (at end of method) to {parameter}");
          return null;
        }
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException("This method should never be called");
    }
  }
}
