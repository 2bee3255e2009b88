/*
 * Wraps the Google Mobile Ads plugin as an ADS provider that keeps a banner, an interstitial and
 * the shared rewarded-video singleton loaded. OnRegister initializes the SDK and hooks rewarded
 * events, and StartRequest issues the first loads for the kinds the manager enables. Ad callbacks
 * record a response code for each kind, and Update polls those codes: a code of 1 starts a
 * RequestCD countdown that ends in a fresh request. A rewarded play spans several calls:
 * PlayRewardedVideoAd sets a start flag, a finishing event sets an end flag, and the next Update
 * reports the result to the stored callback.
 */
using System;
using Base;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdMobADS : ADS
{
	public const string LogPrefix = "{AdMobADS}\t";
    public static int ID = 1007208844;

	string AppID = "YOUR_ADMOB_APP_ID";                                          // 应用ID
	string AdBannerID = "YOUR_ADMOB_BANNER_ID";                                  // banner广告ID
	string AdInterstitialID = "YOUR_ADMOB_INTERSTITIAL_ID";                      // interstitial广告ID
	string AdRewardedVideoID = "YOUR_ADMOB_REWARDED_VIDEO_ID";                   // rewarded video广告ID
        
    /// <summary>
    /// Both must be true for Update to deliver a rewarded result; start is set only after a
    /// successful Show, end only by the rewarded, closed or leaving-application events, and Update
    /// clears both.
    /// </summary>
    private bool _playRewardedVideoAdStart  = false;
    private bool _playRewardedVideoAdEnd    = false;

    private BannerView _bannerView;
    private InterstitialAd _interstitial;

    /// <summary>
    /// Seconds to wait before re-requesting any kind after a failure, close or stop; e.g. with 10,
    /// a banner that fails to load is requested again after about 10 seconds of Update time.
    /// </summary>
    public float RequestCD = 10;

    public bool RequestBannerOn = true;
    /// <summary>
    /// Update counts down and retries only while this is above zero, and each Request method sets
    /// it back to -1, so one retry is issued per countdown.
    /// </summary>
    private int _RequestBannerResponseCode   = -1;                              // -1 不请求 0 OK 1 fail
    private float _RequestBannerCDDeltaTime  = 3;

    public bool RequestInterstitialOn = true;
    private int _RequestInterstitialResponseCode = -1;
    private float _RequestInterstitialCDDeltaTime = 3;

    public bool RequestRewardedVideoOn = true;
    private int _RequestRewardedVideoResponseCode = -1;
    /// <summary>
    /// PlayRewardedVideoAd's not-ready branch sets the rewarded code to 1 without touching this
    /// countdown, so that retry waits for whatever remains: 3 seconds at first, or the next Update
    /// if an earlier countdown already ran out.
    /// </summary>
    private float _RequestRewardedVideoCDDeltaTime = 3;
    /// <summary>
    /// Result passed to the rewarded callback: 0 after a reward or after leaving the app, -1 if the
    /// ad closed without either.
    /// </summary>
    private int _PlayVideoResponseCode = -1;
    
    public AdMobADS() : base (ID)
	{
        
    }
	public override void OnRegister(ADSManager adsMgr)
	{
		base.OnRegister(adsMgr);
        
        MobileAds.SetiOSAppPauseOnBackground(true);
        MobileAds.Initialize(AppID);
        
        // RewardBasedVideoAd.Instance is one shared object, so these handlers stay attached until
        // OnUnregister removes the same seven; registering twice without unregistering would run
        // each handler twice.
        RewardBasedVideoAd.Instance.OnAdLoaded += OnRewardedVideoAdLoaded;
        RewardBasedVideoAd.Instance.OnAdFailedToLoad += OnRewardedVideoAdFailedToLoad;
        RewardBasedVideoAd.Instance.OnAdOpening += OnRewardedVideoOpening;
        RewardBasedVideoAd.Instance.OnAdStarted += OnRewardedVideoAdStarted;
        RewardBasedVideoAd.Instance.OnAdRewarded += OnRewardedVideoAdRewarded;
        RewardBasedVideoAd.Instance.OnAdClosed += OnRewardedVideoAdClosed;
        RewardBasedVideoAd.Instance.OnAdLeavingApplication += OnRewardedVideoAdLeavingApplication;
    }
    public override void StartRequest ()
    {
        base.StartRequest();
        // The manager's flags are copied here and also gate the retries in Update, so a kind
        // disabled at this point is neither requested nor retried.
        RequestBannerOn = _adsMgr.RequestBannerOn;
        RequestInterstitialOn = _adsMgr.RequestInterstitialOn;
        RequestRewardedVideoOn = _adsMgr.RequestRewardedVideoOn;
        if (RequestBannerOn)
        {
            RequestBannerAd(null);
        }
        if (RequestInterstitialOn)
        {
            RequestInterstitialAd(null);
        }
        if (RequestRewardedVideoOn)
        {
            RequestRewardedVideoAd (null);
        }
    }

	public override void OnUnregister()
	{
		base.OnUnregister();

        RewardBasedVideoAd.Instance.OnAdLoaded -= OnRewardedVideoAdLoaded;
        RewardBasedVideoAd.Instance.OnAdFailedToLoad -= OnRewardedVideoAdFailedToLoad;
        RewardBasedVideoAd.Instance.OnAdOpening -= OnRewardedVideoOpening;
        RewardBasedVideoAd.Instance.OnAdStarted -= OnRewardedVideoAdStarted;
        RewardBasedVideoAd.Instance.OnAdRewarded -= OnRewardedVideoAdRewarded;
        RewardBasedVideoAd.Instance.OnAdClosed -= OnRewardedVideoAdClosed;
        RewardBasedVideoAd.Instance.OnAdLeavingApplication -= OnRewardedVideoAdLeavingApplication;
        DestoryBannerAd();
        DestoryInterstitialAd();
	}

    /// <summary>
    /// Needs a loaded response code as well as a view, so after StopBannerAd or a close this stays
    /// false until a reload succeeds, even though the old view still exists.
    /// </summary>
    public override bool IsBannerAdReady
	{
        get{
			return _bannerView != null && _RequestBannerResponseCode == 0;
        }
	}

	/// <summary>
	/// Only reveals a view that has already loaded and never requests one; loaded banners stay
	/// hidden until this is called.
	/// </summary>
	public override void PlayBannerAd()
	{
		base.PlayBannerAd();

		if (IsBannerAdReady)
		{
			_bannerView.Show();
		}
		else
		{
            Debug.Log(LogPrefix + "Banner is not ready yet");
		}
	}

    public override void StopBannerAd()
    {
        base.StopBannerAd();

        if (_bannerView != null)
        {
            _bannerView.Hide();
        }
        // Marking the banner as failed makes Update destroy and rebuild it after RequestCD, so a
        // later PlayBannerAd shows a fresh banner once that reload finishes.
        _RequestBannerResponseCode  = 1;
        _RequestBannerCDDeltaTime   = RequestCD;
    }

    public override bool IsInterstitialAdReady
    {
        get{
			// Readiness comes from the SDK's own loaded state, not from
			// _RequestInterstitialResponseCode.
			return _interstitial != null && _interstitial.IsLoaded();
        }
    }

    public override void PlayInterstitialAd()
	{
		base.PlayInterstitialAd();

		if (IsInterstitialAdReady)
		{
			_interstitial.Show();
		}
		else
		{
            Debug.Log(LogPrefix + "Interstitial is not ready yet");
		}
	}

    public override bool IsRewardedVideoAdReady
    {
        get{
			return RewardBasedVideoAd.Instance.IsLoaded();
        }
    }

    public override void PlayRewardedVideoAd(Action<int> callback = null)
    {
        base.PlayRewardedVideoAd(callback);

		if (IsRewardedVideoAdReady)
		{
            // Cleared before Show so the result stays -1 unless a rewarded or leaving-application
            // event sets 0 during this play.
            _PlayVideoResponseCode      = -1;
			RewardBasedVideoAd.Instance.Show();
            _playRewardedVideoAdStart   = true;
            // Resetting end discards an end event left over from an earlier play that Update never
            // matched with a start.
            _playRewardedVideoAdEnd     = false;
		}
		else
		{
			Debug.Log(LogPrefix + "Reward based video ad is not ready yet");
            // A play that finds no loaded ad reports -1 at once through the callback and schedules
            // a reload, without waiting for Update.
            _RequestRewardedVideoResponseCode   = 1;
            _PlayVideoResponseCode              = -1;
            if (_rewardedVideoAdPlayCallback != null)
            {
                _rewardedVideoAdPlayCallback(_PlayVideoResponseCode);
            }
        }
    }

    public override void Update()
    {
        // Runs on the first Update after an end event, so the callback is invoked from the update
        // loop rather than from inside the ad event handler.
        if (_playRewardedVideoAdStart && _playRewardedVideoAdEnd)
        {
            _playRewardedVideoAdStart   = false;
            _playRewardedVideoAdEnd     = false;

            if (_rewardedVideoAdPlayCallback != null)
            {
                _rewardedVideoAdPlayCallback(_PlayVideoResponseCode);
            }

            // Set after the callback and in the same Update as the countdown check below, so the
            // rewarded reload waits a full RequestCD; e.g. with 10, the next request goes out
            // about 10 seconds after the ad ended.
            _RequestRewardedVideoResponseCode   = 1;
            _RequestRewardedVideoCDDeltaTime    = RequestCD;
        }
        

        if (RequestBannerOn && _RequestBannerResponseCode > 0)
        {
            _RequestBannerCDDeltaTime -= Time.deltaTime;
            if (_RequestBannerCDDeltaTime <= 0)
            {
                Debug.Log(LogPrefix + "CD时间到，重新请求 Banner");
                RequestBannerAd(null);
            }
        }

        if (RequestInterstitialOn && _RequestInterstitialResponseCode > 0)
        {
            _RequestInterstitialCDDeltaTime -= Time.deltaTime;
            if (_RequestInterstitialCDDeltaTime <= 0)
            {
                Debug.Log(LogPrefix + "CD时间到，重新请求 Interstitial");
                RequestInterstitialAd(null);
            }
        }

        if (RequestRewardedVideoOn && _RequestRewardedVideoResponseCode > 0)
        {
            _RequestRewardedVideoCDDeltaTime -= Time.deltaTime;
            if (_RequestRewardedVideoCDDeltaTime <= 0)
            {
                Debug.Log(LogPrefix + "CD时间到，重新请求 RewardedVideo");
                RequestRewardedVideoAd (null);
            }
        }
    }

    #region Request
    private void RequestBannerAd(Action<int> callback)
    {
        Debug.Log(LogPrefix + string.Format("[RequestBannerAd] \t{0} \t {1} \t {2}", _adsMgr.BannerPos, _adsMgr.BannerWidth, _adsMgr.BannerHeight));

        // Banner广告只支持一个实例，重建前必须先Destory之前的实例。
        DestoryBannerAd();

        // Top is also the fallback for any BannerPos value the switch does not list.
        AdPosition pos = AdPosition.Top;
        switch (_adsMgr.BannerPos)
        {
        case ADSManager.BannerAdPosition.TopCenter:
            pos = AdPosition.Top;
            break;
        case ADSManager.BannerAdPosition.BottomCenter:
            pos = AdPosition.Bottom;
            break;
        case ADSManager.BannerAdPosition.TopLeft:
            pos = AdPosition.TopLeft;
            break;
        case ADSManager.BannerAdPosition.TopRight:
            pos = AdPosition.TopRight;
            break;
        case ADSManager.BannerAdPosition.BottomLeft:
            pos = AdPosition.BottomLeft;
            break;
        case ADSManager.BannerAdPosition.BottomRight:
            pos = AdPosition.BottomRight;
            break;
        case ADSManager.BannerAdPosition.Center:
            pos = AdPosition.Center;
            break;
        }

        AdSize adSize = new AdSize(_adsMgr.BannerWidth, _adsMgr.BannerHeight);
        // Either dimension under 10 switches to SmartBanner: 0 x 0 gives a SmartBanner, while 320
        // x 50 keeps a custom 320 x 50 size.
        if (_adsMgr.BannerWidth < 10 || _adsMgr.BannerHeight < 10)
        {
            adSize = AdSize.SmartBanner;
        }

        _bannerView = new BannerView(AdBannerID, adSize, pos);

        // 注册事件
        _bannerView.OnAdLoaded += OnBannerAdLoaded;
        _bannerView.OnAdFailedToLoad += OnBannerAdFailedToLoad;
        _bannerView.OnAdOpening += OnBannerAdOpening;
        _bannerView.OnAdClosed += OnBannerAdClosed;
        _bannerView.OnAdLeavingApplication += OnBannerAdLeavingApplication;

        // LoadAd is asynchronous; the outcome arrives through OnBannerAdLoaded or
        // OnBannerAdFailedToLoad.
        _bannerView.LoadAd(this.CreateAdRequest());

        // Set to -1 after starting the load so Update stops retrying until a load event reports
        // back.
        _RequestBannerResponseCode = -1;
    }

    private void RequestInterstitialAd(Action<int> callback)
    {
        Debug.Log(LogPrefix + "[RequestInterstitialAd]");

        // If the previous Interstitial still exists, cleanup.
        DestoryInterstitialAd();

        _interstitial = new InterstitialAd(AdInterstitialID);

        _interstitial.OnAdLoaded += OnInterstitialAdLoaded;
        _interstitial.OnAdFailedToLoad += OnInterstitialAdFailedToLoad;
        _interstitial.OnAdOpening += OnInterstitialAdOpening;
        _interstitial.OnAdClosed += OnInterstitialAdClosed;
        _interstitial.OnAdLeavingApplication += OnInterstitialAdLeavingApplication;
        _interstitial.LoadAd(this.CreateAdRequest());
        _RequestInterstitialResponseCode  = -1;
    }


    /// <summary>
    /// The rewarded ad is the shared singleton whose handlers were attached in OnRegister, so a
    /// request only loads it again with the rewarded unit ID and needs no teardown.
    /// </summary>
    private void RequestRewardedVideoAd (Action<int> callback)
    {
        Debug.Log(LogPrefix + "[RequestRewardedVideoAd]");
        RewardBasedVideoAd.Instance.LoadAd(this.CreateAdRequest(), AdRewardedVideoID);
        _RequestRewardedVideoResponseCode = -1;
    }
    #endregion
    
    /// <summary>
    /// Every request carries the max_ad_content_rating extra set to G, asking for general-audience
    /// ads only.
    /// </summary>
    private AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder()
                .AddExtra("max_ad_content_rating", "G")
                .Build();
    }
    
    // Banner广告只支持一个实例，重建前必须先Destory之前的实例。
    private void DestoryBannerAd()
    {
        if (_bannerView != null)
        {
            _bannerView.OnAdLoaded -= OnBannerAdLoaded;
            _bannerView.OnAdFailedToLoad -= OnBannerAdFailedToLoad;
            _bannerView.OnAdOpening -= OnBannerAdOpening;
            _bannerView.OnAdClosed -= OnBannerAdClosed;
            _bannerView.OnAdLeavingApplication -= OnBannerAdLeavingApplication;
            _bannerView.Destroy();

            _bannerView = null;
        }
    }

    /// <summary>
    /// Destroys the interstitial, detaches this object's handlers and nulls the field, so
    /// IsInterstitialAdReady reports false until the next request.
    /// </summary>
    private void DestoryInterstitialAd()
    {
        if (_interstitial != null)
        {
            _interstitial.Destroy();
            _interstitial.OnAdLoaded -= OnInterstitialAdLoaded;
            _interstitial.OnAdFailedToLoad -= OnInterstitialAdFailedToLoad;
            _interstitial.OnAdOpening -= OnInterstitialAdOpening;
            _interstitial.OnAdClosed -= OnInterstitialAdClosed;
            _interstitial.OnAdLeavingApplication -= OnInterstitialAdLeavingApplication;

            _interstitial = null;
        }
    }

	#region 事件处理
	private void OnBannerAdLoaded(object sender, EventArgs args)
    {
		Debug.Log(LogPrefix + "[OnBannerAdLoaded]");
        _RequestBannerResponseCode = 0;

        // 默认隐藏banner，须用户手动调用PlayBannerAd()播放
        if (_bannerView != null)
        {
            _bannerView.Hide();
        }
    }

    private void OnBannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log(LogPrefix + "[OnBannerAdFailedToLoad]  " + args.Message);
        // Failure and close both set 1 and restart the countdown, so the banner is rebuilt after
        // RequestCD either way.
        _RequestBannerResponseCode = 1;
        _RequestBannerCDDeltaTime   = RequestCD;
    }

    private void OnBannerAdOpening(object sender, EventArgs args)
    {
        Debug.Log(LogPrefix + "[OnBannerAdOpening]");
    }

    private void OnBannerAdClosed(object sender, EventArgs args)
    {
        Debug.Log(LogPrefix + "[OnBannerAdClosed]");
        _RequestBannerResponseCode          = 1;
        _RequestBannerCDDeltaTime   = RequestCD;
    }

    private void OnBannerAdLeavingApplication(object sender, EventArgs args)
    {
        Debug.Log(LogPrefix + "[OnBannerAdLeavingApplication]");
    }

    private void OnInterstitialAdLoaded(object sender, EventArgs args)
    {
        Debug.Log(LogPrefix + "[OnInterstitialAdLoaded]");
        _RequestInterstitialResponseCode = 0;
    }

    private void OnInterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log(LogPrefix + "[OnInterstitialAdFailedToLoad]  " + args.Message);
        _RequestInterstitialResponseCode    = 1;
        _RequestInterstitialCDDeltaTime     = RequestCD;
    }

    private void OnInterstitialAdOpening(object sender, EventArgs args)
    {
        Debug.Log(LogPrefix + "[OnInterstitialAdOpening]");
    }

    private void OnInterstitialAdClosed(object sender, EventArgs args)
    {
        Debug.Log(LogPrefix + "[OnInterstitialAdClosed]");
        _RequestInterstitialResponseCode    = 1;
        _RequestInterstitialCDDeltaTime     = RequestCD;
    }

    private void OnInterstitialAdLeavingApplication(object sender, EventArgs args)
    {
        Debug.Log(LogPrefix + "[OnInterstitialAdLeavingApplication]");
    }

    private void OnRewardedVideoAdLoaded(object sender, EventArgs args)
    {
        Debug.Log(LogPrefix + "[OnRewardedVideoAdLoaded] \t" + args.ToString());
        _RequestRewardedVideoResponseCode = 0;
    }

    private void OnRewardedVideoAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log(LogPrefix + "[OnRewardedVideoAdFailedToLoad] \t" + args.Message);
        _RequestRewardedVideoResponseCode   = 1;
        _RequestRewardedVideoCDDeltaTime    = RequestCD;
    }

    private void OnRewardedVideoOpening(object sender, EventArgs args)
    {
        Debug.Log(LogPrefix + "[OnRewardedVideoOpening] \t" + args.ToString());
    }

    private void OnRewardedVideoAdStarted(object sender, EventArgs args)
    {                                                  
        Debug.Log(LogPrefix + "[OnRewardedVideoAdStarted] \t" + args.ToString());
    }

    private void OnRewardedVideoAdRewarded(object sender, EventArgs args)
    {
        Debug.Log(LogPrefix + "[OnRewardedVideoAdRewarded] \t" + args.ToString());
        // Only the rewarded and leaving-application events set a 0 result; the closed event leaves
        // it as is, so a close after a reward still reports 0.
        _PlayVideoResponseCode  = 0;
        _RequestRewardedVideoResponseCode = 1;

        _playRewardedVideoAdEnd = true;
    }

    private void OnRewardedVideoAdClosed(object sender, EventArgs args)
    {
        Debug.Log(LogPrefix + "[OnRewardedVideoAdClosed] \t" + args.ToString());
        _RequestRewardedVideoResponseCode = 1;

        // If this arrives after Update has already reported a reward, the start flag is clear, so
        // no second callback is made, and the next play resets the leftover end flag.
        _playRewardedVideoAdEnd = true;
    }

    private void OnRewardedVideoAdLeavingApplication(object sender, EventArgs args)
    {
        Debug.Log(LogPrefix + "[OnRewardedVideoAdLeavingApplication] \t" + args.ToString());
        _PlayVideoResponseCode  = 0;
        _RequestRewardedVideoResponseCode = 1;

        _playRewardedVideoAdEnd = true;
    }
	#endregion
}
