/*
 * Reward-ad manager. Init builds a ToponADHandler from the app id, key and placement list.
 * PlayVideo reports success at once when state is 1, reports failure with a tip when no handler
 * exists, and otherwise forwards to the handler on channel 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    [Serializable]
    public class Mgr_AD : MgrBase
    {
        public int state;
        static ADRequest reward_first = new ADRequest(ADType.Reward, 0);
        string m_appId;
        string m_appKey;
        List<string> m_rewardChannalPlacementIds;
        /// <summary>
        /// 广告
        /// </summary>
        IADHandler m_handler;
        public void PlayVideo(Action<PlayADResultType> callback)
        {
            // With state 1 no ad is played, yet the caller still receives success and so still
            // gets its reward.
            if (state == 1)
            {
                callback?.Invoke(PlayADResultType.successed);
                gm.mgr_ui.ShowTip("广告已经屏蔽");
            }
            else
            {
                if (m_handler == null)
                {
                    callback?.Invoke(PlayADResultType.failure);
                    gm.mgr_ui.ShowTip("广告错误");
                }
                else
                {
                    // The callback is handed through unchanged; the handler decides when and with
                    // which result it fires.
                    m_handler.PlayAD(reward_first, callback);
                }
            }
        }

        public Mgr_AD()
        {
            m_appId = "YOUR_TOPON_APP_ID";
            m_appKey = "YOUR_TOPON_APP_KEY";
            m_rewardChannalPlacementIds = new List<string> { "YOUR_TOPON_REWARD_PLACEMENT_ID" };
        }
        public override void Init()
        {
            m_handler = new ToponADHandler(m_appKey, m_appId, m_rewardChannalPlacementIds).Init();
        }
    } 
}
