/*
 * Lists the ingredients matched in the round as pooled slots, each showing its count multiplied by
 * the fruit multiplier of the shop's current level, and pays them out. Settle adds count × multi
 * for each ingredient. Video adds three times that, but only inside the ad callback. Both clear
 * isGaming and hide this screen and the game screen.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 显示游戏结果界面
    /// </summary>
    public sealed class Screen_MatchGameResult : ScreenBase<Screen_MatchGameResult>
    {
        public Screen_MatchGame gameui => Screen_MatchGame.instance;
        /// <summary>
        /// Read again on every access, so the payout uses the shop's current level setting at the
        /// moment of the click.
        /// </summary>
        public int multi => gm.proxy.shop.curLevelSetting.fruitMulti;

        [Header("按钮")]
        public UIButton btn_close;
        public UIButton btn_settle;
        public UIButton btn_video;

        [Header("实例引用")]
        public Transform tr_main;
        public Transform tr_grid;
        public GameFruitDrawSlot pfb_slot;
        /// <summary>
        /// Tracks the spawned slots so that Clear can return them to the pool.
        /// </summary>
        private readonly List<GameFruitDrawSlot> m_slots = new();
        public override void OnInit()
        {
            btn_close.onClick = Hide;
            btn_settle.onClick = Settle;
            btn_video.onClick = Video;
        }
        public override void OnRelased()
        {
        }
        public override void OnShow()
        {
            // Returns the previous slots to the pool before spawning new ones, so reopening the
            // screen does not stack duplicates.
            Clear();
            foreach (var item in gameui.proxy.data.matchs)
            {
                var slot = gm.mgr_pool.Spawn(pfb_slot, tr_grid);
                slot.SetUp(gm.mgr_asset.ingredient.id_map[item.id])
                   .SetUpCountText((item.count * multi).ToString())
                   .ShowFrontInstance();
                m_slots.Add(slot);
            }
            tr_main.DOScale(Vector3.one, 0.5f).From(Vector3.zero);
        }
        public override void OnHide()
        {
        }
        /// <summary>
        /// Returns this so the call can be chained after Pop, as the game screen does.
        /// </summary>
        public Screen_MatchGameResult SetUpIsClosable(bool isClosable)
        {
            btn_close.isInteractable = isClosable;
            return this;
        }

        private void Clear()
        {
            foreach (var item in m_slots)
            {
                gm.mgr_pool.Despawn(item);
            }
            m_slots.Clear();
        }

        // 点击返回
        private void Back()
        {
            Hide();
            gameui.Hide();
        }
        private void Settle()
        {
            Hide();
            // 添加食材
            foreach (var item in gameui.proxy.data.matchs)
            {
                // For example, a count of 6 with multi 2 adds 12.
                gm.proxy.shop.ChangeIngredientCount(item.id, item.count * multi);
            }
            gameui.proxy.data.isGaming = false;
            gameui.Hide();
            gm.mgr_audio.PlayShot(gm.mgr_audio.audio_gameResult);
        }
        private void Video()
        {
            gm.mgr_ad.PlayVideo((evt) =>
            {
                Hide();

                // 添加食材
                foreach (var item in gameui.proxy.data.matchs)
                {
                    // With the same count of 6 and multi 2, this path adds 36.
                    gm.proxy.shop.ChangeIngredientCount(item.id, item.count * multi * 3);
                }

                gameui.proxy.data.isGaming = false;
                gameui.Hide();
                gm.mgr_audio.PlayShot(gm.mgr_audio.audio_gameResult);
            });
        }


    }
}
