/*
 * Drives a shop panel with two parts: progress toward the next shop level, and a browser over the
 * configured shop locations with a button to buy the next one. OnInit binds the buttons once.
 * OnShow resets the browsed index to the owned location, draws both parts and subscribes the level
 * part to order-count changes. OnHide removes that subscription, so each OnShow must be paired
 * with one OnHide or the handler runs twice. Buying spends money through gm.proxy.TryUseMoney and
 * raises the owned location index by one before redrawing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public class LevelPanel : MonoBehaviour
    {
        [Header("Level")]
        public UIButton btn_level_curdetial;
        public UIButton btn_level_curdetial2;
        public UIButton btn_level_nextdetial;
        public GameObject go_levelMax;
        public Text text_curLevel;
        public Text text_curLevel2;
        public Text text_nextLevel;
        public Text text_levelUpNeedOrder;
        public Text text_curOrder;
        public Slider sld_curOrder;

        [Header("Location")]
        public ShopLocationDrawer locationDrawer;
        public UIButton btn_location_pre;
        public UIButton btn_location_next;
        public UIButton btn_location_unlock;
        public GameObject go_location_unlockNeedLevel;
        public GameObject go_lockMask;

        private static GameManager gm => GameManager.instance;
        private static MilkTeaShopProxy proxy => gm.proxy.shop;
        private static Screen_ShopManager panel => ScreenBase<Screen_ShopManager>.instance;
        /// <summary>
        /// Index into gm.mgr_asset.shopLocation.list of the location being browsed; it can run past
        /// proxy.data.location, the owned index, to preview locked locations.
        /// </summary>
        public int curPreviewLocationIndex { get; set; } = 0;

        public void OnInit()
        {
            this.btn_level_nextdetial.onClick = () =>
            {
                gm.mgr_ui.Pop<Screen_LevelDetail>().SetUp(proxy.nextLevelSetting);
            };
            this.btn_level_curdetial.onClick = () =>
            {
                gm.mgr_ui.Pop<Screen_LevelDetail>().SetUp(proxy.curLevelSetting);
            };
            this.btn_level_curdetial2.onClick = () =>
            {
                gm.mgr_ui.Pop<Screen_LevelDetail>().SetUp(proxy.curLevelSetting);
            };

            this.btn_location_pre.onClick = this.OnLocationPreClick;
            this.btn_location_next.onClick = this.OnLocationNextClick;
            this.btn_location_unlock.onClick = this.OnLocationUnlockClick;
        }

        public void OnRelased() { }

        public void OnShow()
        {
            this.curPreviewLocationIndex = proxy.data.location;

            this.RefreshView();
            proxy.evt_onOrderCountChanged += this.RefreshView_LevelPanel;
        }

        public void OnHide()
        {
            proxy.evt_onOrderCountChanged -= this.RefreshView_LevelPanel;
        }

        private void RefreshView()
        {
            this.RefreshView_LevelPanel();
            this.RefreshView_LocationPanel();
        }

        private void RefreshView_LevelPanel()
        {
            // No next level means the maximum is reached: only the max marker is shown, and the
            // level texts and slider keep their previous values.
            if(proxy.nextLevelSetting == null)
            {
                this.go_levelMax.gameObject.SetActive(true);
                return;
            }
            this.go_levelMax.gameObject.SetActive(false);

            var curlevelSetting = proxy.curLevelSetting;
            var nextLevelSetting = proxy.nextLevelSetting;

            this.text_curLevel.text = curlevelSetting.name.ToString();
            this.text_nextLevel.text = nextLevelSetting.name.ToString();
            // Remaining orders are levelUpOrder minus the current count; with levelUpOrder 50 and
            // 32 orders this shows 18, the counter reads 32/50 and the slider gets 0.64.
            this.text_levelUpNeedOrder.text = $"距离升级还需订单量:{curlevelSetting.levelUpOrder - proxy.curOrderCount}";
            this.text_curOrder.text = $"{proxy.curOrderCount}/{curlevelSetting.levelUpOrder}";
            this.sld_curOrder.value = proxy.curOrderCount / (float)curlevelSetting.levelUpOrder;
        }

        private void RefreshView_LocationPanel()
        {
            var setting = gm.mgr_asset.shopLocation.list[this.curPreviewLocationIndex];

            this.locationDrawer.ShowSetting(setting);

            // The arrows are disabled at the ends of the list, and together with the clamps in the
            // click handlers this keeps the index valid for the list lookup above.
            this.btn_location_pre.isInteractable = this.curPreviewLocationIndex != 0;
            this.btn_location_next.isInteractable = this.curPreviewLocationIndex != gm.mgr_asset.shopLocation.list.Count - 1;

            var isLocked = this.curPreviewLocationIndex > proxy.data.location;
            var isUnlockLevel = proxy.level >= setting.needLevel;
            // Only the location right after the owned one can be bought, and only once the shop
            // level reaches its needLevel; with location 1 owned, browsing index 3 shows the
            // unlock button but leaves it non-interactable.
            var isUnlockValid = isUnlockLevel && this.curPreviewLocationIndex == proxy.data.location + 1;

            this.btn_location_unlock.gameObject.SetActive(isLocked);
            this.btn_location_unlock.isInteractable = isUnlockValid;
            // This hint depends only on the level check, so it also appears on owned or
            // unreachable locations whose needLevel is above the current level.
            this.go_location_unlockNeedLevel.gameObject.SetActive(!isUnlockLevel);
            this.go_lockMask.SetActive(isLocked);
        }

        private void OnLocationPreClick()
        {
            this.curPreviewLocationIndex--;
            this.curPreviewLocationIndex = Mathf.Clamp(this.curPreviewLocationIndex, 0, gm.mgr_asset.shopLocation.list.Count - 1);
            this.RefreshView_LocationPanel();
        }

        private void OnLocationNextClick()
        {
            this.curPreviewLocationIndex++;
            this.curPreviewLocationIndex = Mathf.Clamp(this.curPreviewLocationIndex, 0, gm.mgr_asset.shopLocation.list.Count - 1);
            this.RefreshView_LocationPanel();
        }

        private void OnLocationUnlockClick()
        {
            // The lock rules are not checked again here; the handler relies on the button being
            // interactable only for the next location with its level met.
            var setting = gm.mgr_asset.shopLocation.list[this.curPreviewLocationIndex];

            if (gm.proxy.TryUseMoney(setting.cast))
            {
                // The browsed index equals location + 1 here, so after the increment it is the
                // owned one, and the redraw hides the unlock button and the lock mask.
                gm.proxy.shop.data.location++;
       
                this.RefreshView();
            }
            else
            {
                gm.mgr_ui.ShowTip("金币不足!", 1.5f);
            }
        }
    }
}
