/*
 * Stands in for a real ad network: it reports rewarded video as always ready and, when one is
 * played, calls the stored callback with 0 after a one-second wait, while the other overrides only
 * defer to the base class.
 */
using System;
using Base;

public class TestADS : ADS
{
    public static int ID = 892833357;

    public TestADS () : base(ID)
	{
    }
    public override void OnRegister(ADSManager adsMgr)
	{
        base.OnRegister(adsMgr);
    }
    public override void OnUnregister()
	{
        base.OnUnregister();
    }
    public override void Update () {

    }

    public override void PlayBannerAd()
	{
        base.PlayBannerAd();
    }
    public override void StopBannerAd()
	{
        base.StopBannerAd();
    }

    public override void PlayInterstitialAd()
	{
        base.PlayInterstitialAd();
    }

    public override void PlayVideoAd ()
    {
        base.PlayVideoAd();
    }
    public override bool IsRewardedVideoAdReady
    {
        get
        {
            return true;
        }
	}
	public override void PlayRewardedVideoAd(Action<int> callback = null)
	{
        base.PlayRewardedVideoAd(callback);

        // The callback field is read when the wait ends, not when the play starts.
        Utility.WaitForTime(1.0f, delegate(AsyncResult ar) {
            if (_rewardedVideoAdPlayCallback != null)
            {
                _rewardedVideoAdPlayCallback(0);
			}
		}, this);
	}
}
