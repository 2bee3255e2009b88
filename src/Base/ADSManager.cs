using System;
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Keeps the registered ads and forwards each call to the ads with the given id.
    /// </summary>
    public class ADSManager
    {
        public enum BannerAdPosition
        {
            TopCenter,
            BottomCenter,
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight,
            Center
        }

        public BannerAdPosition BannerPos;
        public int BannerWidth;
        public int BannerHeight;

        // Read by the ads when they start requesting.
        public bool RequestBannerOn = true;
        public bool RequestInterstitialOn = true;
        public bool RequestRewardedVideoOn = true;

        private List<ADS> _ads = new List<ADS>();

        public void RegisterADS(ADS ads)
        {
            _ads.Add(ads);
            ads.OnRegister(this);
        }

        public void StartRequest()
        {
            for (int i = 0; i < _ads.Count; i++)
            {
                _ads[i].StartRequest();
            }
        }

        public void Update()
        {
            for (int i = 0; i < _ads.Count; i++)
            {
                _ads[i].Update();
            }
        }

        public bool IsBannerAdReady(int adsID)
        {
            return _ads.Exists(a => a.Id == adsID && a.IsBannerAdReady);
        }

        public void PlayBannerAd(int adsID)
        {
            ForEach(adsID, a => a.PlayBannerAd());
        }

        public void StopBannerAd(int adsID)
        {
            ForEach(adsID, a => a.StopBannerAd());
        }

        public bool IsInterstitialAdReady(int adsID)
        {
            return _ads.Exists(a => a.Id == adsID && a.IsInterstitialAdReady);
        }

        public void PlayInterstitialAd(int adsID)
        {
            ForEach(adsID, a => a.PlayInterstitialAd());
        }

        public bool IsVideoAdReady(int adsID)
        {
            return _ads.Exists(a => a.Id == adsID && a.IsVideoAdReady);
        }

        public void PlayVideoAd(int adsID)
        {
            ForEach(adsID, a => a.PlayVideoAd());
        }

        public bool IsRewardedVideoAdReady(int adsID)
        {
            return _ads.Exists(a => a.Id == adsID && a.IsRewardedVideoAdReady);
        }

        public void PlayRewardedVideoAd(int adsID, Action<int> callback)
        {
            ForEach(adsID, a => a.PlayRewardedVideoAd(callback));
        }

        private void ForEach(int adsID, Action<ADS> action)
        {
            List<ADS> ads = _ads.FindAll(a => a.Id == adsID);
            for (int i = 0; i < ads.Count; i++)
            {
                action(ads[i]);
            }
        }
    }

    /// <summary>
    /// Base of one ad network. Every hook is empty and nothing is ready, so a subclass overrides
    /// what it supports.
    /// </summary>
    public class ADS
    {
        protected int _id;
        public int Id
        {
            get { return _id; }
        }

        protected ADSManager _adsMgr;
        /// <summary>
        /// Result code: 0 ok, 1 failed, 2 skipped, -1 not ready.
        /// </summary>
        protected Action<int> _rewardedVideoAdPlayCallback;

        public ADS(int id)
        {
            _id = id;
        }

        public virtual void OnRegister(ADSManager adsMgr)
        {
            _adsMgr = adsMgr;
        }

        public virtual void OnUnregister()
        {
        }

        public virtual void StartRequest()
        {
        }

        public virtual void Update()
        {
        }

        public virtual bool IsBannerAdReady
        {
            get { return false; }
        }

        public virtual void PlayBannerAd()
        {
        }

        public virtual void StopBannerAd()
        {
        }

        public virtual bool IsInterstitialAdReady
        {
            get { return false; }
        }

        public virtual void PlayInterstitialAd()
        {
        }

        public virtual bool IsVideoAdReady
        {
            get { return false; }
        }

        public virtual void PlayVideoAd()
        {
        }

        public virtual bool IsRewardedVideoAdReady
        {
            get { return false; }
        }

        public virtual void PlayRewardedVideoAd(Action<int> callback = null)
        {
            _rewardedVideoAdPlayCallback = callback;
        }
    }
}
