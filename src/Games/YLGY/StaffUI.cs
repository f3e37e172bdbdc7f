/*
 * Staff management UI for the shop. StaffPanel owns one slot list for spliters and one for makers,
 * binds each slot to the staff proxy at the same index, and shows the selected slot's details with
 * a level-up button. Each StaffSlot derives its state from the shop's current level setting and
 * the staff level: past the shop's slot limit it is locked, at level 0 it is empty, and otherwise
 * it is content. The panel redraws on any staff level change while it is shown.
 */
using DG.Tweening;
using EvlaLio.Games.YLGY;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public class StaffPanel : MonoBehaviour
    {
        public List<StaffSlot> spliterSlots;
        public List<StaffSlot> makersSlots;
        public UIButton btn_levelUp;
        public GameObject go_content;
        public Text text_title;
        public Image img_icon;
        public Text text_duration;
        public Text text_durationNextLevelCut;
        public Text text_levelUpNeedMoney;
        public Text text_des;

        StaffSlot m_cur;
        static GameManager gm => GameManager.instance;
        static MilkTeaShopProxy proxy => gm.proxy.shop;
        static Screen_ShopManager panel => ScreenBase<Screen_ShopManager>.instance;

        public void OnInit()
        {
            for (int i = 0; i < spliterSlots.Count; i++)
            {
                var slot = spliterSlots[i];
                // slot is declared inside the loop body, so each lambda captures its own slot
                // rather than the last one.
                slot.btn_click.onClick = () => ShowDetail(slot);
                slot.SetSelected(false);
            }

            for (int i = 0; i < makersSlots.Count; i++)
            {
                var slot = makersSlots[i];
                slot.btn_click.onClick = () => ShowDetail(slot);
                slot.SetSelected(false);
            }
        }

        public void OnRelased()
        {
        }

        public void OnShow()
        {
            if (m_cur == null)
            {
                // The first spliter slot is the default selection, so this list must not be empty.
                m_cur = spliterSlots[0];
            }
            RefreshView();

            // Subscribed after the first refresh and removed in OnHide, so level changes redraw
            // the panel only while it is shown.
            gm.proxy.shop.evt_onAnyStaffLevelChanged += RefreshView;
        }

        public void OnHide()
        {
            gm.proxy.shop.evt_onAnyStaffLevelChanged -= RefreshView;
        }

        void RefreshView()
        {
            for (int i = 0; i < spliterSlots.Count; i++)
            {
                // Slot i is bound to proxy.spliters[i], and makers likewise, so the proxy lists
                // need at least as many entries as there are slots.
                spliterSlots[i].SetUp(i, proxy.spliters[i]);
            }

            for (int i = 0; i < makersSlots.Count; i++)
            {
                makersSlots[i].SetUp(i, proxy.makers[i]);
            }

            // Reapplying the current selection rebuilds the detail view and the level-up handler
            // from the refreshed slot state.
            ShowDetail(m_cur);
        }

        void ShowDetail(StaffSlot slot)
        {
            // Deselects the old slot before selecting the new one, so reselecting the same slot
            // leaves it selected.
            m_cur?.SetSelected(false);
            m_cur = slot;
            m_cur?.SetSelected(true);

            var index = slot.index;
            var type = slot.type;
            var state = slot.state;

            // 显示员工的描述
            void ShowDetail()
            {
                // Reads the description from the selected slot's own proxy, while the
                // type-specific functions below look the proxy up again by index.
                var proxy = m_cur.proxy;
                text_des.text = proxy.staffInfo.des;
            }

            // 显示切果员工的详细
            void ShowSpliterDetail()
            {
                var proxy = gm.proxy.shop.spliters[index];
                text_title.text = $"切果员: {proxy.staffInfo.name} ";
                img_icon.sprite = gm.mgr_asset.spr_satffSpliter;

                // Max-level staff hide the button; locked slots keep it visible but not
                // interactable.
                btn_levelUp.gameObject.SetActive(!proxy.isMaxLevel);
                btn_levelUp.isInteractable = state != StaffSlot.StaffState.Lock;
                btn_levelUp.onClick = () =>
                {
                    // The price is the cast of curLevelSetting, or of nextLevelSetting when there
                    // is no current setting. LevelUp runs only if TryUseMoney succeeds; otherwise
                    // a tip is shown with duration 1.5.
                    if (gm.proxy.TryUseMoney((proxy.curLevelSetting ?? proxy.nextLevelSetting).cast))
                    {
                        proxy.LevelUp();
                    }
                    else
                    {
                        gm.mgr_ui.ShowTip("金币不足!", 1.5f);
                    }
                };
                // The label uses the same fallback, so it matches what the button charges.
                text_levelUpNeedMoney.text = (proxy.curLevelSetting ?? proxy.nextLevelSetting).cast.ToString();

                go_content.SetActive(state == StaffSlot.StaffState.Content);
                if (state == StaffSlot.StaffState.Content)
                {
                    // Content slots show the level as lv.N, and level 0 shows the not-recruited
                    // text instead.
                    text_title.text += proxy.data.level == 0 ? "未招募" : $"lv.{proxy.data.level}";
                    // Duration is scaled by gameTimeScale and shown in minutes with one decimal: a
                    // duration of 30 at scale 4 gives 120 / 60 = "2.0" before the minutes label.
                    text_duration.text = ((
                        (proxy.curLevelSetting ?? proxy.nextLevelSetting).duration
                        * gm.mgr_schedule.gameTimeScale)
                        / 60f).ToString("f1") + "分钟";
                }
                else
                {
                    text_title.text += "未招募";
                }
            }

            // 显示制作员工的详细
            void ShowMakerDetail()
            {
                var proxy = gm.proxy.shop.makers[index];
                text_title.text = $"制作员: {proxy.staffInfo.name} ";
                img_icon.sprite = gm.mgr_asset.spr_staffMaker;

                btn_levelUp.gameObject.SetActive(!proxy.isMaxLevel);
                btn_levelUp.isInteractable = state != StaffSlot.StaffState.Lock;
                btn_levelUp.onClick = () =>
                {
                    if (gm.proxy.TryUseMoney((proxy.curLevelSetting ?? proxy.nextLevelSetting).cast))
                    {
                        proxy.LevelUp();
                    }
                    else
                    {
                        gm.mgr_ui.ShowTip("金币不足!", 1.5f);
                    }
                };
                text_levelUpNeedMoney.text = (proxy.curLevelSetting ?? proxy.nextLevelSetting).cast.ToString();

                go_content.SetActive(state == StaffSlot.StaffState.Content);
                if (state == StaffSlot.StaffState.Content)
                {
                    text_title.text += proxy.data.level == 0? "未招募" : $"lv.{proxy.data.level}" ;
                    text_duration.text = ((
                        (proxy.curLevelSetting ?? proxy.nextLevelSetting).duration
                        * gm.mgr_schedule.gameTimeScale)
                        / 60f).ToString("f1")+"分钟";
                }
                else
                {
                    text_title.text += "未招募";
                }
            }

            // The description is set first, then the branch for the slot's type fills in the
            // title, icon, button and duration.
            ShowDetail();
            if (type == StaffSlot.StaffType.Spliter)
            {
                ShowSpliterDetail();
            }
            else
            {
                ShowMakerDetail();
            }
        }
    }

    /// <summary>
    /// One staff position in the panel. SetUp must run before type, state, index or proxy mean
    /// anything, and it returns the slot for chaining.
    /// </summary>
    public class StaffSlot : MonoBehaviour
    {
        public StaffType type { get; private set; }
        public StaffState state { get; private set; }
        public int index { get; private set; }

        public GameObject go_lock;
        public GameObject go_empty;
        public GameObject go_content;
        public GameObject go_selected;
        public Text text_name;
        public Image img_icon;
        public UIButton btn_click;

        public StaffProxy proxy { get; set; }
        static GameManager gm => GameManager.instance;


        bool m_isSelected;
        public bool isSelected => m_isSelected;


        public StaffSlot SetUp(int index, StaffProxy proxy)
        {
            this.proxy = proxy;
            this.index = index;
            // The type follows the proxy's runtime class: StaffProxy_Spliter gives Spliter, and
            // anything else gives Maker.
            this.type = proxy is StaffProxy_Spliter ? StaffType.Spliter : StaffType.Maker;

            var maxCount = this.type == StaffType.Spliter ? gm.proxy.shop.curLevelSetting.maxSpliter : gm.proxy.shop.curLevelSetting.maxMaker;
            // Example: with maxSpliter 2, spliter slots 0 and 1 are open and slot 2 is locked; an
            // open slot is Empty at staff level 0 and Content otherwise.
            if (index < maxCount)
            {
                if (proxy.staffData.level == 0)
                {
                    this.state = StaffState.Empty;
                }
                else
                {
                    this.state = StaffState.Content;
                }
            }
            else
            {
                this.state = StaffState.Lock;
            }

            RefreshView();
            return this;
        }

        void RefreshView()
        {
            go_lock.SetActive(this.state == StaffState.Lock);
            go_content.SetActive(this.state == StaffState.Content);
            img_icon.sprite = type == StaffType.Spliter ?
                GameManager.instance.mgr_asset.spr_satffSpliter
                : GameManager.instance.mgr_asset.spr_staffMaker;
            // Names are 1-based, so index 0 is shown as number 1.
            text_name.text = type == StaffType.Spliter ?
                $"切果员工{index + 1}号"
                : $"制作员工{index + 1}号";
        }

        public void SetSelected(bool value)
        {
            m_isSelected = value;
            go_selected.SetActive(value);
        }

        public enum StaffType
        {
            Spliter,
            Maker,
        }

        public enum StaffState
        {
            Lock,
            Empty,
            Content,
        }
    }
}
