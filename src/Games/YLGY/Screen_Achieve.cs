/*
 * Lists each shop production whose level is above zero as a pooled slot under tr_grid. The list is
 * rebuilt on show and whenever order counts or lottery state change, and these event subscriptions
 * last only while the screen is shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public class Screen_Achieve: ScreenBase<Screen_Achieve>
    {
        public List<ProductionAchieveSlot> slots { get; set; } = new List<ProductionAchieveSlot>();
        public UIButton btn_close;
        public Transform tr_grid;
        public ProductionAchieveSlot pfb_productionAchieveSlot;


        public override void OnInit()
        {
            btn_close.onClick = Hide;
        }

        public override void OnRelased()
        {
        }

        public override void OnShow()
        {
            gm.proxy.shop.evt_onOrderCountChanged += RefreshView;
            gm.proxy.evt_onLotteryChanged += RefreshView;
            RefreshView();
        }

        public override void OnHide()
        {
            gm.proxy.shop.evt_onOrderCountChanged -= RefreshView;
            gm.proxy.evt_onLotteryChanged -= RefreshView;
        }

        void RefreshView()
        {
            // Old slots go back to the pool and the list is cleared before respawning, so a
            // refresh never stacks duplicates; with no production above level 0 the grid ends
            // empty.
            slots.ForEach(item => gm.mgr_pool.Despawn(item));
            slots.Clear();

            gm.proxy.shop.productions.Where(item => item.level > 0)
                .ToList()
                .ForEach(item =>
                {
                    var slot = gm.mgr_pool.Spawn(pfb_productionAchieveSlot, tr_grid)
                                .SetUp(item);
                    slots.Add(slot);
                });
        }
    }
}
