/*
 * Runs a tea maker. It claims orders ready for making, walks to the splitter that holds the split
 * fruit and takes the order from it, then fills a progress bar over the level's duration. It shows
 * the product icon until the order is taken. As with the splitter, owned orders live in m_orders
 * and as ids in data.orders, and finished ones stay, counting toward c_MaxMakerOrderCount, until
 * TakeOrder removes them.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public sealed class Staff_TeaMaker : StaffBase
    {
        public StaffData_TeaMaker data => proxy.data;
        public StaffProxy_Maker proxy { get; set; }

        private List<OrderData> m_orders = new List<OrderData>();
        private OrderData m_cur = null;
        private Tween m_twn = null;


        public Staff_TeaMaker SetUp(StaffProxy_Maker proxy, StationBase station)
        {
            ClearHand();
            ClearResult();
            m_orders.Clear();
            this.proxy = proxy;
            this.station = station;
            if (data is null)
            {
                return this;
            }

            img_icon.sprite = gm.mgr_asset.spr_staffMaker;
            if (data.level == 0)
            {
                gameObject.SetActive(false);
                return this;
            }

            gameObject.SetActive(true);
            foreach (int id in data.orders)
            {
                m_orders.Add(shop.ordersCtrl.GetOrderById(id));
            }

            RefreshResult();
            return this;
        }

        public override void OnUpdata(float delta)
        {
            gameObject.SetActive(gm.mgr_schedule.gameFrameInfo.isOrderTime || !shop.ordersCtrl.isOrderEmpty);
            if (data is null || data.level == 0)
            {
                gameObject.SetActive(false);
            }

            if (data is null || data.level == 0) return;

            // The working order is the first owned one that is still waiting or being made.
            m_cur = m_orders.FirstOrDefault(item => item.state == OrderState.Making && (item.step == StepState.Waiting || item.step == StepState.Doing));

            //从队列中分配订单
            if (m_cur == null && m_orders.Count < GameManager.c_MaxMakerOrderCount)
            {
                m_cur = shop.ordersCtrl.GetNeedMakeOrder();
                if (m_cur is not null)
                {
                    m_orders.Add(m_cur);
                    data.orders.Add(m_cur.id);
                    m_cur.state = OrderState.Making;
                    m_cur.step = StepState.Waiting;
                    m_cur.progress = 0;
                }
            }

            if (m_cur is null)
            {
                progress = 0;
                return;
            }

            if (m_cur.step == StepState.Waiting)
            {
                if (m_twn == null)
                {
                    progress = 0;
                    // The supplier is found through the saved ids in each splitter's data. When no
                    // splitter holds the order, the walk is skipped and making starts at once.
                    Staff_FruitSlipter spliter = shop.staffsCtrl.spliters.FirstOrDefault(item => item.data.orders.Contains(m_cur.id));
                    if (spliter == null)
                    {
                        Debug.Log($"制作员拿到订单,但是没找到上家是谁:id {m_cur.id}; 转为直接开做");
                        m_cur.step = StepState.Doing;
                        return;
                    }

                    ClearHand();
                    Sequence seq = DOTween.Sequence();

                    // Goes vertically and then horizontally to the splitter's take point, and
                    // comes back by retracing X and then Y.
                    seq.Append(MoveToTarget_Y(station.tr_staffPoint, spliter.station.tr_takePoint));
                    seq.Append(MoveToTarget_X(station.tr_staffPoint, spliter.station.tr_takePoint)
                                .OnComplete(() =>
                                {
                                    // Taking the order here removes it from the splitter and from
                                    // the splitter's bowl display while the maker carries the
                                    // split fruit.
                                    spliter.TakeOrder(m_cur);
                                    AddHand(shop.staffsCtrl.spr_splite);
                                }));

                    seq.Append(MoveToTarget_X(spliter.station.tr_takePoint, station.tr_staffPoint));
                    seq.Append(MoveToTarget_Y(spliter.station.tr_takePoint, station.tr_staffPoint)
                                .OnComplete(() =>
                                {
                                    // The order is marked Doing only after the maker returns;
                                    // clearing m_twn lets a later waiting order get a fresh
                                    // sequence.
                                    m_cur.state = OrderState.Making;
                                    m_cur.step = StepState.Doing;

                                    ClearHand();
                                    m_twn = null;
                                }));
                    m_twn = seq.SetUpdate(UpdateType.Manual);
                }
                // Advanced by the frame's delta; the completion callbacks above run inside this
                // call.
                m_twn.ManualUpdate(delta, delta);
            }
            else if (m_cur.step == StepState.Doing)
            {
                // Uses the same clamped progress as the splitter. For example, duration 5 with 1 s
                // frames reaches 1 after 5 updates, and then the order is Done and its bowl
                // appears.
                m_cur.progress += delta / proxy.curLevelSetting.duration;
                m_cur.progress = Mathf.Min(m_cur.progress, 1);
                progress = m_cur.progress;

                if (m_cur.progress == 1)
                {
                    m_cur.state = OrderState.Making;
                    m_cur.step = StepState.Done;

                    RefreshResult();
                }
            }
        }

        public void TakeOrder(OrderData order)
        {
            // Throws for orders this maker does not own; otherwise the order is dropped from both
            // lists and the bowls are redrawn.
            if (!m_orders.Contains(order)) throw new System.Exception("这个订单不属于该员工, 不应该从该员工拿走订单");

            m_orders.Remove(order);
            data.orders.Remove(order.id);
            RefreshResult();
        }

        private void RefreshResult()
        {
            ClearResult();
            // An order is ready when it is made and done, or already moved to Pop and waiting.
            // Each bowl shows its product's icon, which must exist in the shop's productions.
            var readyOrders = m_orders.Where(item => (item.state == OrderState.Making && item.step == StepState.Done)
                                        || (item.state == OrderState.Pop && item.step == StepState.Waiting)).ToList();
            readyOrders.ForEach(item =>
            {
                FruitBowl bowl = gm.mgr_pool.Spawn(shop.staffsCtrl.pfb_fruitBowl, tr_result);
                ProductionProxy p = shop.proxy.productions.First(itemPd => itemPd.setting.id == item.product_id);
                bowl.SetUp(p.setting.Icon);
                m_results.Add(bowl);
            });
        }
    }
}
