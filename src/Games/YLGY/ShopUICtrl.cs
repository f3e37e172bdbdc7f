/*
 * Drives the shop's main HUD. OnInit wires buttons to pop-up screens once; OnShow subscribes to
 * level, order-count, energy and money events and binds storage slots to the shop's ingredients in
 * order, while OnHide unsubscribes, so the two must be paired to avoid duplicate handlers. Each
 * frame OnUpdate refreshes the speed-up button and its shared pressed flag, the red-dot hints, the
 * clock, the energy timer and a status board chosen from order time and ingredient stock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    [Serializable]
    public class ShopUICtrl
    {
        public UIButton btn_addEnergy;
        public UIButton btn_matchGame;
        public UIButton btn_productionHandbook;
        public UIButton btn_productionMenu;
        public UIButton btn_productionMenu_shop;
        public UIButton btn_productionLottery;
        public UIButton btn_productionLottery_shop;
        public UIButton btn_shopManager;
        public UIButton btn_achive;
        public Btn_SpeedUp btn_speedUp;
        public Slider sld_exp;
        public Text text_level;
        public Text text_hourTime;
        public Text text_minuteTime;
        public Text text_money;
        public Text text_energy;
        public Text text_energyLeftTime;
        public GameObject go_storage;
        public GameObject go_release;
        public Image img_board;
        public List<Sprite> spr_boards;
        public List<StorageSlot> storageSlots = new List<StorageSlot>();
        protected static GameManager gm => GameManager.instance;
        protected static Screen_MilkTeaShop shop => Screen_MilkTeaShop.instance;
        /// <summary>
        /// Filled in OnShow, keyed by the IngredientSetting looked up through the asset manager's
        /// id map.
        /// </summary>
        readonly Dictionary<IngredientSetting, StorageSlot> m_slotsMap = new Dictionary<IngredientSetting, StorageSlot>();
        public Dictionary<IngredientSetting, StorageSlot> slotsMap => m_slotsMap;

        public void OnInit()
        {
            // Handlers are assigned with = rather than +=, so calling OnInit again replaces them
            // instead of stacking them.
            btn_addEnergy.onClick = AddEnergy;
            btn_matchGame.onClick = MatchGame;
            btn_productionHandbook.onClick = ProductionHandbook;
            btn_productionMenu.onClick = ProductionMenu;
            btn_productionMenu_shop.onClick = ProductionMenu;
            btn_productionLottery.onClick = ProductionLottery;
            btn_productionLottery_shop.onClick = ProductionLottery;
            btn_shopManager.onClick = ShopManager;
            btn_achive.onClick = Achive;
        }

        public void OnShow()
        {
            shop.proxy.evt_onLevelChanged += OnLevelChanged;
            shop.proxy.evt_onOrderCountChanged += OnOrderChanged;
            gm.proxy.evt_onEnergyChanged += OnEnergyChanged;
            gm.proxy.evt_onMoneyChanged += OnMoneyChanged;
            // Each handler runs once up front so the texts are correct before any event fires.
            OnLevelChanged();
            OnOrderChanged();
            OnEnergyChanged();
            OnMoneyChanged();
            // Cleared before refilling, because Dictionary.Add throws on a duplicate key when the
            // screen is shown again.
            m_slotsMap.Clear();
            // Slot i is bound to ingredient i, so storageSlots needs at least as many entries as
            // there are ingredients.
            for (int i = 0; i < shop.proxy.ingredients.Count; i++)
            {
                var slot = storageSlots[i];
                var item = shop.proxy.ingredients[i];
                slot.SetUp(item).RefreshView();
                m_slotsMap.Add(gm.mgr_asset.ingredient.id_map[item.setting.id], slot);
            }
            // Refreshes every slot, including any beyond the ingredient count that were not set up
            // above.
            storageSlots.ForEach(item =>
            {
                item.RefreshView();
            });
        }

        public void OnHide()
        {
            shop.proxy.evt_onLevelChanged -= OnLevelChanged;
            shop.proxy.evt_onOrderCountChanged -= OnOrderChanged;
            gm.proxy.evt_onEnergyChanged -= OnEnergyChanged;
            gm.proxy.evt_onMoneyChanged -= OnMoneyChanged;
        }

        public void OnUpdate(GameFrameInfo info)
        {
            // The release view shows only outside order time once no orders remain.
            go_release.SetActive(info.isOrderTime == false && shop.ordersCtrl.isOrderEmpty);
            btn_speedUp.OnUpdate(info);
            // The button's hold state is copied into the shared proxy every frame.
            gm.proxy.isSpeedUpButtonPressed = btn_speedUp.isDown;
            btn_achive.isRedTip = shop.proxy.productions.FirstOrDefault(item => item.isCanAchieve) != null;
            btn_productionLottery.isRedTip = gm.proxy.data.lottery > 0;
            // A red tip shows while fewer than 4 products are listed.
            btn_productionMenu.isRedTip = shop.proxy.usingProductions.Count < 4;
            btn_productionHandbook.isRedTip = shop.proxy.productions.FirstOrDefault(item => item.isCanLevelUp) != null;
            // Overwrites each frame the plain count set by OnEnergyChanged with a "current/max"
            // form.
            text_energy.text = $"{gm.proxy.data.energy}/{GameDataProxy.maxEnergy}";
            text_hourTime.text = gm.proxy.gameTime.ToString("HH");
            text_minuteTime.text = gm.proxy.gameTime.ToString("mm");
            text_energyLeftTime.gameObject.SetActive(!gm.proxy.isEnergyFull);
            if (!gm.proxy.isEnergyFull)
            {
                // Example: 65 seconds left shows "1:05"; minutes are not padded but seconds are
                // padded to two digits.
                text_energyLeftTime.text =
                    $"{gm.proxy.energyReciveLeftTime.Minutes}:{gm.proxy.energyReciveLeftTime.Seconds:D2}";
            }

            UpdataBoardImage();
        }

        void UpdataBoardImage()
        {
            // Index 0 is order time with a makeable product, 1 order time with no listed product
            // makeable, 2 outside order time with orders pending and 3 outside order time with
            // none, so spr_boards needs four sprites.
            int index = 0;
            if (gm.mgr_schedule.gameFrameInfo.isOrderTime)
            {
                index = 0;
                if (shop.proxy.usingProductions.FirstOrDefault(item => shop.ordersCtrl.IsProductionCanMade(item)) ==
                    null)
                {
                    index = 1;
                }
            }
            else
            {
                index = 2;
                if (shop.ordersCtrl.isOrderEmpty)
                {
                    index = 3;
                }
            }

            shop.uiCtrl.img_board.sprite = spr_boards[index];
        }

        void OnLevelChanged()
        {
            text_level.text = shop.proxy.level.ToString();
        }

        void OnEnergyChanged()
        {
            text_energy.text = gm.proxy.data.energy.ToString();
        }

        void OnMoneyChanged()
        {
            text_money.text = gm.proxy.data.money.ToString();
        }

        void OnOrderChanged()
        {
            // Shows progress toward the next level, for example 3 of 10 orders gives 0.3 across
            // the slider's range.
            sld_exp.normalizedValue =
                (float) shop.proxy.curOrderCount / shop.proxy.curLevelSetting.levelUpOrder;
        }

        void AddEnergy()
        {
            gm.mgr_ui.Pop<Screen_AddEnergy>(null);
        }

        void MatchGame()
        {
            gm.mgr_ui.Pop<Screen_MatchGame>(null);
        }

        void ProductionMenu()
        {
            gm.mgr_ui.Pop<Screen_ProductionSelect>(null);
        }

        void ProductionLottery()
        {
            gm.mgr_ui.Pop<Screen_ProductionLottery>(null);
        }

        void ProductionHandbook()
        {
            gm.mgr_ui.Pop<Screen_ProductionHandbook>(null);
        }

        void ShopManager()
        {
            gm.mgr_ui.Pop<Screen_ShopManager>(null);
        }

        void Achive()
        {
            gm.mgr_ui.Pop<Screen_Achieve>(null);
        }
    }
}
