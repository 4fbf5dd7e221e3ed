namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public static partial class SQLStatements
    {
        #region Translations

        /// <summary>
        /// Reads the translations, one row each, optionally of one type (@TranslationType) and one
        /// ID (@ID); a null parameter matches every row.
        /// </summary>
        public static string GetTranslations()
        {
            return "SELECT [ID], [TranslationType], [TranslationCategory], [TranslationXML], [UpdatedDate], [UpdatedBy]\n" +
                   "FROM [dbo].[Translations]\n" +
                   "WHERE (@TranslationType IS NULL OR [TranslationType] = @TranslationType)\n" +
                   "AND (@ID IS NULL OR [ID] = @ID)\n" +
                   "ORDER BY [TranslationType], [ID]";
        }

        /// <summary>
        /// Updates the translation with the key (@ID, @TranslationType), or inserts it when it does
        /// not exist. Also takes @TranslationCategory, @TranslationXML and @UserName.
        /// </summary>
        public static string SaveTranslation()
        {
            return "IF EXISTS (SELECT 1 FROM [dbo].[Translations] WHERE [ID] = @ID AND [TranslationType] = @TranslationType)\n" +
                   "UPDATE [dbo].[Translations]\n" +
                   "SET [TranslationCategory] = @TranslationCategory, [TranslationXML] = @TranslationXML, [UpdatedDate] = GETUTCDATE(), [UpdatedBy] = @UserName\n" +
                   "WHERE [ID] = @ID AND [TranslationType] = @TranslationType\n" +
                   "ELSE\n" +
                   "INSERT INTO [dbo].[Translations] ([ID], [TranslationType], [TranslationCategory], [TranslationXML], [CreatedDate], [CreatedBy], [UpdatedDate], [UpdatedBy])\n" +
                   "VALUES (@ID, @TranslationType, @TranslationCategory, @TranslationXML, GETUTCDATE(), @UserName, GETUTCDATE(), @UserName)";
        }

        #endregion Translations
    }
}
