/*
 * One theory starts the game on the C# path and on the Lua path. It checks that ten frames reach
 * the menu, save a new archive holding one car, get both AdMob ads ready and set the default
 * resolution.
 */
using Base;
using UnityEngine;
using Xunit;

public class StartTests
{
    // Jobs 1 and 2: Startup → Core → (Main.lua →) Main → App → configs, models, archive, ads → MenuState.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void StartReachesTheMenuWithANewArchiveAndAdsRequested(bool executeLua)
    {
        World.Reset();
        GameObject startup = World.Startup(executeLua);

        World.Frames(10);

        Assert.NotNull(startup.GetComponent<Main>());
        Assert.Equal(MenuState.ID, Game.App.CurStateId);
        PlayerArchive saved = Utility.LoadData<PlayerArchive>("PlayerData");
        Assert.Equal(CarCfg.GetAssetIDs()[0], saved.CurrentCarAssetID);
        Assert.Single(saved.CarArchiveStrings);
        Assert.True(Core.ADSMgr.IsBannerAdReady(AdMobADS.ID));
        Assert.True(Core.ADSMgr.IsRewardedVideoAdReady(AdMobADS.ID));
        // 1920 / 1080 is about 1.778, and the assertion compares it to three decimal places.
        Assert.Equal(1920f / 1080f, LocalData.Resolution.QualityDefault.Ratio, 3);
    }
}
