/*
 * Adapts Unity Ads to the ADS provider interface: the SDK is initialized with the game ID on
 * registration, and the video or rewardedVideo placement is shown only when the SDK reports it
 * ready. Show results come back through a ShowOptions result callback and are turned into integer
 * codes for the callback held by the base class.
 */
using System;
using Base;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityADS : ADS
{
    public static int ID = 1008635451;
	public const string LogPrefix = "{UnityADS}\t";

    string AppID = "YOUR_UNITY_ADS_GAME_ID";                                // 应用ID

    private const string AdVideoID = "video";                    // video广告ID
    private const string AdRewardedVideoID = "rewardedVideo";    // rewarded video广告ID

    public UnityADS () : base(ID)
	{
    }

	public override void OnRegister(ADSManager adsMgr)
	{
		base.OnRegister(adsMgr);
        
        // The second argument is the Unity Ads test-mode flag, so live ads are requested.
        Advertisement.Initialize(AppID, false);
    }
    public override void OnUnregister()
	{
		base.OnUnregister();
	}

    #region Video
    public override bool IsVideoAdReady
    {
        get
        {
            return Advertisement.IsReady(AdVideoID);
        }
    }

    public override void PlayVideoAd()
	{
		base.PlayVideoAd();

        // Check if UnityAds ready before calling Show method:
		if (IsVideoAdReady)
		{
			ShowOptions options = new ShowOptions ();
			options.resultCallback = HandlePlayVideoResult;
			Advertisement.Show(AdVideoID);
		}
		else
		{
			Debug.Log(LogPrefix + "Ads not ready for default zone");
		}
	}

    public override bool IsRewardedVideoAdReady
    {
        get
        {
            return Advertisement.IsReady(AdRewardedVideoID);
        }
    }

    public override void PlayRewardedVideoAd(Action<int> callback = null)
    {
        base.PlayRewardedVideoAd(callback);

        if (IsRewardedVideoAdReady)
        {
            ShowOptions options         = new ShowOptions();
            options.resultCallback      = HandlePlayRewardedVideoResult;
            Advertisement.Show(AdRewardedVideoID, options);
        }
        else
        {
			// When the placement is not ready this only logs, and the stored callback is not
			// called for this attempt.
			Debug.Log(LogPrefix + string.Format("Ads not ready for zone '{0}'", AdRewardedVideoID));
		}
    }
    #endregion
    public override void Update () {

    }

    #region UnityAd
    void HandlePlayVideoResult (ShowResult result)
    {
        // Maps Finished to 0, Failed to 1 and Skipped to 2; any other result keeps the initial 0.
        int code = 0;
        switch (result)
        {
            case ShowResult.Skipped:
                code = 2;
                break;
            case ShowResult.Failed:
                code = 1;
                break;
            case ShowResult.Finished:
                code = 0;
                break;
        }

        if (_rewardedVideoAdPlayCallback != null)
        {
            _rewardedVideoAdPlayCallback(code);
        }
    }

    /// <summary>
    /// Reports the mapped code (Finished 0, Failed 1, Skipped 2) to the rewarded callback stored by
    /// the base class, so a skipped ad yields 2.
    /// </summary>
    void HandlePlayRewardedVideoResult (ShowResult result)
    {
        int code = 0;
        switch (result)
        {
            case ShowResult.Skipped:
                code = 2;
                break;
            case ShowResult.Failed:
                code = 1;
                break;
            case ShowResult.Finished:
                code = 0;
                break;
        }

        if (_rewardedVideoAdPlayCallback != null)
        {
            _rewardedVideoAdPlayCallback(code);
        }
    }
    #endregion
}
