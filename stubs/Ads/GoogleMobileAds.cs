// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): every request loads, every shown ad runs to its end, events come a frame later.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        public static void Initialize(string appId)
        {
        }

        public static void SetiOSAppPauseOnBackground(bool pause)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddExtra(string key, string value)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize(0, 0);

        public AdSize(int width, int height)
        {
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; private set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    // Events no stand-in ad raises (nothing fails, nobody leaves the app; a banner never opens) drop their handlers.
    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } }
        public event EventHandler<EventArgs> OnAdOpening { add { } remove { } }
        public event EventHandler<EventArgs> OnAdClosed { add { } remove { } }
        public event EventHandler<EventArgs> OnAdLeavingApplication { add { } remove { } }

        public void LoadAd(AdRequest request)
        {
            AdEvents.Post(() =>
            {
                AdEvents.Raise(OnAdLoaded, this);
            });
        }

        // Nothing is drawn here: showing a banner is logged, hiding and destroying it change nothing.
        public void Show()
        {
            Debug.Log("[BannerView] shown");
        }

        public void Hide()
        {
        }

        public void Destroy()
        {
        }
    }

    // What the interstitial and the rewarded video share: loaded once OnAdLoaded is raised, until
    // shown; a shown ad opens, plays and closes.
    public abstract class FullScreenAd
    {
        private bool _loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } }
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication { add { } remove { } }

        protected void Load()
        {
            AdEvents.Post(() =>
            {
                _loaded = true;
                AdEvents.Raise(OnAdLoaded, this);
            });
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        public void Show()
        {
            if (_loaded)
            {
                _loaded = false;
                AdEvents.Post(() =>
                {
                    AdEvents.Raise(OnAdOpening, this);
                    OnPlayed();
                    AdEvents.Raise(OnAdClosed, this);
                });
            }
        }

        public void Destroy()
        {
            _loaded = false;
        }

        // Raises what a kind of ad raises between opening and closing.
        protected virtual void OnPlayed()
        {
        }
    }

    public class InterstitialAd : FullScreenAd
    {
        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }
    }

    public class RewardBasedVideoAd : FullScreenAd
    {
        private static readonly RewardBasedVideoAd _instance = new RewardBasedVideoAd();

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get { return _instance; }
        }

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<EventArgs> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Load();
        }

        protected override void OnPlayed()
        {
            AdEvents.Raise(OnAdStarted, this);
            AdEvents.Raise(OnAdRewarded, this);
        }
    }

    // Raises the ads' events in the Update of a behaviour of its own, one frame after they happen: the
    // caller has returned from LoadAd/Show by then, as with the SDK.
    internal class AdEvents : MonoBehaviour
    {
        private static AdEvents _instance;
        private static readonly List<Action> _pending = new List<Action>();

        public static void Post(Action raise)
        {
            if (_instance == null)
            {
                // None yet, or the scene was cleared: events of a former scene are dropped.
                _pending.Clear();
                GameObject go = new GameObject("GoogleMobileAdsEvents");
                GameObject.DontDestroyOnLoad(go);
                _instance = go.AddComponent<AdEvents>();
            }
            _pending.Add(raise);
        }

        public static void Raise(EventHandler<EventArgs> handler, object sender)
        {
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }

        private void Update()
        {
            Action[] due = _pending.ToArray();
            _pending.Clear();
            foreach (Action raise in due)
            {
                raise();
            }
        }
    }
}
