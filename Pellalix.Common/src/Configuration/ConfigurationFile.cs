using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Pellalix.Common.Logging;
using Microsoft.Extensions.Logging;

namespace Pellalix.Common.Configuration
{
    /// <summary>
    /// Keeps one cached XmlDocument shared by every Source. Once a load succeeds, the file is not
    /// read again, even if it changes on disk or a different Source is asked for.
    /// </summary>
    public static class ConfigurationFile
    {
        private static ILogger log = Logging.Logging.LoggerFactory.CreateLogger("ConfigurationFile");

        /// <summary>
        /// The only instance variables we need to have - and they are static as the ConfigurationFile otherwise is static
        /// </summary>
        private static XmlDocument _configuration;
        /// <summary>
        /// This is set only after a load succeeds, so a failed load is retried on the next call.
        /// </summary>
        private static bool _configurationRead = false;
        private static string _configurationFileFullPathAndName = string.Empty;
        private static DateTime _configurationFileReadDate;

        /// <summary>
        /// Get the path to the configuration file
        /// </summary>
        /// <param name="source">the source</param>
        private static string GetConfigurationFilePath(Source source)
        {
            return GetConfigurationFilePath(source, true);
        }

        /// <summary>
        /// Get the path to the configuration file
        /// </summary>
        /// <param name="source">the source</param>
        /// <param name="tryMoreThanOnePath">check if the local config file exists somewhere</param>
        /// <returns></returns>
        private static string GetConfigurationFilePath(Source source, bool tryMoreThanOnePath)
        {
            string configurationFilePath = string.Empty;
            string alternativeCommonPath = string.Empty;

            // Server and UpdateWinUsers are accepted, and User, UserConfiguration and DesignServer,
            // whose keys are in the Server file. Any other Source throws, and the public
            // callers catch that and turn it into a null or false result.
            switch (source)
            {
                case Source.Server:
                case Source.User:
                case Source.UserConfiguration:
                case Source.DesignServer:
                {
                    configurationFilePath = FileLocationHelper.ServerConfigurationFilePath;

                    break;
                }
                case Source.UpdateWinUsers:
                {
                    configurationFilePath = FileLocationHelper.UpdateWinUsersConfigurationFilePath;

                    break;
                }
                default:
                    {
                        throw new ApplicationException("Unknown source on GetConfigurationFilePath.");
                    }
            }
            return configurationFilePath;
        }

