/*
 * Manages the shop's order list and the customers tied to it. An arriving customer becomes an
 * order only during order time, while capacity remains, a listed product exists and its
 * ingredients suffice; otherwise the customer walks past. Queued customers line up along the queue
 * layout, and once their order finishes creating they walk to their seat. Orders advance through
 * Creating, Spliting and Making states, each with a step, and the GetNeed lookups return the first
 * order at each hand-off. PopOrder drops a finished order and its customer.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    [Serializable]
    public class OrdersCtrl
    {
        public PadStackLayout orderQueue;
        protected static GameManager gm => GameManager.instance;
        protected static Screen_MilkTeaShop shop => Screen_MilkTeaShop.instance;
        /// <summary>
        /// m_queue holds customers still in line, in arrival order, and a customer's index in it
        /// sets their queue slot; m_customers holds every customer with an order, seated or not.
        /// </summary>
        List<Customer> m_queue = new List<Customer>();
        List<Customer> m_customers = new List<Customer>();
        /// <summary>
        /// Numbers orders in creation order and restarts at 1 when OnUpdate sees a day change.
        /// </summary>
        int m_rank = 1;

        public List<Customer> customers => m_customers;

        public bool isOrderEmpty => shop.proxy.data.orders.Count == 0;

        public void OnInit()
        {
        }

        public void OnShow()
        {
            int i = 0;
            gm.data.shop.orders.ForEach(item =>
            {
                var customer = shop.rolesCtrl.SpawnRole();
                customer.SetUp(item.role);
                customer.orderData = item;
                // Only orders still being created whose step is not Done stand in the queue; every
                // other order's customer is placed straight at its seat.
                if (item.state == OrderState.Creating && item.step != StepState.Done)
                {
                    // i advances only for queued customers, so slots stay contiguous: if the first
                    // and third saved orders are queued, they take slots 0 and 1.
                    customer.transform.position = orderQueue.GetIndexPostion(i++);
                    m_queue.Add(customer);
                }
                else
                {
                    var seat = shop.rolesCtrl.seats[item.seat];
                    customer.transform.position = seat.tr_seat.position;
                }

                m_customers.Add(customer);
            });
        }

        public void OnHide()
        {
        }

        public void OnUpdate(GameFrameInfo info)
        {
            if (info.isDayChanged)
            {
                m_rank = 1;
            }
        }

        public void AddCustomerToOrderQueue(Customer customer)
        {
            if (!TryPushOrderByRole(customer.roleData, out var order))
            {
                customer.Passerby();
                return;
            }

            customer.orderData = order;
            m_queue.Add(customer);
            m_customers.Add(customer);
            // Re-tweens the whole queue so the new arrival walks to the slot matching its index.
            RefreshCustomerBehaviour();
        }

        public void CompleteCreateOrder(OrderData order)
        {
            // First throws if no queued customer holds this order id, so the order's customer must
            // still be in m_queue.
            var customer = m_queue.First(item => item.orderData.id == order.id);
            m_queue.Remove(customer);
            // Removing the customer shifts everyone behind it up one slot, so the queue is
            // re-tweened.
            RefreshCustomerBehaviour();
            var seat = shop.rolesCtrl.seats[order.seat];
            // The path runs horizontally toward the seat entrance, then vertically, then
            // horizontally onto the seat; the sequence uses manual update, so it advances only
            // when DOTween is updated manually.
            var seq = DOTween.Sequence();
            seq.Append(customer.MoveToTarget_X(orderQueue.transform, seat.tr_in));
            seq.Append(customer.MoveToTarget_Y(orderQueue.transform, seat.tr_in));
            seq.Append(customer.MoveToTarget_X(seat.tr_in, seat.tr_seat));
            customer.twn = seq.SetUpdate(UpdateType.Manual).OnComplete(() => { customer.twn = null; });
        }

        void RefreshCustomerBehaviour()
        {
            int i = 0;
            m_queue.ForEach(item =>
            {
                // Kill(false) stops a running move without snapping to its end, so the new move
                // starts from where the customer currently stands.
                item.twn?.Kill(false);
                item.twn = item.MoveToTarget_Y(orderQueue.GetIndexPostion(i++).y);
            });
        }

        OrderData CreateOrder(int product_type, RoleData customer)
        {
            // Random.Range with int bounds excludes the maximum, so ids run from 1 to int.MaxValue
            // - 1; a clash with an existing order redraws recursively.
            var id = UnityEngine.Random.Range(1, int.MaxValue);
            if (GetOrderById(id) != null)
            {
                return CreateOrder(product_type, customer);
            }

            // Takes the first seat index with no order; if every seat were taken the loop would
            // end on the last index, but TryPushOrderByRole rejects a full list before this is
            // reached.
            int seat = 0;
            for (int i = 0; i < GameManager.c_OrderCount; i++)
            {
                seat = i;
                if (GetOrderBySeat(seat) == null)
                {
                    break;
                }
            }

            return new OrderData()
            {
                id = id,
                product_id = product_type,
                seat = seat,
                role = customer,
                rank = m_rank++,
                state = OrderState.Creating,
                step = StepState.Waiting,
                progress = 0,
            };
        }

        public OrderData GetOrderById(int id) => shop.proxy.data.orders.FirstOrDefault(item => item.id == id);
        public OrderData GetOrderBySeat(int seat) => shop.proxy.data.orders.FirstOrDefault(item => item.seat == seat);

        /// <summary>
        /// Creating/Waiting orders need creating, Creating/Done need splitting, Spliting/Done need
        /// making and Making/Done are ready to pop; each lookup returns null when nothing matches.
        /// </summary>
        public OrderData GetNeedCreateOrder()
        {
            return shop.proxy.data.orders.FirstOrDefault(item =>
                item.state == OrderState.Creating && item.step == StepState.Waiting);
        }

        public OrderData GetNeedSplitOrder()
        {
            return shop.proxy.data.orders.FirstOrDefault(item =>
                item.state == OrderState.Creating && item.step == StepState.Done);
        }

        public OrderData GetNeedMakeOrder()
        {
            return shop.proxy.data.orders.FirstOrDefault(item =>
                item.state == OrderState.Spliting && item.step == StepState.Done);
        }

        public OrderData GetNeedPopOrder()
        {
            return shop.proxy.data.orders.FirstOrDefault(item =>
                item.state == OrderState.Making && item.step == StepState.Done);
        }

        bool TryPushOrderByRole(RoleData role, out OrderData order)
        {
            order = null;
            // Checks run in order: order time, capacity, a listed product, then ingredients; any
            // failure returns false with order left null.
            if (!gm.mgr_schedule.gameFrameInfo.isOrderTime)
            {
                return false;
            }

            if (shop.proxy.data.orders.Count == GameManager.c_OrderCount)
            {
                UnityEngine.Debug.Log("订单满了");
                return false;
            }

            //随机从已上架奶茶中选择一款作为顾客本次订单
            var production = GameUtil.TakeRandom(shop.proxy.usingProductions);
            if (production == null)
            {
                UnityEngine.Debug.Log("顾客: 什么奶茶都没上架");
                return false;
            }

            //判断原料是否足够制作该奶茶
            if (!IsProductionCanMade(production))
            {
                return false;
            }

            var product_type = production.setting.id;
            order = CreateOrder(product_type, role);
            // The order reaches the data list only after every check has passed.
            PushOrder(order);
            return true;
        }

        //提交订单，顾客开始走店
        void PushOrder(OrderData order)
        {
            shop.proxy.data.orders.Add(order);
            UnityEngine.Debug.Log($"添加订单:{order}");
        }

        //订单就绪，取出奶茶并“结账”
        public void PopOrder(OrderData order)
        {
            UnityEngine.Debug.Log($"订单完成:{order.id}");
            shop.proxy.data.orders.Remove(order);
            // First throws if the product id is not among the shop's productions; one completed
            // order is credited to that product.
            shop.proxy.productions.First(item => item.setting.id == order.product_id).AddOrderCount(1);
            var customer = customers.FirstOrDefault(item => item.orderData.id == order.id);
            // The order is removed even when no customer matches, and Remove with null then
            // removes nothing.
            if (customer == null)
            {
                Debug.LogError("未找到订单对应的顾客");
            }

            customers.Remove(customer);
        }

        public bool IsProductionCanMade(ProductionProxy production)
        {
            //统计所有待制作订单的原料
            var willTakeMap = new Dictionary<IngredientProxy, int>();
            // Reserves ingredients for every order still in Creating state, one unit per
            // occurrence in its product's ingredient list.
            shop.proxy.data.orders.Where(item => item.state == OrderState.Creating).ToList().ForEach(o =>
            {
                var ingrs = shop.proxy.productions.First(item => item.setting.id == o.product_id).ingredients;
                foreach (var item in ingrs)
                {
                    if (willTakeMap.TryGetValue(item, out var count))
                    {
                        willTakeMap[item] = count + 1;
                    }
                    else
                    {
                        willTakeMap[item] = 1;
                    }
                }
            });

            //计算是否足够制作当前订单
            foreach (var item in production.ingredients)
            {
                willTakeMap.TryGetValue(item, out var useCount);
                // Example: stock 3 and two Creating orders each using this ingredient once leave
                // 1, so a product listing it twice needs 2 and is refused.
                var remainCount = item.data.count - useCount;
                // Counts how often this ingredient appears in the candidate product, so a product
                // listing it twice needs two units.
                var needCount = production.ingredients.Where(t => t == item).Count();
                UnityEngine.Debug.Log($"need count:{needCount}");
                if (needCount > remainCount)
                {
                    //需要的原料数量大于剩余数量，当前订单不能制作
                    return false;
                }
            }

            return true;
        }
    }
}
