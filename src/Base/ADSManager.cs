/*
 * Routes ad calls by integer id to registered ad objects. The manager keeps one ad per id and
 * passes itself to each ad on registration, so an ad can reach the shared banner settings and
 * request switches. Update runs every ad each frame. Each query or play call looks the ad up by
 * id, and does nothing or answers false when no ad has that id. The ADS base answers not ready and
 * ignores play calls, so real behaviour comes only from subclasses.
 */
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

        /// <summary>
        /// Shared banner placement and size, reachable by each ad through the manager passed to
        /// OnRegister.
        /// </summary>
        public BannerAdPosition BannerPos;
        public int BannerWidth;
        public int BannerHeight;

        // Read by the ads when they start requesting.
        public bool RequestBannerOn = true;
        public bool RequestInterstitialOn = true;
        public bool RequestRewardedVideoOn = true;

        /// <summary>
        /// Holds one ad per id; RegisterADS keeps this true by replacing rather than adding.
        /// </summary>
        private Dictionary<int, ADS> _ads = new Dictionary<int, ADS>();

        /// <summary>
        /// An ad registered under an id already in use replaces the one before it, which is
        /// unregistered first.
        /// </summary>
        public void RegisterADS(ADS ads)
        {
            // The old ad gets OnUnregister before the map points to the new one, and the new ad's
            // OnRegister runs last, after it can already be found by id.
            ADS old = Get(ads.Id);
            if (old != null)
            {
                old.OnUnregister();
            }

            _ads[ads.Id] = ads;
            ads.OnRegister(this);
        }

        public void StartRequest()
        {
            // Enumerates the live dictionary, so an ad's StartRequest must not register another
            // ad, or the enumeration throws InvalidOperationException.
            foreach (ADS ads in _ads.Values)
            {
                ads.StartRequest();
            }
        }

        public void Update()
        {
            // Copies the values first, so an ad's Update may register or replace ads without
            // breaking the loop; ads added this way are first updated on the next call.
            foreach (ADS ads in new List<ADS>(_ads.Values))
            {
                ads.Update();
            }
        }

        public bool IsBannerAdReady(int adsID)
        {
            ADS ads = Get(adsID);
            // An unknown id counts as not ready rather than as an error.
            return ads != null && ads.IsBannerAdReady;
        }

        public void PlayBannerAd(int adsID)
        {
            ADS ads = Get(adsID);
            if (ads != null)
            {
                ads.PlayBannerAd();
            }
        }

        public void StopBannerAd(int adsID)
        {
            ADS ads = Get(adsID);
            if (ads != null)
            {
                ads.StopBannerAd();
            }
        }

        public bool IsInterstitialAdReady(int adsID)
        {
            ADS ads = Get(adsID);
            return ads != null && ads.IsInterstitialAdReady;
        }

        public void PlayInterstitialAd(int adsID)
        {
            ADS ads = Get(adsID);
            if (ads != null)
            {
                ads.PlayInterstitialAd();
            }
        }

        public bool IsVideoAdReady(int adsID)
        {
            ADS ads = Get(adsID);
            return ads != null && ads.IsVideoAdReady;
        }

        public void PlayVideoAd(int adsID)
        {
            ADS ads = Get(adsID);
            if (ads != null)
            {
                ads.PlayVideoAd();
            }
        }

        public bool IsRewardedVideoAdReady(int adsID)
        {
            ADS ads = Get(adsID);
            return ads != null && ads.IsRewardedVideoAdReady;
        }

        /// <summary>
        /// The callback is handed to the ad. The base ADS only stores it, so whether it is ever
        /// called depends on the subclass.
        /// </summary>
        public void PlayRewardedVideoAd(int adsID, Action<int> callback)
        {
            ADS ads = Get(adsID);
            if (ads != null)
            {
                ads.PlayRewardedVideoAd(callback);
            }
        }

        /// <summary>
        /// TryGetValue leaves ads null when the id is absent, which every caller treats as nothing
        /// to do.
        /// </summary>
        private ADS Get(int adsID)
        {
            ADS ads;
            _ads.TryGetValue(adsID, out ads);
            return ads;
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

        /// <summary>
        /// Set by OnRegister and null until the ad is registered.
        /// </summary>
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

        /// <summary>
        /// Every readiness property returns false here, so the manager reports nothing ready unless
        /// a subclass overrides it.
        /// </summary>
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

        /// <summary>
        /// Replaces any earlier callback, so only the latest request's callback is kept.
        /// </summary>
        public virtual void PlayRewardedVideoAd(Action<int> callback = null)
        {
            _rewardedVideoAdPlayCallback = callback;
        }
    }
}
