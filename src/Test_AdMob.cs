/*
 * Manual test screen for the AdMob provider. Start creates an AdMobADS, registers it with
 * Core.ADSMgr and starts requesting, and Update pumps the manager every frame. OnGUI draws three
 * rows for banner, interstitial and rewarded video. Each row has a toggle bound to the provider's
 * request flag, plus play controls once that ad is ready or a waiting label until then.
 */
using UnityEngine;
using Base;

/// <summary>
/// test admob ad
/// 
/// BannerAd           : 横幅广告
/// InterstitialAd     : 插页广告
/// RewardBasedVideoAd : 激励视频广告
/// 
/// </summary>
public class Test_AdMob : MonoBehaviour
{
    private int buttonWidth = 360;
    private int buttonHeight = 80;
    private AdMobADS _admobADS;

    private void Start()
    {
        _admobADS = new AdMobADS();
        Core.ADSMgr.RegisterADS(_admobADS);
        Core.ADSMgr.StartRequest();
    }

    private void Update()
    {
        Core.ADSMgr.Update();
    }

    void OnGUI()
    {
        // These values centre a button-sized rect. On a 1920x1080 screen center_x is (1920-360)/2
        // = 780 and center_y is (1080-80)/2 = 500.
        int center_x = (Screen.width - buttonWidth) / 2;
        int center_y = (Screen.height - buttonHeight) / 2;
        //----------------------------------------------
        int request_banner_y = (int)(center_y - buttonHeight * 1.5f - 15);
        // Toggles start 0.6 button widths (216 px) left of center_x.
        bool requestBannerChanged = GUI.Toggle(new Rect(center_x - buttonWidth * 0.6f, request_banner_y, buttonWidth, buttonHeight),
                                    _admobADS.RequestBannerOn, "RequestBannerOn");
        // The flag's setter is called only when the toggle returns a value different from the
        // current flag.
        if (requestBannerChanged != _admobADS.RequestBannerOn)
        {
            _admobADS.RequestBannerOn = requestBannerChanged;
        }

        if (Core.ADSMgr.IsBannerAdReady(AdMobADS.ID))
        {
            if (GUI.Button(new Rect(center_x, request_banner_y, buttonWidth, buttonHeight), "PlayBannerAd"))
            {
                Core.ADSMgr.PlayBannerAd(AdMobADS.ID);
            }
            // StopBannerAd sits one button width plus 30 px to the right of PlayBannerAd.
            if (GUI.Button(new Rect(center_x + buttonWidth + 30, request_banner_y, buttonWidth, buttonHeight), "StopBannerAd"))
            {
                Core.ADSMgr.StopBannerAd(AdMobADS.ID);
            }
        }
        else
        {
            GUI.Label(new Rect(center_x, request_banner_y, buttonWidth, buttonHeight),
                                    "Request BannerAd ...");
        }
        //---------------------------------------------------
        int request_interstitial_y = (int)(center_y - buttonHeight * 0.5f);
        bool requestInterstitialChanged = GUI.Toggle(new Rect(center_x - buttonWidth * 0.6f, request_interstitial_y, buttonWidth, buttonHeight),
                                    _admobADS.RequestInterstitialOn, "RequestInterstitialOn");
        if (requestInterstitialChanged != _admobADS.RequestInterstitialOn)
        {
            _admobADS.RequestInterstitialOn = requestInterstitialChanged;
        }

        if (Core.ADSMgr.IsInterstitialAdReady(AdMobADS.ID))
        {
            if (GUI.Button(new Rect(center_x, request_interstitial_y, buttonWidth, buttonHeight), "PlayInterstitialAd"))
            {
                Core.ADSMgr.PlayInterstitialAd(AdMobADS.ID);
            }
        }
        else
        {
            GUI.Label(new Rect(center_x, request_interstitial_y, buttonWidth, buttonHeight),
                                    "Request InterstitialAd ...");
        }
        //------------------------------------------------------
        int request_rewardvideo_y = (int)(center_y + buttonHeight * 0.5f + 15);
        bool requestRewardVideoChanged = GUI.Toggle(new Rect(center_x - buttonWidth * 0.6f, request_rewardvideo_y, buttonWidth, buttonHeight),
                                    _admobADS.RequestRewardedVideoOn, "RequestRewardedVideoOn");
        if (requestRewardVideoChanged != _admobADS.RequestRewardedVideoOn)
        {
            _admobADS.RequestRewardedVideoOn = requestRewardVideoChanged;
        }

        if (Core.ADSMgr.IsRewardedVideoAdReady(AdMobADS.ID))
        {
            if (GUI.Button(new Rect(center_x, request_rewardvideo_y, buttonWidth, buttonHeight), "PlayRewardedVideoAd"))
            {
                // The callback only logs the integer result it is handed.
                Core.ADSMgr.PlayRewardedVideoAd(AdMobADS.ID, (int result) =>
                {
                    Debug.Log(AdMobADS.LogPrefix + "PlayRewardedVideoAd Return : " + result);
                });
            }
        }
        else
        {
            GUI.Label(new Rect(center_x, request_rewardvideo_y, buttonWidth, buttonHeight),
                                    "Request RewardedVideo ...");
        }

    }
}
