// Stands in for the AnyThink (TopOn) ad SDK: rewarded auto-load videos that load at once and play without a screen.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace AnyThinkAds.Api
{
    public static class ATSDKAPI
    {
        static bool logDebug;
        static string appId;
        static string appKey;

        public static void setLogDebug(bool isDebug)
        {
            logDebug = isDebug;
        }

        public static void initSDK(string id, string key)
        {
            appId = id;
            appKey = key;
            Log($"initSDK appId:{appId} appKey:{appKey}");
        }

        // Traffic here never comes from the EU, so no consent is asked and ads are personalised (level 0).
        public static bool isEUTraffic() => false;

        public static int getGDPRLevel() => 0;

        public static void showGDPRAuth()
        {
            Log("showGDPRAuth: there is no consent dialog here");
        }

        internal static void Log(string message)
        {
            if (logDebug)
            {
                Debug.Log("AnyThink: " + message);
            }
        }
    }

    public class ATAdEventArgs : EventArgs
    {
        public string placementId;

        public ATAdEventArgs(string placementId)
        {
            this.placementId = placementId;
        }
    }

    public class ATAdErrorEventArgs : ATAdEventArgs
    {
        public string errorCode;
        public string errorMessage;

        public ATAdErrorEventArgs(string placementId, string errorCode, string errorMessage) : base(placementId)
        {
            this.errorCode = errorCode;
            this.errorMessage = errorMessage;
        }
    }

    public class ATAdRewardEventArgs : ATAdEventArgs
    {
        public bool isRewarded;

        public ATAdRewardEventArgs(string placementId, bool isRewarded) : base(placementId)
        {
            this.isRewarded = isRewarded;
        }
    }

    public class ATRewardedAutoVideoClient
    {
        public event EventHandler<ATAdEventArgs> onAdLoadEvent;
        public event EventHandler<ATAdEventArgs> onAdVideoStartEvent;
        public event EventHandler<ATAdEventArgs> onAdVideoEndEvent;
        public event EventHandler<ATAdErrorEventArgs> onAdVideoFailureEvent;
        public event EventHandler<ATAdEventArgs> onRewardEvent;
        public event EventHandler<ATAdRewardEventArgs> onAdVideoCloseEvent;
#pragma warning disable CS0067 // loading never fails and nobody clicks here
        public event EventHandler<ATAdErrorEventArgs> onAdLoadFailureEvent;
        public event EventHandler<ATAdEventArgs> onAdClickEvent;
#pragma warning restore CS0067

        readonly HashSet<string> loadedPlacementIds = new();

        internal bool IsLoaded(string placementId) => loadedPlacementIds.Contains(placementId);

        internal void Load(string placementId)
        {
            loadedPlacementIds.Add(placementId);
            onAdLoadEvent?.Invoke(this, new ATAdEventArgs(placementId));
        }

        // The video plays to its end and is watched through, so it is rewarded; auto-load then loads the next one.
        internal void Play(string placementId)
        {
            // Every event of a play fires synchronously inside this call, followed by the next
            // load. The real SDK shows a full-screen video and reports these events later, as the
            // user watches.
            if (!IsLoaded(placementId))
            {
                onAdVideoFailureEvent?.Invoke(this, new ATAdErrorEventArgs(placementId, "-1", "no ad loaded for placement " + placementId));
                return;
            }
            loadedPlacementIds.Remove(placementId);
            onAdVideoStartEvent?.Invoke(this, new ATAdEventArgs(placementId));
            onAdVideoEndEvent?.Invoke(this, new ATAdEventArgs(placementId));
            onRewardEvent?.Invoke(this, new ATAdEventArgs(placementId));
            onAdVideoCloseEvent?.Invoke(this, new ATAdRewardEventArgs(placementId, true));
            Load(placementId);
        }
    }

    public class ATRewardedAutoVideo
    {
        public static readonly ATRewardedAutoVideo Instance = new();
        public readonly ATRewardedAutoVideoClient client = new();

        public void addAutoLoadAdPlacementID(string[] placementIds)
        {
            foreach (var placementId in placementIds)
            {
                client.Load(placementId);
            }
        }

        public string checkAutoAdStatus(string placementId)
        {
            var isReady = client.IsLoaded(placementId);
            var adInfo = isReady ? JsonSerializer.Serialize(new { placementId }) : null;
            // isLoading is always false here, because Load finishes inside the call. The real SDK
            // reports a load that is still in progress.
            return JsonSerializer.Serialize(new { isLoading = false, isReady, AdInfo = adInfo });
        }

        public void showAutoAd(string placementId)
        {
            ATSDKAPI.Log("showAutoAd " + placementId);
            client.Play(placementId);
        }
    }
}
