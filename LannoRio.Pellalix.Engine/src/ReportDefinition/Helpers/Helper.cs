/*
 * Converts report-definition objects (reports, filters, images, report containers and menu
 * containers) to and from XML text with XmlSerializer. Each serialize method writes the object
 * into an in-memory stream, turns that stream into a string through the shared
 * GetStringFromMemoryStream function, and lets any serialization exception reach the caller. Each
 * deserialize method reads the UTF-8 bytes of the given text, or a caller-supplied stream, and
 * returns the typed object. Any exception during deserialization is swallowed, logged at
 * Information level when that level is enabled, and turned into a null result, so callers must
 * treat null as "could not read" rather than expect an exception.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.Helpers
{
    using global::Pellalix.Common.Logging;
    using Microsoft.Extensions.Logging;
    using LannoRio.Pellalix.Engine.Query.Definition;
    using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
    using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
    using LannoRio.Pellalix.Engine.ReportDefinition.Image;
    using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
    using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
    using System;
    using System.Data;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;

    public static class Helper
    {
        /// <summary>
        /// Created once, when the class is first used; every swallowed deserialization error is
        /// reported through it.
        /// </summary>
        private static ILogger log = Logging.LoggerFactory.CreateLogger("Helper");

        public static string SerializeToString(Report report)
        {
            // A new serializer is built on each call, and nothing is shared between calls apart
            // from the logger.
            XmlSerializer ser = new XmlSerializer(typeof(Report));
            string serializedReportDefinition = string.Empty;
            using (Stream memoryStr = new MemoryStream())
            {
                // Serialization failures, such as a type the serializer cannot handle, are not
                // caught here and reach the caller.
                ser.Serialize(memoryStr, report);
                // The text is taken from the stream after writing has finished and before the
                // using block disposes the stream.
                serializedReportDefinition = global::Pellalix.Common.Functions.GetStringFromMemoryStream(memoryStr);
                memoryStr.Close();
            }
            return serializedReportDefinition;
        }

        public static Report DeserializeFromString(string SerializedReportDefinition)
        {
            try
            {
                // The string is encoded as UTF-8 before parsing; a null argument makes GetBytes
                // throw, and the catch below turns that into a null result.
                MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(SerializedReportDefinition));
                XmlSerializer ser = new XmlSerializer(typeof(Report));
                // The as cast yields null instead of throwing if the parsed object is not a
                // Report.
                return ser.Deserialize(memStream) as Report;
            }
            catch (Exception ex)
            {
                // The guard skips building the message string when Information logging is off;
                // either way the error is dropped and null is returned.
                if (log.IsEnabled(LogLevel.Information))
                    log.LogInformation("Ignored error in DeserializeFromString: " + ex.Message);
                return null;
            }
        }

        public static string SerializeFilterToString(Filter filter)
        {
            XmlSerializer ser = new XmlSerializer(typeof(Filter));
            string serializedFilterDefinition = string.Empty;
            using (Stream memoryStr = new MemoryStream())
            {
                ser.Serialize(memoryStr, filter);
                serializedFilterDefinition = global::Pellalix.Common.Functions.GetStringFromMemoryStream(memoryStr);
                memoryStr.Close();
            }
            return serializedFilterDefinition;
        }

        public static Filter DeserializeFilterFromString(string SerializedFilterDefinition)
        {
            try
            {
                // Follows the same pattern as DeserializeFromString: malformed XML or null input
                // ends in a null return, not an exception.
                MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(SerializedFilterDefinition));
                XmlSerializer ser = new XmlSerializer(typeof(Filter));
                return ser.Deserialize(memStream) as Filter;
            }
            catch (Exception ex)
            {
                if (log.IsEnabled(LogLevel.Information))
                    log.LogInformation("Ignored error in DeserializeFilterFromString: " + ex.Message);
                return null;
            }
        }

        public static string SerializeImageToString(Image imgDef)
        {
            XmlSerializer ser = new XmlSerializer(typeof(Image));
            string serializedImageDefinition = string.Empty;
            using (Stream memoryStr = new MemoryStream())
            {
                // XmlSerializer writes the image's byte array as base64 text, so the resulting
                // string is roughly a third larger than the raw bytes.
                ser.Serialize(memoryStr, imgDef);
                serializedImageDefinition = global::Pellalix.Common.Functions.GetStringFromMemoryStream(memoryStr);
                memoryStr.Close();
            }
            return serializedImageDefinition;
        }

        public static Image DeserializeImage(string SerializedImageDefinition)
        {
            try
            {
                MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(SerializedImageDefinition));
                XmlSerializer ser = new XmlSerializer(typeof(Image));
                return ser.Deserialize(memStream) as Image;
            }
            catch (Exception ex)
            {
                if (log.IsEnabled(LogLevel.Information))
                    log.LogInformation("Ignored error in DeserializeImage: " + ex.Message);
                return null;
            }
        }

        public static string SerializeReportContainerToString(ReportContainer repContainerDef)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ReportContainer));
            string serializedReportContainerDefinition = string.Empty;
            using (Stream memoryStr = new MemoryStream())
            {
                ser.Serialize(memoryStr, repContainerDef);
                serializedReportContainerDefinition = global::Pellalix.Common.Functions.GetStringFromMemoryStream(memoryStr);
                memoryStr.Close();
            }
            return serializedReportContainerDefinition;
        }

        /// <summary>
        /// Reads from the stream's current position; the stream is not disposed here, so the caller
        /// keeps ownership of it.
        /// </summary>
        public static ReportContainer DeserializeReportContainer(Stream SerializedReportContainerDefinition)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(ReportContainer));
                return ser.Deserialize(SerializedReportContainerDefinition) as ReportContainer;
            }
            catch (Exception ex)
            {
                if (log.IsEnabled(LogLevel.Information))
                    log.LogInformation("Ignored error in DeserializeReportContainer: " + ex.Message);
                return null;
            }
        }

        public static ReportContainer DeserializeReportContainer(string SerializedReportContainerDefinition)
        {
            try
            {
                // The stream overload already catches its own errors, so this outer catch only
                // sees failures while the stream is being built, for example a null string.
                return DeserializeReportContainer(new MemoryStream(Encoding.UTF8.GetBytes(SerializedReportContainerDefinition)));
            }
            catch (Exception ex)
            {
                if (log.IsEnabled(LogLevel.Information))
                    log.LogInformation("Ignored error in DeserializeReportContainer: " + ex.Message);
                return null;
            }
        }

        public static string SerializeMenuContainerToString(MenuContainerDefinition menuContainerDef)
        {
            XmlSerializer ser = new XmlSerializer(typeof(MenuContainerDefinition));
            string serializedMenuContainerDefinition = string.Empty;
            using (Stream memoryStr = new MemoryStream())
            {
                ser.Serialize(memoryStr, menuContainerDef);
                serializedMenuContainerDefinition = global::Pellalix.Common.Functions.GetStringFromMemoryStream(memoryStr);
                memoryStr.Close();
            }
            return serializedMenuContainerDefinition;
        }

        /// <summary>
        /// Has the same contract as the ReportContainer stream overload: it reads from the current
        /// position, does not dispose the stream, and returns null on any failure.
        /// </summary>
        public static MenuContainerDefinition DeserializeMenuContainer(Stream SerializedMenuContainerDefinition)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(MenuContainerDefinition));
                return ser.Deserialize(SerializedMenuContainerDefinition) as MenuContainerDefinition;
            }
            catch (Exception ex)
            {
                if (log.IsEnabled(LogLevel.Information))
                    log.LogInformation("Ignored error in DeserializeMenuContainer: " + ex.Message);
                return null;
            }
        }

        public static MenuContainerDefinition DeserializeMenuContainer(string SerializedMenuContainerDefinition)
        {
            try
            {
                // Wraps the text as UTF-8 and delegates; this catch covers a null argument, which
                // fails before the stream overload is reached.
                return DeserializeMenuContainer(new MemoryStream(Encoding.UTF8.GetBytes(SerializedMenuContainerDefinition)));
            }
            catch (Exception ex)
            {
                if (log.IsEnabled(LogLevel.Information))
                    log.LogInformation("Ignored error in DeserializeMenuContainer: " + ex.Message);
                return null;
            }
        }


    }
}
