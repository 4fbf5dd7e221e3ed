/*
 * Checks a connection id in three steps, stopping at the first failure: empty id, missing
 * Provider, and an id absent from the main shell's connection list. Each failure stores a message
 * in ValidationMesage and returns false, for the caller to read afterwards.
 */
using LannoRio.Pellalix.Engine.Providers.Database;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Common
{
    public static class ElementValidator   
    {
        public static FrameworkDbProvider Provider { get; set; }
        /// <summary>
        /// Not cleared on success, so it still holds the text from the last failed check.
        /// </summary>
        public static string ValidationMesage { get; set; }

        public static bool ValidateQueryConnection(string connectionID)
        {
            if (String.IsNullOrEmpty(connectionID))
            {
                ValidationMesage = "The query connection on this element is empty (NULL). The query can not be run using this query connection." + Environment.NewLine + Environment.NewLine + "A connection ID may be set on the query, but a connection with this ID no longer exists in the Connections table of the framework database.";
                return false;
            }
            if (Provider == null)
            {
                ValidationMesage = "Cannot validate without a valid database provider.";
                return false;
            }
            // The match is an exact, case-sensitive string comparison against the ID of each
            // loaded connection.
            if ((Application.Current as App).MainShell.Connections.Where(m => m.ID == connectionID).FirstOrDefault() == null)
            {
                ValidationMesage = "The query connection '" + connectionID + "' does not exist in the framework database. The query can not be run using this query connection.";
                return false;
            }
            
            return true;
        }
    }
}
