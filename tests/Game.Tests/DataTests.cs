using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Base;
using UnityEngine;
using Xunit;

public class DataTests
{
    private static PlayerData Player()
    {
        return (PlayerData)Framework.Model.GetData(PlayerData.ID);
    }

    // Free pays nothing, enough currency pays, too little with no SKU to buy fails; too little with a SKU buys it
    // through the test store, which answers after a second.
    [Fact]
    public void PayChecksTheCurrencyThenTheStore()
    {
        World.Reset();
        World.StartMenu();
        Player().Archive.CurrencyCopper = 300;
        List<string> results = new List<string>();
        System.Action<bool, int, int> done = (ok, type, count) => results.Add(ok + " " + type + " " + count);

        Game.App.Pay((int)PlayerArchive.CurrencyType.Free, 10, done);
        Assert.Empty(results);
        Game.App.Pay((int)PlayerArchive.CurrencyType.Copper, 300, done);
        Assert.Equal(new[] { "True 0 300" }, results);
        Game.App.Pay((int)PlayerArchive.CurrencyType.ADS, 1, done);
        Assert.Equal("False 3 1", results[1]);
        Game.App.Pay((int)PlayerArchive.CurrencyType.Copper, 5000, done);
        World.Frames(29);
        Assert.Equal(2, results.Count);
        World.Frames(2);
        Assert.Equal("True 0 5000", results[2]);
    }

    // The archive saved by RefreshCar is what the next start loads instead of making a new one.
    [Fact]
    public void NextStartLoadsTheSavedArchive()
    {
        World.Reset();
        World.StartMenu();
        PlayerData playerData = Player();
        playerData.Archive.CurrencyGold = 7;
        playerData.RefreshCar(new CarArchive { AssetID = 2, PaintColorIndex = 1, PaintColorHads = { 1, 1, 0 } });

        PlayerLoop.Clear();
        Game.App = new App();
        World.StartMenu();

        Assert.Equal(7, Player().Archive.CurrencyGold);
        Assert.Equal(2, Player().Archive.CarArchiveStrings.Count);
        CarArchive current = ((CarData)Framework.Model.GetData(CarData.ID)).Archive;
        Assert.Equal(2, current.AssetID);
        Assert.Equal(1, current.PaintColorIndex);
        Assert.Equal(new[] { 1, 1, 0 }, current.PaintColorHads);
        Assert.Equal(1, ((MenuState)Game.App.GetState(MenuState.ID)).CarIndex);
    }

    // Texts per language, unknown id empty, and ChangeLanguage saves the language in the local archive.
    [Fact]
    public void ChangeLanguageSwitchesTextsAndSavesTheChoice()
    {
        World.Reset();
        World.StartMenu();

        Assert.Equal("Ready, set, go!", LocalizationCfg.GetContent(1005));
        LocalizationCfg.ChangeLanguage(LocalizationCfg.Key.Traditional_Chinese);
        string text = LocalizationCfg.GetContent(1002);
        LocalizationCfg.Key saved = App.LoadArchive<LocalArchive>("LocalData").Language;
        LocalizationCfg.ChangeLanguage(LocalizationCfg.Key.English);

        Assert.Equal("車庫", text);
        Assert.Equal(LocalizationCfg.Key.Traditional_Chinese, saved);
        Assert.Equal(string.Empty, LocalizationCfg.GetContent(0));
    }

