using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Xunit;

namespace Pellalix.Tests;

/// <summary>
/// The settings engine over the configs of the framework database (a fake provider here).
/// </summary>
public class SettingsTests
{
    private static Config Row(ConfigType type, ObjectType objectType, string evalTag, string key, string value, string editType = "String") =>
        new Config { ConfigId = Guid.NewGuid().ToString(), Type = type, ObjectType = objectType, EvalTag = evalTag, SettingsKey = key, SettingsValue = value, EditType = editType };

    [Fact]
    public void SettingsAreLoadedSetClearedAndAppliedToAReport()
    {
        var provider = new FakeFrameworkProvider();
        provider.Configs.Add(Row(ConfigType.Default, ObjectType.Report, "GLOBAL", "BackgroundColor", "#FFEEEEEE"));
        provider.Configs.Add(Row(ConfigType.Site, ObjectType.Report, "r-site", "BackgroundColor", "#FF000000"));
        provider.Configs.Add(Row(ConfigType.Default, ObjectType.CalculatedMember, "Currency", "FormatString", "#,0 kr"));
        var engine = new SettingsEngine(provider);
        Assert.Equal(3, engine.NumberOfSettings);
        Assert.Equal("#,0 kr", engine.CalcMemberFormatStrings["Currency"]);

        var query = new QueryDefinition();
        var amount = new CalculatedMember { ColumnType = "Currency" };
        query.CalculatedMembers.Add(amount);
        var report = new Report { ID = "r-1", Query = query };
        report.Regions.Add(new ReportRegion { Presenter = new TablePresenter() });
        report.ApplyConfigs(engine);
        Assert.Equal("#FFEEEEEE", report.BackgroundColor);
        Assert.Equal("#,0 kr", amount.FormatString);
        Assert.True(report.SettingsEngineHasBeenApplied);
        Assert.Equal(3, report.NumberOfSettingsInSettingsEngine);

        var chosen = new Report { ID = "r-site", BackgroundColor = "#FF123456" };
        chosen.ApplyConfigs(engine);
        Assert.Equal("#FF000000", chosen.BackgroundColor);

        engine.Set(12, ObjectType.TablePresenter, ConfigType.Default, "GLOBAL", "FontSize");
        Assert.True(engine.Get(ObjectType.TablePresenter, ConfigType.Default, "GLOBAL", "FontSize", out int size));
        Assert.Equal(12, size);
        engine.Set(14, ObjectType.TablePresenter, ConfigType.Default, "GLOBAL", "FontSize");
        Assert.Equal(14, engine.Get<int>(ObjectType.TablePresenter, ConfigType.Default, "GLOBAL", "FontSize"));
        engine.Clear(ObjectType.TablePresenter, ConfigType.Default, "GLOBAL", "FontSize");
        Assert.False(engine.Exists(ObjectType.TablePresenter, ConfigType.Default, "GLOBAL", "FontSize"));
        Assert.Equal(new[] { "insert FontSize=12", "update FontSize=14", "delete FontSize" }, provider.Calls);
    }
}
