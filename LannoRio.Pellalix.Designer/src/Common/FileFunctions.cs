/*
 * Shows a save-file dialog limited to one extension and returns the chosen path, or an empty
 * string when the user cancels.
 */
namespace LannoRio.Pellalix.Designer.Common
{
    public static class FileFunctions
    {
        public static string GetSaveFilename(string fileNameSuggestion, string extension, string initialDirectory = null)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Title = "Select path and filename for the export";
            // Example: "report" with "PDF" suggests "report.pdf" and gives the filter "PDF files
            // (*.pdf)|*.pdf|All files (*.*)|*.*".
            dlg.FileName = fileNameSuggestion + "." + extension.ToLower();
            dlg.DefaultExt = "." + extension.ToLower();
            dlg.AddExtension = true;
            dlg.OverwritePrompt = true;
            dlg.Filter = extension.ToUpper() + " files (*." + extension.ToLower() + ")|*." + extension.ToLower() + "|All files (*.*)|*.*";
            if (!String.IsNullOrWhiteSpace(initialDirectory))
            {
                dlg.InitialDirectory = initialDirectory;
                // Makes the dialog restore the process's current directory when it closes.
                dlg.RestoreDirectory = true;
            }
            bool? result = dlg.ShowDialog();
            if (result == false)
            {
                // Callers detect cancellation by testing for an empty string.
                return String.Empty;
            }

            return dlg.FileName;
        }
    }
}
