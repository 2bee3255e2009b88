using System;
using System.Collections.Generic;
using Base;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class IncomeTests
{
    private static void Frames(int count, Action update)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerLoop.Frame(World.FrameTime);
            update();
        }
    }

    // Job 18: after the start the registered test and Unity ads answer a rewarded video with 0, the test ad only after its 1 s timer.
    [Fact]
    public void StartedGameAnswersRewardedVideos()
    {
        World.Reset();
        World.Startup(false);
        World.Frames(10);
        List<int> testCodes = new List<int>();
        List<int> unityCodes = new List<int>();
        Assert.True(Core.ADSMgr.IsRewardedVideoAdReady(TestADS.ID));
        Assert.True(Core.ADSMgr.IsRewardedVideoAdReady(UnityADS.ID));
        Assert.True(Core.ADSMgr.IsVideoAdReady(UnityADS.ID));

        Core.ADSMgr.PlayRewardedVideoAd(TestADS.ID, testCodes.Add);
        Core.ADSMgr.PlayRewardedVideoAd(UnityADS.ID, unityCodes.Add);
        Assert.Equal(new[] { 0 }, unityCodes);
        World.Frames(25);
        Assert.Empty(testCodes);
        World.Frames(6);
        Assert.Equal(new[] { 0 }, testCodes);
    }

    // Job 18: AdMob answers 0 once the shown rewarded video closes and is requested again after RequestCD; a stopped banner
    // and a shown interstitial come back the same way; a video asked for while not ready answers -1 at once.
    [Fact]
    public void AdMobAnswersAndRequestsAgainAfterItsCooldown()
    {
        World.Reset();
        ADSManager ads = new ADSManager();
        AdMobADS admob = new AdMobADS();
        admob.RequestCD = 1;
        ads.RegisterADS(admob);
        ads.StartRequest();
        Frames(1, ads.Update);
        Assert.True(ads.IsBannerAdReady(AdMobADS.ID) && ads.IsInterstitialAdReady(AdMobADS.ID) && ads.IsRewardedVideoAdReady(AdMobADS.ID));

        List<int> codes = new List<int>();
        ads.PlayRewardedVideoAd(AdMobADS.ID, codes.Add);
        ads.PlayInterstitialAd(AdMobADS.ID);
        ads.PlayBannerAd(AdMobADS.ID);
        ads.StopBannerAd(AdMobADS.ID);
        Assert.Empty(codes);
        Frames(1, ads.Update);
        Assert.Equal(new[] { 0 }, codes);
        Assert.False(ads.IsBannerAdReady(AdMobADS.ID) || ads.IsInterstitialAdReady(AdMobADS.ID) || ads.IsRewardedVideoAdReady(AdMobADS.ID));

        ads.PlayRewardedVideoAd(AdMobADS.ID, codes.Add);
        Assert.Equal(new[] { 0, -1 }, codes);
        Frames(26, ads.Update);
        Assert.False(ads.IsRewardedVideoAdReady(AdMobADS.ID));
        Frames(6, ads.Update);
        Assert.True(ads.IsBannerAdReady(AdMobADS.ID) && ads.IsInterstitialAdReady(AdMobADS.ID) && ads.IsRewardedVideoAdReady(AdMobADS.ID));
    }

    // Job 18 (mend): AdMob requests no banner and no interstitial when the manager's flags (App's choice) say so.
    [Fact]
    public void AdMobTakesTheManagersRequestFlags()
    {
        World.Reset();
        ADSManager ads = new ADSManager { RequestBannerOn = false, RequestInterstitialOn = false };
        ads.RegisterADS(new AdMobADS());
        ads.StartRequest();
        Frames(1, ads.Update);
        Assert.False(ads.IsBannerAdReady(AdMobADS.ID) || ads.IsInterstitialAdReady(AdMobADS.ID));
        Assert.True(ads.IsRewardedVideoAdReady(AdMobADS.ID));
    }

    // Jobs 18 and 19: the AdMob, Unity Ads and IAP test screens run without error and the ads Test_AdMob registers (over a never-ready one) become ready.
    [Fact]
    public void TestScreensRunAndTheirAdsBecomeReady()
    {
        World.Reset();
        Core.ADSMgr.RegisterADS(new ADS(AdMobADS.ID));
        GameObject screens = new GameObject("Screens");
        screens.AddComponent<Test_AdMob>();
        screens.AddComponent<Test_UnityAds>();
        screens.AddComponent<Test_IAP>();
        string log = World.Log(() => World.Frames(3));

        Assert.DoesNotContain("Error: ", log);
        Assert.True(Core.ADSMgr.IsBannerAdReady(AdMobADS.ID) && Core.ADSMgr.IsInterstitialAdReady(AdMobADS.ID) && Core.ADSMgr.IsRewardedVideoAdReady(AdMobADS.ID));
        Assert.True(Core.ADSMgr.IsVideoAdReady(UnityADS.ID));
    }

    // Job 19: Unity IAP knows only the registered products, answers unpaid (1) unless the purchase was approved,
    // restores with 0 off Apple and 2 when Apple's restore fails.
    [Fact]
    public void UnityIAPPaysOnlyApprovedPurchasesOfItsProducts()
    {
        World.Reset();
        UnityIAP iap = new UnityIAP();
        new IAPManager().RegisterIAP(iap, new List<string> { "coins", "no_ads" }, new List<int> { 0, 1 });
        List<string> answers = new List<string>();
        Action<int, string> answer = (code, sku) => answers.Add(code + " " + sku);

        UnityPurchasing.ApproveNextPurchase();
        iap.Purchase("gems", answer);
        iap.Purchase("no_ads", answer);
        iap.Purchase("coins", answer);
        Assert.Equal(new[] { "1 gems", "0 no_ads", "1 coins" }, answers);

        List<int> restores = new List<int>();
        iap.Restore(restores.Add);
        Application.platform = RuntimePlatform.IPhonePlayer;
        try
        {
            iap.Restore(restores.Add);
        }
        finally
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
        }
        Assert.Equal(new[] { 0, 2 }, restores);
    }
}
