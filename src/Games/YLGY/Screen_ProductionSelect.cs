/*
 * Lets the player pick which unlocked productions are on the menu and which one is promoted.
 * Detail slots list each production with a level above zero, and clicking one toggles it in the
 * using list. Menu slots list the using productions, and clicking one makes it the promoted
 * production. Proxy change events drive partial redraws. Storage slots on the milk tea shop screen
 * are masked unless a used production needs their ingredient. While this screen is shown, that
 * storage object gets an override-sorting canvas at order 1000.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    public class Screen_ProductionSelect : ScreenBase<Screen_ProductionSelect>
    {
        public MilkTeaShopProxy proxy => gm.proxy.shop;

        public Transform tr_main;
        public ProductionDrawSlot curMainlySlot { get; set; }

        public UIButton btn_close;
        public UIButton btn_close2;
        
        public Transform tr_grid_detailSlot;
        public Transform tr_grid_menuSlot;


        public ProductionDrawSlot pfb_pdSlot_detail;

        public ProductionDrawSlot pfb_pdslot_menu;

        /// <summary>
        /// Pool instances currently shown in the detail grid. Each is despawned before the grid is
        /// rebuilt.
        /// </summary>
        List<ProductionDrawSlot> m_slot_details = new List<ProductionDrawSlot>();

        public List<ProductionDrawSlot> slot_details => m_slot_details;

        List<ProductionDrawSlot> m_slot_menus = new List<ProductionDrawSlot>();

        Canvas m_canvas;

        public override void OnInit()
        {
            btn_close.onClick = Hide;
            btn_close2.onClick = Hide;
        }

        public override void OnRelased()
        {
        }

        public override void OnShow()
        {
            tr_main.DOScale(Vector3.one,0.5f).From(Vector3.zero, true);
            proxy.evt_onUsingProductionChanged += ViewChanged_UsingChanged;
            proxy.evt_onMainlyPopularizeChanged += ViewChanged_MainlyChanged;
            RefreshView();

            // An existing Canvas on the storage object is reused; otherwise one is added.
            m_canvas = ScreenBase<Screen_MilkTeaShop>.instance.uiCtrl.go_storage.GetComponent<Canvas>();
            if (m_canvas == null)
            {
                m_canvas = ScreenBase<Screen_MilkTeaShop>.instance.uiCtrl.go_storage.AddComponent<Canvas>();
            }
            m_canvas.overrideSorting = true;
            m_canvas.sortingOrder = 1000;
        }
        

        public override void OnHide()
        {
            proxy.evt_onUsingProductionChanged -= ViewChanged_UsingChanged;
            proxy.evt_onMainlyPopularizeChanged -= ViewChanged_MainlyChanged;

            // Clears every storage mask and removes the sorting canvas, undoing what OnShow and
            // RefreshView_Storage set up.
            ScreenBase<Screen_MilkTeaShop>.instance.uiCtrl.storageSlots.ForEach(item => item.SetUpMask(false));

            Destroy(m_canvas);
        }

        void RefreshView()
        {
            RefreshView_DetailSlot();
            RefreshView_MenuSlot();
            RefreshView_Storage();
        }

        void RefreshView_DetailSlot()
        {
            // Returns the old slots to the pool before spawning new ones, so repeated refreshes
            // don't pile up slots in the grid.
            foreach (var item in m_slot_details)
            {
                gm.mgr_pool.Despawn(item);
            }
            m_slot_details.Clear();
            proxy.productions.Where(item => item.data.level > 0).ToList().ForEach(item =>
           {
               var slot = gm.mgr_pool.Spawn(pfb_pdSlot_detail, tr_grid_detailSlot);
               // The click closure captures this slot, so the handler acts on the production the
               // slot was set up with.
               slot.SetUp(item)
                   .SetIsSelected(proxy.usingProductions.Contains(item))
                   .SetOnClick(() => { ClickDetailSlot(slot); });
               m_slot_details.Add(slot);
           });
        }

        void RefreshView_MenuSlot()
        {
            foreach (var item in m_slot_menus)
            {
                gm.mgr_pool.Despawn(item);
            }
            m_slot_menus.Clear();

            proxy.usingProductions.ForEach(item =>
           {
               var slot = gm.mgr_pool.Spawn(pfb_pdslot_menu, tr_grid_menuSlot);
               slot.SetUp(item)
                   .SetIsSelected(item == proxy.mainlyPopularize)
                   .SetOnClick(() => {
                       ClickMenuSlot(slot);
                   });
               m_slot_menus.Add(slot);
           });
        }

        void RefreshView_Storage()
        {
            // Gathers the ingredients of all used productions. The Contains check keeps an
            // ingredient shared by two productions from being listed twice.
            List<IngredientProxy> usingIngredients = new List<IngredientProxy>();
            proxy.usingProductions.ForEach(pd =>
            {
                pd.ingredients.ForEach(ing=> {
                    if (!usingIngredients.Contains(ing))
                        usingIngredients.Add(ing);
                });
            });

            ScreenBase<Screen_MilkTeaShop>.instance.uiCtrl.storageSlots.ForEach(item =>
            {
                // Empty storage slots, whose proxy is null, are always masked. Filled slots are
                // masked when no used production needs their ingredient.
                item.SetUpMask(item.proxy == null || !usingIngredients.Contains(item.proxy));
            });
        }

        void ViewChanged_UsingChanged()
        {
            RefreshView_MenuSlot();
            RefreshView_Storage();
            // The detail set depends only on level, so those slots are just reselected here rather
            // than respawned.
            m_slot_details.ForEach(item => item.SetIsSelected(proxy.usingProductions.Contains(item.production)));
        }
        
        void ViewChanged_MainlyChanged()
        {
            m_slot_menus.ForEach(item => item.SetIsSelected(item.production == proxy.mainlyPopularize));
        }


        void ClickDetailSlot(ProductionDrawSlot slot)
        {
            // Toggles membership: a used production is removed, any other is added. The proxy
            // event then refreshes the view.
            if (proxy.usingProductions.Contains(slot.production))
            {
                proxy.RemoveUsingProduction(slot.production);
                return;
            }

            proxy.AddUsingProduction(slot.production);
        }


        void ClickMenuSlot(ProductionDrawSlot slot)
        {
            proxy.SetMainlyPopularize(slot.production);
        }
    }

}
