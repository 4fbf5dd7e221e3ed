/*
 * Reads and writes translations for the provider. Every read goes through ReadTranslations, which
 * runs the GetTranslations statement, deserializes each row's TranslationXML and stamps it with
 * the row's update time and user. SaveTranslation validates, serializes and upserts one
 * translation by its ID and type, then marks it saved. The two directions fail differently: a
 * failed save returns false and leaves the text in SQLErrorMessage, while a failed read records
 * the text and rethrows.
 */
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Schemas.Database;
using Microsoft.Extensions.Logging;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using Pellalix.Engine.Providers.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    /// <summary>
    /// Translations: one row per translation in the Translations table, keyed by ID and
    /// TranslationType, holding the serialised translation in TranslationXML.
    /// </summary>
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
    {
        #region Translation

        public List<Translation> GetTranslations()
        {
            // With both filters null, every translation row is read, in TranslationType then ID
            // order.
            return ReadTranslations(null, null);
        }

        /// <summary>
        /// The DOC translations, of one doc type when docTypeId is given and, when languageId is
        /// given, only those that hold a text in that language.
        /// </summary>
        public List<Translation> GetDocTranslations(string docTypeId = null, string languageId = null)
        {
            // The doc type ID is matched against the row's ID column. Under the statement's IS
            // NULL checks, a null docTypeId reads every DOC row.
            List<Translation> translations = ReadTranslations("DOC", docTypeId);
            if (languageId == null)
            {
                return translations;
            }
            // Keeps a translation when any of its texts has this LanguageID. For example, "de"
            // keeps one holding "en" and "de" texts but drops one holding only "en".
            return translations.Where(x => x.Translations.Any(t => t.LanguageID == languageId)).ToList();
        }

        public bool SaveTranslation(Translation translation)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start SaveTranslation"); }

            try
            {
                // Any exception thrown here ends in the catch below, so nothing is written.
                ValidateVersionElement(translation);

                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "ID", translation.ID },
                    { "TranslationType", translation.TranslationType },
                    { "TranslationCategory", translation.TranslationCategory },
                    { "TranslationXML", translation.Serialize() },
                    { "UserName", UserName }
                };
                // An existing row with the same ID and TranslationType is updated and otherwise
                // one is inserted, so saving twice leaves one row.
                sqlQuery.ExecuteWriteSQL(SQLStatements.SaveTranslation(), parameters, QueryConnection);

                // The flags are cleared only when the write returns without an exception; on
                // failure they keep their earlier values.
                translation.IsNew = false;
                translation.IsDirty = false;
                return true;
            }
            catch (Exception ex)
            {
                // Nothing is rethrown here, so callers must check the false result and read
                // SQLErrorMessage.
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End SaveTranslation"); }
            }
        }

        /// <summary>
        /// DOC translations take the same statement; the type comes from
        /// translation.TranslationType.
        /// </summary>
        public bool SaveDocTranslation(Translation translation)
        {
            return SaveTranslation(translation);
        }

        private List<Translation> ReadTranslations(string translationType, string id)
        {
            if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("Start ReadTranslations"); }

            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "TranslationType", translationType },
                    { "ID", id }
                };
                DataTable dt = sqlQuery.ExecuteReadSQL(SQLStatements.GetTranslations(), parameters, QueryConnection);

                List<Translation> translations = new List<Translation>();
                foreach (DataRow dr in dt.Rows)
                {
                    Translation translation = Translation.MyDeserialize(GetDataRowField<string>(dr, "TranslationXML"));
                    // The row's audit columns overwrite whatever the XML carried, so LastSaved and
                    // LastSavedBy reflect the table.
                    translation.LastSaved = GetDateTimeDataRowField(dr, "UpdatedDate");
                    translation.LastSavedBy = GetDataRowField<string>(dr, "UpdatedBy");
                    // Each read item starts clean, whatever state deserialization or the
                    // assignments above left.
                    translation.IsDirty = false;
                    translations.Add(translation);
                }
                return translations;
            }
            catch (Exception ex)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(ex);
                // Unlike a save, a read failure propagates to the callers of GetTranslations and
                // GetDocTranslations.
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug)) { log.LogDebug("End ReadTranslations"); }
            }
        }

        #endregion Translation
    }
}
