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

    // After the start the registered test and Unity ads answer a rewarded video with 0, the test ad only after its 1 s timer.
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

    // AdMob answers 0 once the shown rewarded video closes and is requested again after RequestCD; a stopped banner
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

    // AdMob requests no banner and no interstitial when the manager's flags (App's choice) say so.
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

    // Test_AdMob's screen (its ads registered over a never-ready one) turns the three requests off, plays and
    // stops the banner, plays the interstitial and the rewarded video; none is requested again until the requests are
    // back on.
    [Fact]
    public void AdMobScreenTogglesRequestsAndPlaysReadyAds()
    {
        World.Reset();
        Core.ADSMgr.RegisterADS(new ADS(AdMobADS.ID));
        new GameObject("Screen").AddComponent<Test_AdMob>();
        World.Frames(2);
        float[] rows = { 400, 500, 600 };

        string log = World.Log(() =>
        {
            foreach (float y in rows)
            {
                World.Click(600, y);
            }
            World.Click(1000, 400);
            World.Click(1300, 400);
            World.Click(1000, 500);
            World.Click(1000, 600);
            World.Frames(310);
        });
        Assert.Contains("[BannerView] shown", log);
        Assert.Contains("[OnInterstitialAdOpening]", log);
        Assert.Contains("{AdMobADS}\tPlayRewardedVideoAd Return : 0", log);
        Assert.False(Core.ADSMgr.IsBannerAdReady(AdMobADS.ID) || Core.ADSMgr.IsInterstitialAdReady(AdMobADS.ID) || Core.ADSMgr.IsRewardedVideoAdReady(AdMobADS.ID));

        foreach (float y in rows)
        {
            World.Click(600, y);
        }
        World.Frames(310);
        Assert.True(Core.ADSMgr.IsBannerAdReady(AdMobADS.ID) && Core.ADSMgr.IsInterstitialAdReady(AdMobADS.ID) && Core.ADSMgr.IsRewardedVideoAdReady(AdMobADS.ID));
    }

    // Test_UnityAds' screen plays the video and the rewarded video once ready; the rewarded one logs its answer.
    [Fact]
    public void UnityAdsScreenPlaysTheVideos()
    {
        World.Reset();
        new GameObject("Screen").AddComponent<Test_UnityAds>();
        World.Frames(2);

        string log = World.Log(() =>
        {
            World.Click(900, 450);
            World.Click(900, 630);
        });

        Assert.Contains("[Advertisement] shown video", log);
        Assert.Contains("{UnityADS}\tPlayRewardedVideoAd Return : 0", log);
    }

    // Test_IAP's screen loads the IAP test level, which is missing, and its MainMenu button goes back.
    [Fact]
    public void IAPScreenOpensTheTestLevelAndGoesBack()
    {
        World.Reset();
        new GameObject("Screen").AddComponent<Test_IAP>();
        World.Frames(1);

        string log = World.Log(() =>
        {
            World.Click(900, 500);
            World.Click(1500, 1000);
            World.Click(900, 500);
        });

        Assert.Equal(3, log.Split("' couldn't be loaded").Length - 1);
        Assert.Contains("Scene 'Test_OpenIAP'", log);
        Assert.Contains("Scene 'Clearup'", log);
    }

    // Unity IAP knows only the registered products, answers unpaid (1) unless the purchase was approved,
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
