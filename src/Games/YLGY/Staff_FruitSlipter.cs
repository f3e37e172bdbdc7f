/*
 * Runs a fruit splitter. It claims orders that need splitting, walks to fetch three ingredients
 * and spends them, fills a progress bar over the level's duration, and then shows one bowl per
 * finished order until a tea maker takes it through TakeOrder. Owned orders are kept as OrderData
 * in m_orders and as ids in the saved data.orders, and the two are changed together.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public sealed class Staff_FruitSlipter : StaffBase
    {
        /// <summary>
        /// Finished orders stay here until taken, so they still count toward
        /// c_MaxSpliterOrderCount.
        /// </summary>
        private List<OrderData> m_orders = new List<OrderData>();
        private OrderData m_cur = null;
        private Tween m_twn = null;

        public StaffData_FruitSlipter data => proxy.data;
        public StaffProxy_Spliter proxy { get; set; }

        public Staff_FruitSlipter SetUp(StaffProxy_Spliter proxy, StationBase station)
        {
            ClearHand();
            ClearResult();
            m_orders.Clear();
            this.proxy = proxy;
            this.station = station;
            if (data is null) return this;

            img_icon.sprite = gm.mgr_asset.spr_satffSpliter;
            if (data.level == 0)
            {
                gameObject.SetActive(false);
                return this;
            }

            gameObject.SetActive(true);
            // Rebuilds the runtime list from the saved ids; ids that the orders controller cannot
            // resolve are logged and skipped.
            foreach (int id in data.orders)
            {
                OrderData o = shop.ordersCtrl.GetOrderById(id);
                if (o != null)
                {
                    m_orders.Add(o);
                }
                else
                {
                    Debug.LogError("未找到员工的订单:" + id);
                }
            }

            RefreshResult();
            return this;
        }

        public override void OnUpdata(float delta)
        {
            // Shown during order time or while orders remain, but hidden right below whenever
            // there is no data or the staff is unhired (level 0).
            gameObject.SetActive(gm.mgr_schedule.gameFrameInfo.isOrderTime || !shop.ordersCtrl.isOrderEmpty);
            if (data is null || data.level == 0)
            {
                gameObject.SetActive(false);
            }

            if (data is null || data.level == 0) return;

            // The working order is the first owned one that is still waiting or being split;
            // finished ones are passed over.
            m_cur = m_orders.FirstOrDefault(item => item.state == OrderState.Spliting && (item.step == StepState.Waiting || item.step == StepState.Doing));

            // Claims a new order only when idle and below the cap. For example, with a cap of 2
            // and two finished bowls waiting for a maker, nothing new is claimed.
            if (m_cur == null && m_orders.Count < GameManager.c_MaxSpliterOrderCount)
            {
                m_cur = shop.ordersCtrl.GetNeedSplitOrder();
                if (m_cur is not null)
                {
                    m_orders.Add(m_cur);
                    data.orders.Add(m_cur.id);
                    m_cur.state = OrderState.Spliting;
                    m_cur.step = StepState.Waiting;
                    m_cur.progress = 0;
                }
            }

            if (m_cur is null)
            {
                progress = 0;
                return;
            }

            // The fetch sequence is built once, then advanced by delta each frame until its
            // completion callback clears m_twn.
            if (m_cur.step == StepState.Waiting)
            {
                if (m_twn == null)
                {
                    progress = 0;
                    m_twn = StartOrderTween();
                    m_twn.OnComplete(() =>
                    {
                        ClearHand();
                        var ings = gm.mgr_asset.production.id_map[m_cur.product_id].IngredientSettings;
                        // One of each of the three ingredients is spent only when the fetch
                        // finishes, so the product must list at least three ingredient settings.
                        shop.proxy.ChangeIngredientCount(ings[0].id, -1);
                        shop.proxy.ChangeIngredientCount(ings[1].id, -1);
                        shop.proxy.ChangeIngredientCount(ings[2].id, -1);
                        m_cur.state = OrderState.Spliting;
                        m_cur.step = StepState.Doing;
                        m_cur.progress = 0;
                        progress = m_cur.progress;

                        m_twn = null;
                    });
                }

                m_twn.ManualUpdate(delta, delta);
            }
            else if (m_cur.step == StepState.Doing)
            {
                // Progress grows by delta over the level's duration. With duration 4 and 0.5 s
                // frames it rises 0.125 per frame, is clamped to 1, and reaches exactly 1 after 8
                // frames.
                m_cur.progress += delta / proxy.curLevelSetting.duration;
                m_cur.progress = Mathf.Min(m_cur.progress, 1);
                progress = m_cur.progress;

                if (m_cur.progress == 1)
                {
                    m_cur.state = OrderState.Spliting;
                    m_cur.step = StepState.Done;

                    RefreshResult();
                }
            }
        }

        public void TakeOrder(OrderData order)
        {
            if (!m_orders.Contains(order)) throw new System.Exception("这个订单不属于该员工, 不应该从该员工拿走订单");

            m_orders.Remove(order);
            data.orders.Remove(order.id);
            RefreshResult();
        }

        private Tween StartOrderTween()
        {
            var ings = gm.mgr_asset.production.id_map[m_cur.product_id].IngredientSettings;

            Sequence seq = DOTween.Sequence();

            // Walks vertically from the station to the fruit shelf, spends 0.5 s per ingredient,
            // then walks back.
            seq.Append(MoveToTarget_Y(station.tr_staffPoint, shop.staffsCtrl.tr_getFruit));
            ClearHand();
            for (int i = 0; i < 3; i++)
            {
                IngredientSetting _ing = ings[i];
                // An empty 0.5 s tween used as a timed step. Its OnStart puts the ingredient in
                // hand and shows a "-1" tip over the storage slot holding that ingredient.
                seq.Append(DOTween.To(() => 0, (x) => { }, 0, 0.5f)
                                  .OnStart(() =>
                                  {
                                      AddHand(_ing.Icon);
                                      StorageSlot slot = shop.uiCtrl.storageSlots.FirstOrDefault(item => item.proxy.setting == _ing);
                                      gm.mgr_ui.ShowIconTextTip(_ing.Icon, "-1", slot.transform, 0.8f);
                                  }));
            }
            seq.Append(MoveToTarget_Y(shop.staffsCtrl.tr_getFruit, station.tr_staffPoint));

            seq.SetUpdate(UpdateType.Manual);
            return seq;
        }

        private void RefreshResult()
        {
            ClearResult();
            // An order is ready when it is split and done, or already claimed by a maker but not
            // yet taken; each ready order gets one split-fruit bowl at the result point.
            var readyOrders = m_orders.Where(item => (item.state == OrderState.Spliting && item.step == StepState.Done)
                                        || (item.state == OrderState.Making && item.step == StepState.Waiting)).ToList();
            readyOrders.ForEach(item =>
            {
                FruitBowl bowl = gm.mgr_pool.Spawn(shop.staffsCtrl.pfb_fruitBowl, tr_result);
                bowl.SetUp(shop.staffsCtrl.spr_splite);
                m_results.Add(bowl);
            });
        }
    }
}
