/*
 * A slide-out panel listing how many of each ingredient remain on the current match board. SetUp
 * rebuilds pooled slots for the given ingredients and tallies each pad's ingredient into m_total.
 * RefreshView_Count then shows (total minus matched) times the shop's fruit multiplier, and Init
 * subscribes it to the match screen's evt_onMatch so the counts update after each match. Init also
 * wires btn_switch to toggle between Show and Hide, which share m_seq, so each new slide kills the
 * previous one.
 */
using DG.Tweening;
using EvlaLio.Util;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 材料Drawer
    /// </summary>
    public class GamingIngredientsDrawer : MonoBehaviour
    {
        /// <summary>
        /// btn_切换
        /// </summary>
        public UIButton btn_switch;
        /// <summary>
        /// 根物体
        /// </summary>
        public Transform tr_root;
        /// <summary>
        /// 材料格子
        /// </summary>
        public Transform tr_grid_0;
        /// <summary>
        /// 材料格子
        /// </summary>
        public Transform tr_grid_1;

        /// <summary>
        /// 材料Slot预制体
        /// </summary>
        public GameFruitDrawSlot pfb_slot;


        /// <summary>
        /// Slide sequence for the panel; it is killed before each new show or hide.
        /// </summary>
        private DG.Tweening.Sequence m_seq;



        /// <summary>
        /// Local X of tr_root when the panel is open; hidePos is the X when it is slid away.
        /// </summary>
        private float showPos = 15;
        private float hidePos = 860;
        /// <summary>
        /// 材料Slots
        /// </summary>
        private List<GameFruitDrawSlot> m_slots = new List<GameFruitDrawSlot>();
        /// <summary>
        /// 总材料
        /// </summary>
        private Dictionary<IngredientSetting, int> m_total = new Dictionary<IngredientSetting, int>();


        private bool m_isShow;
        /// <summary>
        /// drawer
        /// </summary>
        public void Init()
        {
            btn_switch.onClick = () =>
            {
                if(m_isShow)
                {
                    Hide();
                }
                else
                {
                    Show();
                }
            };

            // Subscribes again on every Init call, so calling Init twice refreshes the counts
            // twice per match.
            ScreenBase<Screen_MatchGame>.instance.evt_onMatch += RefreshView_Count;

            // With no slots yet this does nothing; after SetUp it shows the counts at once.
            RefreshView_Count();
        }

        public GamingIngredientsDrawer SetUp(List<IngredientSetting> ingredients)
        {
            // Returns the earlier slots to the pool before building new ones, so repeated SetUp
            // calls do not pile up slots.
            foreach(var item in m_slots)
            {
                GameManager.instance.mgr_pool.Despawn(item);
            }
            m_slots.Clear();

            for(int i = 0; i < ingredients.Count; i++)
            {
                // The first seven ingredients (indexes 0 to 6) go in the first grid and the rest
                // go in the second.
                Transform tr_grid = i < 7 ? tr_grid_0 : tr_grid_1;
                var info = ingredients[i];
                var slot = GameManager.instance.mgr_pool.Spawn(pfb_slot, tr_grid).SetUp(info);
                // Sets width and height to the prefab's rect size, whatever size the spawned slot
                // had.
                slot.transform.To<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, pfb_slot.transform.To<RectTransform>().rect.width);
                slot.transform.To<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, pfb_slot.transform.To<RectTransform>().rect.height);
                m_slots.Add(slot);
            }



            m_total.Clear();
            // Counts pads per ingredient. TryGetValue leaves value at 0 for a new key, so three
            // pads of one fruit give a count of 3.
            foreach(var item in ScreenBase<Screen_MatchGame>.instance.allPads)
            {
                m_total.TryGetValue(item.proxy.ingredient.setting, out var value);
                m_total[item.proxy.ingredient.setting] = value + 1;
            }

            RefreshView_Count();

            return this;
        }

        /// <summary>
        /// 刷新数值
        /// </summary>
        void RefreshView_Count()
        {
            var matchs = ScreenBase<Screen_MatchGame>.instance.proxy.data.matchs;
            m_slots.ForEach(item =>
            {
                // An ingredient that was never matched counts as 0. Each slot's setting must be a
                // key in m_total, meaning it appears on at least one pad, or the lookup throws.
                // For example, 9 pads, 3 matched and fruitMulti 2 give (9 - 3) * 2 = 12.
                var matchedCount = matchs.FirstOrDefault(t => t.id == item.setting.id)?.count ?? 0;
                var leftCount = (m_total[item.setting] - matchedCount) * GameManager.instance.proxy.shop.curLevelSetting.fruitMulti;

                item.SetUpCountText(leftCount.ToString());
            });
        }

        #region Func_UI
        public GamingIngredientsDrawer Show()
        {
            m_isShow = true;
            m_seq?.Kill();
            m_seq = DOTween.Sequence();
            // Turns the switch arrow from 0 to 180 degrees in 0.2 s while the panel slides from
            // hidePos to showPos over 0.5 s.
            DOTween.To(() => btn_switch.transform.localEulerAngles.z, ctx => btn_switch.transform.localEulerAngles = new Vector3(0, 0, ctx), 180, 0.2f).From(0);
            m_seq.Append(tr_root.DOLocalMoveX(showPos, 0.5f).From(hidePos));
            return this;
        }
        public GamingIngredientsDrawer Hide()
        {
            m_isShow = false;
            m_seq?.Kill();
            m_seq = DOTween.Sequence();
            DOTween.To(() => btn_switch.transform.localEulerAngles.z, ctx => btn_switch.transform.localEulerAngles = new Vector3(0, 0, ctx), 0, 0.2f).From(180);
            // Hide first nudges the panel 50 units toward negative X over 0.2 s, then slides it
            // from showPos out to hidePos over 0.5 s.
            m_seq.Append(tr_root.DOLocalMoveX(showPos - 50, 0.2f).From(showPos));
            m_seq.Append(tr_root.DOLocalMoveX(hidePos, 0.5f).From(showPos));
            return this;
        }
        public GamingIngredientsDrawer ShowInstance()
        {
            m_isShow = true;
            m_seq?.Kill();
            // Sets the open state at once: the arrow is at 180 degrees and the panel is at
            // showPos, with y and z reset to 0.
            btn_switch.transform.localEulerAngles = new Vector3(0, 0, 180);
            tr_root.localPosition = new Vector3(showPos, 0, 0);
            return this;
        }
        public GamingIngredientsDrawer HideInstance()
        {
            m_isShow = false;
            m_seq?.Kill();
            btn_switch.transform.localEulerAngles = Vector3.zero;
            tr_root.localPosition = new Vector3(hidePos, 0, 0);
            return this;
        }
        #endregion
    }
}