    // The car table parses into the player's setting (levels clamped, custom colour over the preset colour);
    // unknown ids give an empty table and no setting; NPCs get the traffic values.
    [Fact]
    public void CarSettingsComeFromTheArchiveAndTheTable()
    {
        World.Reset();
        CarCfg.Init();
        CarSetting preset = CarCfg.GetPlayerCarSetting(new CarArchive { AssetID = 2, PaintColorIndex = 1, PowerIndex = 9, TopSpeedIndex = 2 });
        CarSetting custom = CarCfg.GetPlayerCarSetting(new CarArchive { AssetID = 2, PaintColorIndex = 1, PaintColor_b = 0.5f });
        CarSetting npc = CarCfg.GetNPCCarSetting("Car_3");

        Assert.Equal(new List<int> { 1, 2, 3 }, CarCfg.GetAssetIDs());
        Assert.Equal("A light, quick starter car", CarCfg.GetCfg(1)[(int)CarCfg.Key.Desc]);
        Assert.Equal(4, ((List<Color>)CarCfg.GetCfg(1)[(int)CarCfg.Key.PaintColor]).Count);
        Assert.Empty(CarCfg.GetCfg(99));
        Assert.Equal("Car/Car_2", preset.AssetName);
        Assert.True(preset.IsPlayer);
        Assert.Equal(new Color(30 / 255f, 160 / 255f, 60 / 255f, 1f), preset.PaintColor);
        Assert.Equal(540f, preset.Attribute.Power);
        Assert.Equal(52f, preset.Attribute.TopSpeed);
        Assert.Equal(6000f, preset.Attribute.Brake);
        Assert.Equal(new Color(0, 0, 0.5f, 1f), custom.PaintColor);
        Assert.Null(CarCfg.GetPlayerCarSetting(new CarArchive { AssetID = 99 }));
        Assert.Equal("Car/Car_3", npc.AssetName);
        Assert.False(npc.IsPlayer);
        Assert.Equal(Setting.NPCSpeedMax, npc.Attribute.TopSpeed);
        Assert.Equal(Setting.NPCSpeedMin, npc.SpeedMin);
    }

    // A decimal top speed in the table (here the copy cached under persistentDataPath) reads the same under a
    // locale with a decimal comma.
    [Fact]
    public void DecimalTopSpeedsReadTheSameInAnyLocale()
    {
        World.Reset();
        string cache = Application.persistentDataPath + "/Script/Config/Car.csv";
        Directory.CreateDirectory(Path.GetDirectoryName(cache));
        File.WriteAllText(cache, File.ReadAllText(Utility.AppDataScriptUrl + "Config/Car.csv").Replace("30|34|38|42", "30.5|34|38|42"));
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            CarCfg.Init();
            Assert.Equal(30.5f, CarCfg.GetPlayerCarSetting(new CarArchive { AssetID = 1 }).Attribute.TopSpeed);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
            File.Delete(cache);
            CarCfg.Init();
        }
    }

    // The rating scales up to 5.0 (last car, highest levels, or a saved level past them); an unknown car rates 1.0.
    [Theory]
    [InlineData(3, 3, 5f)]
    [InlineData(3, 9, 5f)]
    [InlineData(99, 0, 1f)]
    public void CarRatingStaysBetweenOneAndFive(int assetID, int level, float rating)
    {
        World.Reset();
        CarCfg.Init();

        CarArchive archive = new CarArchive { AssetID = assetID, PowerIndex = level, TopSpeedIndex = level, BrakeIndex = level };

        Assert.Equal(rating, CarCfg.GetRating(archive), 4);
    }

    // Daily rewards by id, and the store's SKU and quantity columns as Startup reads them, with the SKU that covers a count.
    [Fact]
    public void DailyRewardAndStoreTablesAnswerByIdAndCount()
    {
        World.Reset();
        DailyRewardCfg.Init();
        StoreCfg.Init();

        Assert.Equal(new List<int> { 1, 2, 3, 4, 5, 6, 7 }, DailyRewardCfg.GetIDs());
        IDictionary<int, object> reward = DailyRewardCfg.GetCfg(7);
        Assert.Equal(2, reward[(int)DailyRewardCfg.Key.RewardType]);
        Assert.Equal(10, reward[(int)DailyRewardCfg.Key.RewardCount]);
        Assert.Empty(DailyRewardCfg.GetCfg(8));
        IDictionary<int, object> store = StoreCfg.GetCfg(StoreCfg.GetIDs()[3]);
        Assert.Equal("com.car.silver.large", store[4]);
        Assert.Equal(600, store[5]);
        Assert.Equal("com.car.silver.small", StoreCfg.GetSkuIDWithStoreCount(1, 100, out int need));
        Assert.Equal(199, need);
        Assert.Equal("com.car.silver.large", StoreCfg.GetSkuIDWithStoreCount(1, 101, out need));
        Assert.Equal(string.Empty, StoreCfg.GetSkuIDWithStoreCount(2, 301, out need));
        Assert.Equal(0, need);
    }
}