        /// <summary>
        /// Check if current user got read access to the configuration file.
        /// </summary>
        private static bool HasReadAccessToSettingsFile(string fileName)
        {
            // Just do a simple check if the user haveaccess tothe file
            if (!System.IO.File.Exists(fileName))
            {
                return false;
            }
            try
            {
                // This read is only a probe, and its contents are discarded. Any IO or permission
                // error counts as no read access.
                string test = System.IO.File.ReadAllText(fileName);
            }
            catch (Exception exp)
            {
                log.LogDebug(exp, string.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Read settings from application configuration
        /// </summary>
        private static XmlDocument ReadSettings(Source source)
        {
            try
            {
                // The cache ignores the source argument. Whichever Source loaded first serves all
                // later calls.
                if (_configurationRead)
                {
                    return _configuration;
                }
                // The field is replaced before loading. If Load then fails, _configuration stays
                // an empty non-null document with _configurationRead false, so a caller's null
                // check does not catch it but the next call retries the read.
                _configuration = new XmlDocument();
                string file = string.Empty;

                // For Server, building this path goes through ServerConfigurationFilePath, which
                // creates the folder and a default file. So the Exists check below normally passes
                // for Server.
                file = GetConfigurationFilePathAndName(source);

                if (!System.IO.File.Exists(file))
                {
                    throw new ApplicationException("Could not find configuration file in " + file);
                }
                _configurationFileFullPathAndName = file;
                _configuration.Load(file);
                _configurationRead = true;
                _configurationFileReadDate = DateTime.Now;

                // Ok, we had a document that could be read, and we are ready to get the value from it
                log.LogDebug("Settings-file '" + file + "' was successfully read! Contents is:" + Environment.NewLine +
                    _configuration.OuterXml + Environment.NewLine);
                return _configuration;
            }
            catch (Exception exp)
            {
                // Should not display a dialog only means that we could not read settings from an existing file
                log.LogError(exp, string.Empty);
                // Null means the file is missing or unreadable. The exception is logged and never
                // rethrown.
                return null;
            }
        }

        /// <summary>
        /// Check if user got write access to the configuration file.
        /// </summary>
        private static bool WriteAccess(string fileName)
        {
            // Just do a simple check if the user has access to the file
            if (!System.IO.File.Exists(fileName))
            {
                return false;
            }
            try
            {
                // Opening in Append mode does not truncate the file, and the Exists check above
                // means nothing new is created. Closing at once makes this only a write probe.
                System.IO.File.Open(fileName, FileMode.Append).Close();
            }
            catch (Exception exp)
            {
                log.LogDebug(exp, string.Empty);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get the new configuration file path.
        /// </summary>
        /// <param name="source">the source</param>
        /// <returns>Path to the configuration file</returns>
        public static string GetNewConfigurationFilePath(Source source)
        {
            string configurationFilePath = string.Empty;
            // Both accepted sources resolve to the application base directory.
            if ((source == Source.Server) || (source == Source.UpdateWinUsers))
            {
                configurationFilePath = AppDomain.CurrentDomain.BaseDirectory;
            }
            else
            {
                throw new ApplicationException("Unknown source system on ReadSettings.");
            }

            // Create directory if it does not exist
            if (!System.IO.Directory.Exists(configurationFilePath))
            {
                System.IO.Directory.CreateDirectory(configurationFilePath);
            }
            return configurationFilePath;
        }

        /// <summary>
        /// Copy the configuration file to an accessible folder
        /// </summary>
        private static void CopyConfigurationFile(string filename, Source source)
        {
            // Only Server copies anything. For every other source this method does nothing.
            if (source == Source.Server)
            {
                string newLocation = Path.Combine(FileLocationHelper.ServerConfigurationFilePath, GlobalConstants.ConfigurationFileName);

                // This is an exact string comparison, so the same file written with a different
                // case or separator is still treated as a different location.
                if (filename == newLocation)
                {
                    // It is the same file, there is no point in moving the file - as we will just overwrite it.
                    return;
                }

                // An existing file at the new location is never overwritten. The in-memory
                // document is saved there as it is.
                if (!System.IO.File.Exists(newLocation))
                {
                    _configuration.Save(newLocation);
                    // Because the cache flag is already set, this returns the cached document
                    // rather than reading the copy.
                    ReadSettings(source);
                    log.LogDebug("Config file copied from " + filename + " to " + newLocation);
                }
            }
        }

        /// <summary>
        /// Create new setting in the configuration file
        /// </summary>
        /// <param name="source">Source to get settings from</param>
        /// <param name="parentNode">The target Parent node</param>
        /// <param name="key">The name of the node to insert</param>
        /// <param name="value">The value of the node to insert</param>
        /// <returns>True if success, else false</returns>
        public static bool CreateSetting(Source source, string parentNode, string key, string value)
        {
            bool returnValue = false;

            try
            {
                // A node that exists, even with an empty or missing Value, is updated in place.
                string existingValue = GetSetting(source, parentNode + "." + key);
                if (existingValue != null)
                {
                    // Just update the value
                    return UpdateSetting(source, parentNode + "." + key, value);
                }

                // Find the parent node
                string[] dotDelimited = parentNode.Split('.');
                string xPathQuery = string.Empty;
                string separator = string.Empty;
                XmlNode currentNode = null;
                XmlNode nodeToInsert = null;
                XmlAttribute attribute = null;
                foreach (string s in dotDelimited)
                {
                    xPathQuery = xPathQuery + separator + s;

                    // This relies on the GetSetting call above having loaded _configuration. If
                    // that load failed, this throws and the method returns false.
                    XmlNode tmpNode = _configuration.SelectSingleNode(xPathQuery);
                    if (tmpNode == null)
                    {
                        // The node does not exists, we need to create it
                        if (currentNode == null)
                        {
                            throw new ApplicationException("Cannot add setting when there is no Parent node in the XML.");
                        }

                        XmlNode myAddedNode = _configuration.CreateNode(XmlNodeType.Element, s, null);
                        currentNode.AppendChild(myAddedNode);
                        currentNode = myAddedNode;
                    }
                    else
                    {
                        // We found the node
                        currentNode = tmpNode;
                    }
                    separator = "/";
                }
                nodeToInsert = _configuration.CreateNode(XmlNodeType.Element, key, null);
                attribute = _configuration.CreateAttribute("Value");
                attribute.Value = value;

                nodeToInsert.Attributes.Append(attribute);
                // Insert the node into the settings file
                currentNode.AppendChild(nodeToInsert);

                // Write the xml file
                WriteConfiguration(source);

                returnValue = true;
            }
            catch (Exception exp)
            {
                log.LogError(exp, exp.Message);
            }
            return returnValue;
        }

        /// <summary>
        /// Write the configuration file to the detected destination
        /// </summary>
        public static bool WriteConfiguration(Source source)
        {
            try
            {
                // The write probe runs before the loaded check, so the copy can happen even when
                // nothing has been loaded.
                if (!WriteAccess(GetConfigurationFilePathAndName(source)))
                {
                    // We don't have write access to the PBLocal.config file - is it placed in Program Files
                    log.LogDebug("No write access to PBLocal.config. Copying file to writeable destination.");
                    CopyConfigurationFile(GetConfigurationFilePathAndName(source), source);
                }

                // With nothing loaded, there is nothing to save, and the method reports success
                // without writing.
                if ((!_configurationRead) || (_configuration == null))
                {
                    return true;
                }
                string configurationFilePath = string.Empty;
                string alternativeCommonPath = string.Empty;

                configurationFilePath = GetConfigurationFilePathAndName(source);
                // Only the Server file is ever saved (also for the sources whose keys it holds). Any
                // other source throws here and returns false.
                if (source == Source.Server || source == Source.User || source == Source.UserConfiguration || source == Source.DesignServer)
                {
                    if (!WriteAccess(configurationFilePath))
                    {
                        throw new ApplicationException("Cannot write to " + configurationFilePath +
                                                       " due to insufficient write permissions to this file.");
                    }

                    log.LogDebug("Saving settings to " + configurationFilePath);
                    _configuration.Save(configurationFilePath);
                }
                else
                {
                    throw new ApplicationException("Unknown source on WriteSettings.");
                }
            }
            catch (Exception exp)
            {
                log.LogError(exp, exp.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the Value attribute of every child of the node named by the dotted key. Null
        /// means the document is unavailable or an error occurred. An empty list means the node is
        /// missing or has no children.
        /// </summary>
        public static List<string> GetSettingList(Source source, string key)
        {
            var returnValue = new List<string>();
            try
            {
                // Example: "LannoRio.Pellalix.Server.UsedServers" becomes
                // "LannoRio/Pellalix/Server/UsedServers".
                string xPathQuery = key.Replace('.', '/');
                
                // This adds leading spaces up to a total length of 47. A 35-character path gets 12
                // spaces, and paths of 47 characters or more are left as they are.
                xPathQuery = xPathQuery.PadLeft(47);

                if ((!_configurationRead) || (_configuration == null))
                {
                    ReadSettings(source);
                }
                if (_configuration == null)
                {
                    return null;
                }
                XmlNode theValueNodeInTheXml = _configuration.SelectSingleNode(xPathQuery);

                if (theValueNodeInTheXml != null)
                {
                    // Step through all child nodes
                    foreach (XmlNode singleNode in theValueNodeInTheXml.ChildNodes)
                    {
                        if (singleNode != null)
                        {
                            if (singleNode.Attributes != null)
                            {
                                if (singleNode.Attributes["Value"] == null)
                                {
                                    returnValue.Add("");
                                    log.LogDebug("Configuration key '" + key + "' was found, but the 'Value' attribute was empty.");
                                }
                                else
                                {
                                    string result = "";
                                    result = singleNode.Attributes["Value"].Value;
                                    returnValue.Add(result);
                                }
                            }
                        }
                    }
                }
                else
                {
                    log.LogDebug("Configuration key based on the xPathQuery '" + xPathQuery + "' could not be located! Full XML-document is: " + Environment.NewLine +
                     _configuration.OuterXml + Environment.NewLine);
                }
                log.LogDebug("Will return setting-value list with '" + returnValue.Count.ToString() + "' elements for key '" + key + "'");
            }
            catch (Exception exp)
            {
                log.LogError(exp, "Exception occured while looking for setting: " + exp.Message);
                return null;
            }
            return returnValue;
        }

        /// <summary>
        /// Create new setting in the configuration file
        /// </summary>
        /// <param name="source">Source to get settings from</param>
        /// <param name="parentNode">The target Parent node</param>
        /// <param name="nodeToInsert">The Node to insert</param>
        /// <returns>True if success, else false</returns>
        public static bool CreateSetting(Source source, string parentNode, XmlNode nodeToInsert)
        {
            bool returnValue = false;

            try
            {
                // The existence check reads the attribute named by nodeToInsert.Value rather than
                // "Value". If it returns a non-empty string, nothing is inserted and true is
                // returned.
                string existingValue = GetSetting(source, parentNode + "." + nodeToInsert.Name, nodeToInsert.Value);
                if (!string.IsNullOrEmpty(existingValue))
                {
                    // Just return true if it already exists
                    return true;
                }

                // Find the parent node
                string[] dotDelimited = parentNode.Split('.');
                string xPathQuery = string.Empty;
                string separator = string.Empty;
                XmlNode currentNode = null;
                foreach (string s in dotDelimited)
                {
                    xPathQuery = xPathQuery + separator + s;
                    XmlNode tmpNode = _configuration.SelectSingleNode(xPathQuery);
                    if (tmpNode == null)
                    {
                        // The node does not exists, we need to create it
                        if (currentNode == null)
                        {
                            throw new ApplicationException("Cannot add setting when there is no Parent node in the XML.");
                        }

                        XmlNode myAddedNode = _configuration.CreateNode(XmlNodeType.Element, s, null);
                        currentNode.AppendChild(myAddedNode);
                        currentNode = myAddedNode;
                    }
                    else
                    {
                        // We found the node
                        currentNode = tmpNode;
                    }
                    separator = "/";
                }
                // Only the name and attributes are copied into a new element of this document.
                // Child nodes of nodeToInsert are not carried over, and nodeToInsert itself is
                // never attached.
                XmlNode myNewNode = _configuration.CreateNode(XmlNodeType.Element, nodeToInsert.Name, null);
                if (nodeToInsert.Attributes != null && nodeToInsert.Attributes.Count > 0)
                {
                    foreach (XmlAttribute attribute in nodeToInsert.Attributes)
                    {
                        if (attribute.Name != null)
                        {
                            XmlAttribute myNewAttribute = _configuration.CreateAttribute(attribute.Name);
                            myNewAttribute.Value = attribute.Value;
                            myNewNode.Attributes.Append(myNewAttribute);
                        }
                    }
                }
                // Insert the node into the settings file
                currentNode.AppendChild(myNewNode);

                // Write the xml file
                WriteConfiguration(source);

                returnValue = true;
            }
            catch (Exception exp)
            {
                log.LogError(exp, exp.Message);
            }
            return returnValue;
        }

        /// <summary>
        /// Get the config file pathname
        /// </summary>
        /// <param name="source">the source</param>
        public static string GetConfigurationFilePathAndName(Source source)
        {
            return Path.Combine(GetConfigurationFilePath(source), GlobalConstants.ConfigurationFileName);
        }

        /// <summary>
        /// Get the config file pathname
        /// </summary>
        /// <param name="source">the source</param>
        /// <param name="tryMoreThanOnePath">Check if file exists somewhere</param>
        public static string GetConfigurationFilePathAndName(Source source, bool tryMoreThanOnePath)
        {
            return Path.Combine(GetConfigurationFilePath(source, tryMoreThanOnePath), GlobalConstants.ConfigurationFileName);
        }

        /// <summary>
        /// Reads the "Value" attribute of the node at the dotted key.
        /// </summary>
        public static string GetSetting(Source source, string key)
        {
            return GetSetting(source, key, "Value");
        }

        /// <summary>
        /// Returns null when the node is missing, the document is unavailable, or an error occurs.
        /// Returns an empty string when the node exists without the named attribute. Callers that
        /// use IsNullOrEmpty treat these two cases the same.
        /// </summary>
        public static string GetSetting(Source source, string key, string keyValue)
        {
            string returnValue = string.Empty;
            try
            {
                string xPathQuery = key.Replace('.', '/');

                // Substring throws on an empty key, which is caught and gives null. A null key
                // throws earlier on Replace, with the same result.
                if (xPathQuery.Substring(0, 1) != "/")
                {
                    // The leading slash makes the query start from the document root. Example:
                    // "LannoRio.Pellalix" becomes "/LannoRio/Pellalix".
                    xPathQuery = "/" + xPathQuery; // add a slash to the beginning of the path
                }

                if ((!_configurationRead) || (_configuration == null))
                {
                    ReadSettings(source);
                }
                if (_configuration == null)
                {
                    return null;
                }
                var theValueNodeInTheXml = _configuration.SelectSingleNode(xPathQuery);

                if (theValueNodeInTheXml != null)
                {
                    if (theValueNodeInTheXml.Attributes[keyValue] == null)
                    {
                        returnValue = "";
                        log.LogDebug("Configuration key '" + key + "' was found, but the '" + keyValue + "' attribute was empty.");
                    }
                    else
                    {
                        returnValue = theValueNodeInTheXml.Attributes[keyValue].Value;
                    }
                }
                else
                {
                    returnValue = null;
                    log.LogDebug("Configuration key based on the xPathQuery '" + xPathQuery + "' could not be located! Full XML-document is: " + Environment.NewLine +
                     _configuration.OuterXml + Environment.NewLine);
                }
                log.LogDebug("Will return setting-value '" + returnValue + "' for key '" + key + "'");
            }
            catch (Exception exp)
            {
                log.LogError(exp, "Exception occured while looking for setting: " + exp.Message);
                return null;
            }
            return returnValue;
        }

        /// <summary>
        /// Sets the "Value" attribute of the node at the dotted key, creating the node if it is
        /// missing.
        /// </summary>
        public static bool UpdateSetting(Source source, string key, string value)
        {
            return UpdateSetting(source, key, "Value", value);
        }

        public static bool UpdateSetting(Source source, string key, string keyValue, string value)
        {
            log.LogDebug("Updating value for setting with key '" + key + "'...");
            try
            {
                // The write probe and copy run before the key is validated, so they happen even
                // for a key that is then rejected.
                if (!WriteAccess(GetConfigurationFilePathAndName(source)))
                {
                    // We don't have write access to the settings.xml file - is it placed in Program Files
                    // Copy the file to a writeable folder
                    CopyConfigurationFile(GetNewConfigurationFilePath(source), source);
                }

                if (string.IsNullOrEmpty(key))
                {
                    return false;
                }
                string xPathQuery = key.Replace('.', '/');

                xPathQuery = xPathQuery.PadLeft(47);

                if ((!_configurationRead) || (_configuration == null))
                {
                    ReadSettings(source);
                }
                if (_configuration == null)
                {
                    return false;
                }
                XmlNode theValueNodeInTheXml = _configuration.SelectSingleNode(xPathQuery);

                // When the node already exists, the change is made only in memory. It reaches the
                // file only through a later WriteConfiguration call.
                if (theValueNodeInTheXml != null)
                {
                    XmlAttribute attTheValueInTheXml = theValueNodeInTheXml.Attributes[keyValue];
                    if (attTheValueInTheXml == null)
                    {
                        log.LogDebug("Could not find the attribute Value to update in the settings file. The attribute was NULL. Creating the attribute.");
                        attTheValueInTheXml = _configuration.CreateAttribute(keyValue);
                        theValueNodeInTheXml.Attributes.Append(attTheValueInTheXml);
                    }
                    attTheValueInTheXml.Value = value;
                }
                else
                {
                    // Example: "A.B.C" splits into parent "A.B" and node "C". A key without a dot
                    // makes Substring throw on index -1, which is caught and returns false.
                    string[] keys = key.Split('.');
                    key = key.Substring(0, key.LastIndexOf('.'));
                    // CreateSetting saves the file itself, unlike the existing-node branch above.
                    if (!CreateSetting(source, key, keys[keys.Length - 1], value))
                    {
                        log.LogDebug("The key based on the xPathQuery '" + xPathQuery + "' could not be located! The setting has been created. Full XML-document is: " + Environment.NewLine +
                             _configuration.OuterXml + Environment.NewLine);
                        return false;
                    }
                }

                // In the create branch, key now holds only the parent path.
                log.LogDebug("SetSettings will update new value '" + value + "' for key '" + key + "'");
            }
            catch (Exception exp)
            {
                log.LogError(exp, "Exception occured while looking for setting: " + exp.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces all children of the node at key with one &lt;name Value="..."/&gt; element per
        /// entry of values, creating the node first if it is missing.
        /// </summary>
        public static bool UpdateSettingList(Source source, string key, string name, List<string> values)
        {
            log.LogDebug("Start updating value for setting list with key '" + key + "'...");
            try
            {
                if (!WriteAccess(GetConfigurationFilePathAndName(source)))
                {
                    // We don't have write access to the settings.xml file - is it placed in Program Files
                    // Copy the file to a writeable folder
                    CopyConfigurationFile(GetConfigurationFilePathAndName(source), source);
                }

                if (string.IsNullOrEmpty(key))
                {
                    return false;
                }
                string xPathQuery = key.Replace('.', '/');

                xPathQuery = xPathQuery.PadLeft(47);

                if ((!_configurationRead) || (_configuration == null))
                {
                    ReadSettings(source);
                }
                if (_configuration == null)
                {
                    return false;
                }
                XmlNode theValueNodeInTheXml = _configuration.SelectSingleNode(xPathQuery);
                if (theValueNodeInTheXml == null)
                {
                    // does not exists
                    var split = key.Split('.');
                    if (split.Length < 1)
                    {
                        log.LogDebug("The key based on the xPathQuery '" + xPathQuery + "' could not be located! The setting has been created. Full XML-document is: " + Environment.NewLine +
                             _configuration.OuterXml + Environment.NewLine);
                        return false;
                    }

                    // A key without a dot throws here, which is caught and returns false.
                    key = key.Substring(0, key.LastIndexOf('.'));
                    string nodeName = split[split.Length - 1];

                    var node = _configuration.CreateNode(XmlNodeType.Element, nodeName, null);
                    if (!CreateSetting(source, key, node))
                    {
                        log.LogDebug("The key based on the xPathQuery '" + xPathQuery + "' could not be located! The setting has been created. Full XML-document is: " + Environment.NewLine +
                             _configuration.OuterXml + Environment.NewLine);
                        return false;
                    }
                }

                // The query runs again because the node may have been created just above.
                theValueNodeInTheXml = _configuration.SelectSingleNode(xPathQuery);
                if (theValueNodeInTheXml == null)
                    return false;
                //Remove all sub nodes 
                theValueNodeInTheXml.RemoveAll();

                // An empty list leaves the node with no children. A null list throws and returns
                // false. The result is not saved to disk here.
                foreach (string value in values)
                {
                    //Add new with the current values
                    var node = _configuration.CreateNode(XmlNodeType.Element, name, null);
                    if (node == null)
                    {
                        log.LogDebug("Could not find the attribute Value to update in the settings file. The attribute was NULL.");
                        return false;
                    }
                    var valueAttribute = _configuration.CreateAttribute("Value");
                    valueAttribute.Value = value;
                    node.Attributes.Append(valueAttribute);
                    theValueNodeInTheXml.AppendChild(node);
                }



                // Concatenating a List prints its type name, not its items.
                log.LogDebug("SetSettings will update new value '" + values + "' for key '" + key + "'");
            }
            catch (Exception exp)
            {
                log.LogError(exp, "Exception occured while looking for setting: " + exp.Message);
                return false;
            }
            return true;
        }

    }
}
