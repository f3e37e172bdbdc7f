/*
 * Builds and ticks the shop's staff: one order taker and one waiter, plus one splitter and one
 * maker per shop proxy entry, each spawned from the pool and paired with the station of the same
 * index. It also places an add button on the first unhired slot of each kind within the current
 * level's limit. OnShow and OnHide must be paired, because OnShow spawns staff and subscribes to
 * level events that OnHide unsubscribes from and despawns.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    [System.Serializable]
    public class StaffsCtrl
    {
        public Transform tr_getFruit;
        public Transform tr_spliterLayer;
        public Transform tr_makerLayer;
        /// <summary>
        /// Indexed in step with shop.proxy.spliters and shop.proxy.data.spliters, so there must be
        /// at least as many stations as entries.
        /// </summary>
        public List<Station_FruitSpliter> station_spliters;
        public List<Station_TeaMaker> station_makers;
        public Station_Waiter station_waiter;
        public Staff_Order staff_order;
        public Staff_Waiter staff_waiter;
        public Staff_FruitSlipter pfb_spliter;
        public Staff_TeaMaker pfb_maker;

        public UIButton pfb_btn_add;
        public FruitBowl pfb_fruitBowl;

        public Sprite spr_splite;
        public Sprite spr_tea;

        /// <summary>
        /// Pooled staff, spawned in OnShow and returned in OnHide.
        /// </summary>
        private List<Staff_FruitSlipter> m_spliters = new List<Staff_FruitSlipter>();
        private List<Staff_TeaMaker> m_makers = new List<Staff_TeaMaker>();
        private UIButton m_btn_addSpliter;
        private UIButton m_btn_addMaker;

        protected static GameManager gm => GameManager.instance;
        protected static Screen_MilkTeaShop shop => Screen_MilkTeaShop.instance;
        public List<Staff_FruitSlipter> spliters => m_spliters;
        public List<Staff_TeaMaker> makers => m_makers;
        public UIButton btn_addSpliter => m_btn_addSpliter;
        public UIButton btn_addMaker => m_btn_addMaker;


        public void OnInit()
        {

        }

        public void OnShow()
        {
            staff_order.SetUp();
            staff_waiter.SetUp(station_waiter);

            for (int i = 0; i < shop.proxy.spliters.Count; i++)
            {
                Staff_FruitSlipter staffSpliter = gm.mgr_pool.Spawn(pfb_spliter, tr_spliterLayer);
                staffSpliter.SetUp(shop.proxy.spliters[i], station_spliters[i]);
                // Staff start at their station's staff point, where their walks begin and end.
                staffSpliter.transform.position = station_spliters[i].tr_staffPoint.position;
                m_spliters.Add(staffSpliter);
            }

            for (int i = 0; i < shop.proxy.makers.Count; i++)
            {
                Staff_TeaMaker staffMaker = gm.mgr_pool.Spawn(pfb_maker, tr_makerLayer);
                staffMaker.SetUp(shop.proxy.makers[i], station_makers[i]);
                staffMaker.transform.position = station_makers[i].tr_staffPoint.position;
                staffMaker.station = station_makers[i];
                m_makers.Add(staffMaker);
            }

            RefreshView();

            // Any change to the shop level or to a staff level rebuilds the add buttons.
            gm.proxy.shop.evt_onLevelChanged += RefreshView;
            gm.proxy.shop.evt_onAnyStaffLevelChanged += RefreshView;
        }

        public void OnHide()
        {
            gm.proxy.shop.evt_onLevelChanged -= RefreshView;
            gm.proxy.shop.evt_onAnyStaffLevelChanged -= RefreshView;
            m_spliters.ForEach(item => gm.mgr_pool.Despawn(item));
            m_spliters.Clear();
            m_makers.ForEach(item => gm.mgr_pool.Despawn(item));
            m_makers.Clear();
        }

        public void OnUpdate(GameFrameInfo info)
        {
            // Every staff member is ticked each frame with the real frame time, order taker first
            // and waiter last.
            staff_order.OnUpdata(info.realDeltaTime);
            m_spliters.ForEach(item => item.OnUpdata(info.realDeltaTime));
            m_makers.ForEach(item => item.OnUpdata(info.realDeltaTime));
            staff_waiter.OnUpdata(info.realDeltaTime);
        }

        private void RefreshView()
        {
            RefreshStaff();

            // Old buttons are returned to the pool and forgotten before new ones are placed, so
            // each refresh shows at most one button of each kind.
            gm.mgr_pool.Despawn(m_btn_addSpliter);
            gm.mgr_pool.Despawn(m_btn_addMaker);

            m_btn_addSpliter = null;
            m_btn_addMaker = null;

            // Only the first maxSpliter saved slots are considered. With maxSpliter 2 and levels
            // [1, 0, 0], Take gives [1, 0], so the free slot is index 1 and the button sits at
            // station_spliters[1].
            StaffData_FruitSlipter freeSpliter = shop.proxy.data.spliters.Take(shop.proxy.curLevelSetting.maxSpliter).FirstOrDefault(item => item.level == 0);
            StaffData_TeaMaker freeMaker = shop.proxy.data.makers.Take(shop.proxy.curLevelSetting.maxMaker).FirstOrDefault(item => item.level == 0);

            if (freeSpliter is not null)
            {
                m_btn_addSpliter = gm.mgr_pool.Spawn(pfb_btn_add, shop.transform);
                m_btn_addSpliter.transform.position = station_spliters[shop.proxy.data.spliters.IndexOf(freeSpliter)].tr_staffPoint.position;
                m_btn_addSpliter.onClick = AddSpliter;
            }
            if (freeMaker is not null)
            {
                m_btn_addMaker = gm.mgr_pool.Spawn(pfb_btn_add, shop.transform);
                m_btn_addMaker.transform.position = station_makers[shop.proxy.data.makers.IndexOf(freeMaker)].tr_staffPoint.position;
                m_btn_addMaker.onClick = AddMaker;
            }
        }

        private void RefreshStaff()
        {

        }

        private void AddSpliter()
        {
            // Hires by levelling up the first splitter proxy whose level is 0.
            shop.proxy.spliters.FirstOrDefault(item => item.data.level == 0).LevelUp();
        }

        private void AddMaker()
        {
            shop.proxy.makers.FirstOrDefault(item => item.data.level == 0).LevelUp();
        }
    }
}
