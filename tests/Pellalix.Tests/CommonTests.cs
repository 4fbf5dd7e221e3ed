/*
 * Checks the common library through its static helpers: the settings store in ConfigurationFile,
 * the two ciphers and salted hash in Crypto, XML serialization and translation-tag handling in
 * StringFunctions, and Font Awesome name lookup. The settings tests work on files under
 * TestSetup.DataDirectory and read values back through both the API and the file on disk. The
 * other tests need no setup and share no state.
 */
using Pellalix.Common.Configuration;
using Pellalix.Common.Models;
using Pellalix.Common.Security;
using Pellalix.Common.Utilities;
using System.Xml;
using Xunit;

namespace Pellalix.Tests;

public class CommonTests
{
    [Fact]
    public void SettingsFileIsSeededWrittenAndReadBack()
    {
        // Nothing has been written yet, so "localhost" must come from the seeded file, which the
        // next line expects to exist.
        Assert.Equal("localhost", ConfigurationFile.GetSetting(Source.Server, "LannoRio.Pellalix.Server.LastUsedServer"));
        Assert.True(File.Exists(Path.Combine(TestSetup.DataDirectory, "LannoRio", "Pellalix.config")));

        Assert.True(ConfigurationFile.UpdateSetting(Source.Server, "LannoRio.Pellalix.Server.LastUsedTargetServer", "db2"));
        Assert.Equal("db2", ConfigurationFile.GetSetting(Source.Server, "LannoRio.Pellalix.Server.LastUsedTargetServer"));

        Assert.True(ConfigurationFile.UpdateSettingList(Source.Server, "LannoRio.Pellalix.Server.UsedServers", "Server", new List<string> { "a", "b" }));
        Assert.Equal(new[] { "a", "b" }, ConfigurationFile.GetSettingList(Source.Server, "LannoRio.Pellalix.Server.UsedServers"));
    }

    [Fact]
    public void ServerHistoryIsSavedToTheSettingsFileAndReadBack()
    {
        const string key = "LannoRio.Pellalix.Server.UsedServers";
        Assert.True(ConfigurationFile.UpdateSettingList(Source.UserConfiguration, key, "Server", new List<string> { "srv1", "srv2" }));
        // The list is only checked on disk further down, so it has to be written out first.
        Assert.True(ConfigurationFile.WriteConfiguration(Source.UserConfiguration));
        Assert.Equal(new[] { "srv1", "srv2" }, ConfigurationFile.GetSettingList(Source.UserConfiguration, key));

        // Reads the saved file directly: the dotted key becomes nested elements, and each list
        // entry is a Server element holding its text in a Value attribute.
        var file = new XmlDocument();
        file.Load(ConfigurationFile.GetConfigurationFilePathAndName(Source.UserConfiguration));
        var saved = file.SelectNodes("/LannoRio/Pellalix/Server/UsedServers/Server");
        Assert.Equal(new[] { "srv1", "srv2" }, saved.Cast<XmlNode>().Select(n => n.Attributes["Value"].Value));
    }

    [Fact]
    public void CryptoRoundTripsAndHashesRepeatably()
    {
        string secret = "p@ssw0rd æøå";
        string tripleDes = Crypto.Encrypt(secret, true);
        Assert.NotEqual(secret, tripleDes);
        Assert.Equal(secret, Crypto.Decrypt(tripleDes, true));
        // Text that is not base64 is expected back unchanged rather than as an error.
        Assert.Equal("not base64!", Crypto.Decrypt("not base64!", true));

        string aes = Crypto.Encrypt2(secret);
        Assert.Equal(secret, Crypto.Decrypt2(aes));

        // The hash must be repeatable for the same salt and count of 1000, and must change when
        // only the salt changes.
        Assert.Equal(Crypto.Hash2(secret, "salt", 1000), Crypto.Hash2(secret, "salt", 1000));
        Assert.NotEqual(Crypto.Hash2(secret, "salt", 1000), Crypto.Hash2(secret, "pepper", 1000));
    }

    [Fact]
    public void SerializeThenDeserializeGivesTheSameObject()
    {
        var result = new InputResult { ExecuteInputGUID = "g-1", StorageStatus = 3, StorageStatusText = "Stored" };
        string xml = StringFunctions.Serialize(result);
        Assert.Contains("<ExecuteInputGUID>g-1</ExecuteInputGUID>", xml);

        InputResult back = StringFunctions.Deserialize<InputResult>(xml);
        // The round trip is judged by ToString, so it covers only what ToString prints.
        Assert.Equal(result.ToString(), back.ToString());
    }

    [Fact]
    public void TranslationTagsAreCheckedAndRemoved()
    {
        Assert.True(StringFunctions.ValidateTranslationBrackets("[[Sales]] and [[Cost]]"));
        // The rejected cases are an unclosed tag, a tag nested inside another and a third opening
        // bracket.
        Assert.False(StringFunctions.ValidateTranslationBrackets("[[Sales]"));
        Assert.False(StringFunctions.ValidateTranslationBrackets("[[Sales [[Cost]]]]"));
        Assert.False(StringFunctions.ValidateTranslationBrackets("[[[Sales]]"));
        Assert.Equal("Sales", StringFunctions.RemoveTranslationTags("[[Sales]]"));
    }

    [Fact]
    public void FontawesomeNamesGiveGlyphAndFontFamily()
    {
        Assert.Equal("\uf2b9", FontawesomeHelper.NameToUnicodeString("fas fa-address-book"));
        Assert.Equal("\ue1e6", FontawesomeHelper.NameToUnicodeString("fa-solid fa-message-text"));
        Assert.Equal("\uf26e", FontawesomeHelper.NameToUnicodeString("fab fa-500px"));
        // An unknown icon and a name without a style prefix both give an empty string.
        Assert.Equal(string.Empty, FontawesomeHelper.NameToUnicodeString("fas fa-no-such-icon"));
        Assert.Equal(string.Empty, FontawesomeHelper.NameToUnicodeString("address-book"));

        // The style prefix picks the family after the '#': fa-solid gives Pro Solid, fab gives
        // Brands Regular.
        Assert.EndsWith("#Font Awesome 6 Pro Solid", FontawesomeHelper.NameToFontFamily("fa-solid fa-taco"));
        Assert.EndsWith("#Font Awesome 6 Brands Regular", FontawesomeHelper.NameToFontFamily("fab fa-500px"));
    }
}
