/*
 * Finds the folder that holds the configuration file, creating it on first use, and gives the
 * folder the update tool works in. The server path getter picks a base folder and makes its
 * LannoRio subfolder. It then makes sure the configuration file is there, either by copying it
 * from the application folder or by writing a default document. ConfigurationFile joins the
 * returned folder with the file name. The logger is created lazily, so these getters work before
 * logging is set up.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Extensions.Logging;
using Pellalix.Common.Logging;

namespace Pellalix.Common.Configuration
{
    public static class FileLocationHelper
    {
        private static ILogger log;
        /// <summary>
        /// Stays null until the logging factory exists, which is why every call goes through ?. and
        /// logs nothing that early.
        /// </summary>
        private static ILogger Log
        {
            get
            {
                if (log == null && Logging.Logging.LoggerFactory != null)
                {
                    log = Logging.Logging.LoggerFactory.CreateLogger("FileLocationHelper");
                }
                return log;
            }
        }

        private const string _serverName = "Server";

        /// <summary>
        /// Change the path loading of the db
        /// </summary>
        public static string DataDirectory
        {
            // When set to a non-empty value it replaces the local application data folder as the
            // base of the server configuration path; it is read again on every get of that path.
            get; set;
        }

        /// <summary>
        /// Returns the folder, not the file. Each read can have side effects: the folder may be
        /// created and the file copied or written.
        /// </summary>
        public static string ServerConfigurationFilePath
        {
            get
            {
                string basePath = string.Empty; 
                string configPath = string.Empty;

                if (!string.IsNullOrEmpty(DataDirectory))
                {
                    basePath = DataDirectory;
                }
                else
                {
                    basePath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                }
                configPath = Path.Combine(basePath, "LannoRio");

                if (!Directory.Exists(configPath))
                {
                    Directory.CreateDirectory(configPath);
                }

                string currentConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GlobalConstants.ConfigurationFileName);
                string userConfigPath = Path.Combine(configPath, GlobalConstants.ConfigurationFileName);

                // An existing user copy is never replaced, so edits saved there survive later
                // starts; the application folder's file only seeds it.
                if(File.Exists(userConfigPath) == false)
                {
                    if(File.Exists(currentConfigPath))
                    {
                        File.Copy(currentConfigPath, userConfigPath);
                    }
                    else 
                    {
                        // Neither copy exists, so a starting document is written out by hand.
                        var fs = File.Create(userConfigPath);
                        if(fs != null)
                        {
                            // The default document has root LannoRio with Pellalix, Server and
                            // Export sections. These are the parent nodes that CreateSetting needs
                            // to exist.
                            string configNotFound = @"<?xml version=""1.0"" encoding=""utf-8""?>" + Environment.NewLine +
                                "<LannoRio>" + Environment.NewLine + 
                                "<Pellalix Description=\"Configuration for Pellalix\">" + Environment.NewLine + 
                                "<Server>" + Environment.NewLine +
                                "<LastUsedServer Value=\"localhost\" Description=\"The last server the user connected to\"/>" + Environment.NewLine + 
                                "<LastUsedTargetServer Value=\"localhost\" Description=\"The last server the user selected as target for Compare Frameworks\"/>" + Environment.NewLine +
                                "<UsedServers>" + Environment.NewLine + 
                                "</UsedServers>" + Environment.NewLine + 
                                "</Server>" + Environment.NewLine +
                                "<Export>" + Environment.NewLine +
                                "<LastUsedDestination Value=\"c:\\tmp\\FirstExport.xml\" Description=\"The last file destination of an export\"/>" + Environment.NewLine +
                            "</Export>" + Environment.NewLine +
                            "</Pellalix>" + Environment.NewLine +
                               
                            "</LannoRio>" + Environment.NewLine;
                            // ASCII bytes match the document's declared utf-8 only while the text
                            // stays ASCII; any other character would be written as a question
                            // mark.
                            byte[] info = Encoding.ASCII.GetBytes(configNotFound);
                            fs.Write(info, 0, info.Length);
                            fs.Close();
                        }
                    }
                }
                Log?.LogDebug("Config file path: " + configPath);
                return configPath;
                }
        }

        /// <summary>
        /// This path is used for changing the directory to be the root to install Pellalix to when using the C# Update Application
        /// </summary>
        public static string UpdateWinUsersConfigurationFilePath
        {
            get
            {
                Log?.LogDebug("Getting the ServerConfigurationFilePath");
                // Unlike the server path, this creates nothing and checks no file; it is simply
                // the folder the application runs from.
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }
    }
}
