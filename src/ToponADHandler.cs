/*
 * Implements IADHandler over the AnyThink SDK's auto-loading rewarded video. Init enables SDK
 * logging and initialises the SDK, and for EU traffic at GDPR level 2 it shows the consent dialog.
 * It then registers event handlers and hands over the placement ids for automatic loading.
 * Requests choose a placement by channel index. The nested AutoRewardAD keeps one pending
 * callback, completes it from a click, video failure or close event, and then clears it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AnyThinkAds.Api;
using Newtonsoft.Json;
using UnityEngine;
namespace EvlaLio
{
    public class ToponADHandler : IADHandler
    {
        public string appKey = "YOUR_TOPON_APP_KEY";
        public string appId = "YOUR_TOPON_APP_ID";
        public List<string> rewardChannalPlacementIds = new() { "YOUR_TOPON_REWARD_PLACEMENT_ID" };
        /// <summary>
        /// The list passed in replaces the default one, and its order defines the channel indices
        /// used by requests.
        /// </summary>
        public ToponADHandler(string appKey, string appId, List<string> rewardChannelKeys)
        {
            this.appKey = appKey;
            this.appId = appId;
            rewardChannalPlacementIds = rewardChannelKeys;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public ToponADHandler Init()
        {
            //开启SDK Log日志
            ATSDKAPI.setLogDebug(true);
            ATSDKAPI.initSDK(appId, appKey);
            if (ATSDKAPI.isEUTraffic())
            {
                if (ATSDKAPI.getGDPRLevel() == 2)
                {
                    ATSDKAPI.showGDPRAuth();
                }
            }
            autoRewardAD.Register(rewardChannalPlacementIds);
            return this;
        }
        /// <summary>
        /// Field initializers run before the constructor, so this instance exists by the time Init
        /// calls Register.
        /// </summary>
        AutoRewardAD autoRewardAD = new();
        public ADCheckResult CheckAD(ADRequest request)
        {
            // request.channel indexes the placement list; an index outside it throws
            // ArgumentOutOfRangeException.
            return autoRewardAD.CheckAD(rewardChannalPlacementIds[request.channel]);
        }
        public void LoadAD(ADRequest request)
        {
            autoRewardAD.LoadAD(rewardChannalPlacementIds[request.channel]);
        }
        public void PlayAD(ADRequest request, Action<PlayADResultType> callback)
        {
            autoRewardAD.PlayAD(rewardChannalPlacementIds[request.channel], callback);
        }
        /// <summary>
        /// 自动广告
        /// </summary>
        private class AutoRewardAD
        {
            /// <summary>
            /// A non-empty m_playingKey marks a play as pending; the first qualifying SDK event
            /// consumes it together with m_adCallback.
            /// </summary>
            string m_playingKey;
            Action<PlayADResultType> m_adCallback;
            public void Register(List<string> rewardChannalPlacementIds)
            {
                ATRewardedAutoVideo.Instance.client.onAdLoadEvent += Client_onAdLoadEvent;
                ATRewardedAutoVideo.Instance.client.onAdLoadFailureEvent += Client_onAdLoadFailureEvent;
                ATRewardedAutoVideo.Instance.client.onAdVideoStartEvent += Client_onAdVideoStartEvent;
                ATRewardedAutoVideo.Instance.client.onAdVideoEndEvent += Client_onAdVideoEndEvent;
                ATRewardedAutoVideo.Instance.client.onAdVideoFailureEvent += Client_onAdVideoFailureEvent;
                ATRewardedAutoVideo.Instance.client.onAdClickEvent += Client_onAdClickEvent;
                ATRewardedAutoVideo.Instance.client.onRewardEvent += Client_onRewardEvent;
                ATRewardedAutoVideo.Instance.client.onAdVideoCloseEvent += Client_onAdVideoCloseEvent;
                // From here the SDK loads these placements by itself, which is why LoadAD does
                // nothing.
                ATRewardedAutoVideo.Instance.addAutoLoadAdPlacementID(rewardChannalPlacementIds.ToArray());
            }

            public ADCheckResult CheckAD(string placementId)
            {
                var rst = ATRewardedAutoVideo.Instance.checkAutoAdStatus(placementId);
                try
                {
                    // The SDK's status JSON maps onto ADCheckResult's fields. On a parse error a
                    // default result is returned, with both flags false and no info.
                    return JsonConvert.DeserializeObject<ADCheckResult>(rst);
                }
                catch (Exception)
                {
                    Debug.LogError("检查广告失败");
                    return new ADCheckResult();
                }
            }

            public void LoadAD(string placementId)
            {
                // Placements are loaded automatically since Register, so nothing is requested
                // here.
                Debug.Log("自动加载,已忽略");
            }

            public void PlayAD(string placementId, Action<PlayADResultType> callback)
            {
                // A new play overwrites any pending callback, so only the latest caller is
                // answered.
                m_playingKey = placementId;
                m_adCallback = callback;
                ATRewardedAutoVideo.Instance.showAutoAd(placementId);
            }

            private async void InvokePlayADCallback(string key, PlayADResultType resultType)
            {
                // The key argument is not compared; any placement's event answers whatever play is
                // pending.
                if (!string.IsNullOrEmpty(m_playingKey))
                {
                    Debug.Log("cd InvokePlayADCallback");
                    // The callback runs after two Task.Yield awaits rather than inside the SDK
                    // event handler.
                    await Task.Yield();
                    await Task.Yield();
                    Debug.Log("cd InvokePlayADCallback yield ");
                    m_adCallback?.Invoke(resultType);
                    // Cleared after invoking, so later events for the same play find nothing
                    // pending and are ignored.
                    m_playingKey = null;
                    m_adCallback = null;
                }
            }
            /// <summary>
            /// Left empty; the reward outcome is read from isRewarded on the close event instead.
            /// </summary>
            private void Client_onRewardEvent(object sender, ATAdEventArgs e)
            {
            }

            private void Client_onAdClickEvent(object sender, ATAdEventArgs e)
            {
                // A click counts as a result: the pending callback receives clicked, and a close
                // arriving after it has run finds nothing pending.
                InvokePlayADCallback(e.placementId, PlayADResultType.clicked);
                Debug.Log("cb广告播放成功 而且被点击");
            }

            private void Client_onAdVideoFailureEvent(object sender, ATAdErrorEventArgs e)
            {
                InvokePlayADCallback(e.placementId, PlayADResultType.failure);
                Debug.Log("cb广告播放失败:" + e.errorCode + "---message:" + e.errorMessage);
            }

            private void Client_onAdVideoCloseEvent(object sender, ATAdRewardEventArgs e)
            {
                // A close without a reward reports a failure, so the caller gives no reward.
                if (e.isRewarded)
                {
                    InvokePlayADCallback(e.placementId, PlayADResultType.successed);
                }
                else
                {
                    InvokePlayADCallback(e.placementId, PlayADResultType.failure);
                }
                Debug.Log("cb广告关闭:isReward:" + e.isRewarded.ToString());
            }

            /// <summary>
            /// The end, start and load events only log and never complete a pending play.
            /// </summary>
            private void Client_onAdVideoEndEvent(object sender, ATAdEventArgs e)
            {
                Debug.Log("cb广告播放结束:" + e.placementId);
            }

            private void Client_onAdVideoStartEvent(object sender, ATAdEventArgs e)
            {
                Debug.Log("cb广告开始播放:" + e.placementId);
            }

            private void Client_onAdLoadFailureEvent(object sender, ATAdErrorEventArgs e)
            {
                Debug.Log("cb广告加载失败:code:" + e.errorCode + "--message:" + e.errorMessage + "--placementId:" + e.placementId);
            }

            private void Client_onAdLoadEvent(object sender, ATAdEventArgs e)
            {
                Debug.Log("cb广告加载成功:" + e.placementId);
            }
        }
    } 
}
