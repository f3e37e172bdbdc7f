/*
 * Runs the order-taking staff. It claims one order that needs creating, waits until that order's
 * customer reaches the front of the queue, and fills a 3-second progress bar. It then hands the
 * order on and adds the product price to the money. The claimed id is saved in data.orderID, with
 * 0 meaning none, so SetUp can restore it.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    public sealed class Staff_Order : StaffBase
    {
        public StaffData_Order data => gm.proxy.shop.data.staffOrder;

        private OrderData m_cur = null;
        private float duration = 3f;

        public Staff_Order SetUp()
        {
            img_icon.sprite = gm.mgr_asset.spr_staffOrder;

            m_cur = null;
            if (data.orderID != 0)
            {
                m_cur = shop.ordersCtrl.GetOrderById(data.orderID);
            }

            return this;
        }

        public override void OnUpdata(float delta)
        {
            gameObject.SetActive(gm.mgr_schedule.gameFrameInfo.isOrderTime || !shop.ordersCtrl.isOrderEmpty);

            if (m_cur is null)
            {
                m_cur = shop.ordersCtrl.GetNeedCreateOrder();
                if (m_cur is not null)
                {
                    data.orderID = m_cur.id;
                    m_cur.state = OrderState.Creating;
                    m_cur.step = StepState.Waiting;
                }
            }

            if (m_cur is null)
            {
                progress = 0;
                return;
            }

            ProductionProxy p = shop.proxy.productions.FirstOrDefault(item => item.setting.id == m_cur.product_id);

            if (m_cur.step == StepState.Waiting)
            {
                // Expects a customer holding this order, since First throws if none matches; the
                // front counts as within 10 units of queue position 0.
                Customer customer = shop.ordersCtrl.customers.First(item => item.orderData.id == m_cur.id);
                Vector3 target = shop.ordersCtrl.orderQueue.GetIndexPostion(0);
                if (Vector3.Distance(customer.transform.position, target) < 10)
                {
                    m_cur.step = StepState.Doing;
                    Talk($"一份{p.setting.name}");
                }
            }
            else if (m_cur.step == StepState.Doing)
            {
                // With the 3 s duration at 60 frames per second, progress reaches 1 after about
                // 180 updates.
                m_cur.progress += delta / duration;
                m_cur.progress = Mathf.Min(m_cur.progress, 1);
                progress = m_cur.progress;

                if (m_cur.progress >= 1)
                {
                    m_cur.state = OrderState.Creating;
                    m_cur.step = StepState.Done;

                    // The claim and the bar are cleared right after the order is handed on, so the
                    // next update can claim another order.
                    shop.ordersCtrl.CompleteCreateOrder(m_cur);
                    m_cur = null;
                    data.orderID = 0;
                    progress = 0;

                    gm.proxy.ChangeMoney(p.price);

                    // The cash sound and money tip are skipped while the match game screen is
                    // showing.
                    if (Screen_MatchGame.instance == null || !Screen_MatchGame.instance.isShow)
                    {
                        gm.mgr_audio.PlayShot(gm.mgr_audio.audio_cash, 1f, 1f);
                        gm.mgr_ui.ShowIconTextTip(gm.mgr_asset.spr_money, $"+{p.price}", tr_talk, 0.8f);
                    }
                }
            }
        }
    }
}
