/*
 * Wraps the saved shop data and keeps proxy lists for its ingredients, productions and two staff
 * kinds. The constructor fills in any ingredient, production or staff entry that the asset
 * settings define but the save lacks, adding it to the data as well. It then restores the using
 * list and the main promoted production, and computes the shop level from the total order count.
 * Later, ProductionProxy.AddOrderCount calls RefreshOrderCount, which raises the order and level
 * events. The using list is kept twice, as proxies and as ids in the data, and every change
 * updates both.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Enumerable = System.Linq.Enumerable;

namespace EvlaLio.Games.YLGY
{
    public class MilkTeaShopProxy
    {
        public MilkTeaShopData data { get; set; }

        /// <summary>
        /// Shop level is 1-based, while levelIndex is the 0-based position in shopLevel.list.
        /// </summary>
        public int level => m_levelIndex + 1;
        public int levelIndex => m_levelIndex;
        public long curOrderCount => m_curOrderCount;
        public long totalOrderCount => m_totalOrderCount;
        /// <summary>
        /// Null at the first level. nextLevelSetting is likewise null at the last level.
        /// </summary>
        public ShopLevelSetting lastLevelSetting => m_levelIndex > 0 ? GameManager.instance.mgr_asset.shopLevel.list[m_levelIndex - 1] : null;
        public ShopLevelSetting curLevelSetting => GameManager.instance.mgr_asset.shopLevel.list[m_levelIndex];

        public ShopLevelSetting nextLevelSetting => m_levelIndex < GameManager.instance.mgr_asset.shopLevel.list.Count - 1
            ? GameManager.instance.mgr_asset.shopLevel.list[m_levelIndex + 1]
            : null;

        public ShopLocationSetting location => GameManager.instance.mgr_asset.shopLocation.list[data.location];
        public ProductionProxy mainlyPopularize => m_mainlyPopularize;

        int m_levelIndex;
        ProductionProxy m_mainlyPopularize;

        List<IngredientProxy> m_ingredients = new();
        List<ProductionProxy> m_productions = new();
        List<StaffProxy_Spliter> m_spliters = new();
        List<StaffProxy_Maker> m_makers = new();

        public List<IngredientProxy> ingredients => m_ingredients;
        public List<ProductionProxy> productions => m_productions;
        public List<ProductionProxy> usingProductions => m_usingProductions;

        /// <summary>
        /// 意思是果肉处理岗
        /// </summary>
        public List<StaffProxy_Spliter> spliters => m_spliters;

        /// <summary>
        /// 意思是奶茶合成岗
        /// </summary>
        public List<StaffProxy_Maker> makers => m_makers;

        /// <summary>
        /// Assigning this public field directly skips the string write-back; the property below
        /// updates both.
        /// </summary>
        public DateTime m_lastFreeLotteryTime;

        public DateTime lastFreeLotteryTime
        {
            get => m_lastFreeLotteryTime;
            set
            {
                m_lastFreeLotteryTime = value;
                data.lastFreeLotteryTime = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        long m_totalOrderCount;

        long m_curOrderCount;

        public event Action evt_onOrderCountChanged;
        public event Action evt_onLevelChanged;

        public event Action evt_onUsingProductionChanged;
        public event Action evt_onMainlyPopularizeChanged;

        public event Action evt_onAnyProductionLevelChanged;
        public event Action evt_onAnyStaffLevelChanged;

        public MilkTeaShopProxy(MilkTeaShopData data)
        {
            this.data = data;
            // Assigned through the property, so the saved string is rewritten in invariant format
            // right away. An empty string becomes default(DateTime).
            lastFreeLotteryTime =
                string.IsNullOrEmpty(data.lastFreeLotteryTime) ? default : Convert.ToDateTime(data.lastFreeLotteryTime, CultureInfo.InvariantCulture);

            //——————————————————————————————————————————————————
            //原料
            m_ingredients.Clear();
            foreach (var item in data.ingredients)
            {
                var proxy = new IngredientProxy(item);
                m_ingredients.Add(proxy);
            }

            foreach (var item in GameManager.instance.mgr_asset.ingredient.list)
            {
                //如果没有则添加
                if (Enumerable.FirstOrDefault(m_ingredients, ing => ing.setting == item) == null)
                {
                    var ingredientData = new IngredientData() { id = item.id, count = 0 };
                    var proxy = new IngredientProxy(ingredientData);
                    data.ingredients.Add(ingredientData);
                    m_ingredients.Add(proxy);
                }
            }

            // Only the proxy list is sorted by setting id; data.ingredients keeps its order.
            m_ingredients = Enumerable.OrderBy(m_ingredients, item => item.setting.id).ToList();

            //——————————————————————————————————————————————————
            //产品

            m_productions.Clear();
            foreach (var item in data.productions)
            {
                // ProductionProxy resolves its ingredients from this shop's ingredients, so the
                // ingredient list must be complete before this point.
                var proxy = new ProductionProxy(item, this);
                m_productions.Add(proxy);
            }

            foreach (var item in GameManager.instance.mgr_asset.production.list)
            {
                //如果没有则添加
                if (Enumerable.FirstOrDefault(m_productions, ing => ing.setting == item) == null)
                {
                    var productionData = new ProductionData() { id = item.id };
                    var proxy = new ProductionProxy(productionData, this);
                    data.productions.Add(productionData);
                    m_productions.Add(proxy);
                }
            }

            // Sorted by descending RarityIndex. OrderBy is stable, so productions of equal rarity
            // keep their earlier order.
            m_productions = Enumerable.OrderBy(m_productions, item => -item.setting.RarityIndex).ToList();
            // m_usingProductions is declared further down, but field initializers run before the
            // constructor body, so the list already exists here.
            using (var ie = data.usingProductions.GetEnumerator())
            {
                while (ie.MoveNext())
                {
                    var item = ie.Current;
                    ProductionProxy find = Enumerable.FirstOrDefault(m_productions, pd => pd.setting.id == item);
                    if (find == null)
                    {
                        throw new Exception("存档错误:正在使用的产品中出现未解锁产品!");
                    }

                    m_usingProductions.Add(find);
                }
            }

            if (data.mainlyPopularize == -1)
            {
                m_mainlyPopularize = null;
            }
            else
            {
                // If the saved id is not among the using productions, this sets the main one to
                // null and writes -1. The check below then falls back to the first using
                // production, or stays null if none are in use.
                SetMainlyPopularize(usingProductions.FirstOrDefault(item => item.setting.id == data.mainlyPopularize));
            }

            if (mainlyPopularize == null)
            {
                SetMainlyPopularize(usingProductions.FirstOrDefault());
            }

            //——————————————————————————————————————————————————
            //服务员

            for (int i = 0; i < GameManager.c_MaxStaffCount_Spliter; i++)
            {
                // Pads the saved staff list up to the maximum count. A longer saved list is not
                // trimmed.
                if (i >= data.spliters.Count)
                {
                    data.spliters.Add(new StaffData_FruitSlipter());
                }
            }

            int index = 0;
            foreach (var item in data.spliters)
            {
                var proxy = new StaffProxy_Spliter(item, this);
                // Staff info is assigned by position, so staffInfo_spliter.list needs at least as
                // many entries as data.spliters.
                proxy.staffInfo = GameManager.instance.mgr_asset.staffInfo_spliter.list[index++];
                m_spliters.Add(proxy);
            }


            for (int i = 0; i < GameManager.c_MaxStaffCount_Maker; i++)
            {
                if (i >= data.makers.Count)
                {
                    data.makers.Add(new StaffData_TeaMaker());
                }
            }

            index = 0;
            foreach (var item in data.makers)
            {
                var proxy = new StaffProxy_Maker(item, this);
                proxy.staffInfo = GameManager.instance.mgr_asset.staffInfo_maker.list[index++];
                m_makers.Add(proxy);
            }

            // No handler can be attached while the constructor runs, so any events raised here
            // reach nothing.
            RefreshOrderCount();
        }

        public void ChangeIngredientCount(int id, int delta)
        {
            // First throws InvalidOperationException when no ingredient has this id.
            var find = Enumerable.First(m_ingredients, item => item.setting.id == id);
            find.ChangeCount(delta);
        }

        public ProductionProxy GetRandomProduction()
        {
            // The weights 80/15/5 go to RandomByWeight. Its result is compared with RarityIndex to
            // pick the pool, and TakeRandom picks one production from it.
            List<int> poolWeights = new List<int>() { 80, 15, 5 };
            int rarity = GameUtil.RandomByWeight(poolWeights);

            return GameUtil.TakeRandom(productions.Where(item => item.setting.RarityIndex == rarity).ToList());
        }

        List<ProductionProxy> m_usingProductions = new();

        /// <summary>
        /// 会在添加时判断
        /// </summary>
        /// <param name="production"></param>
        public void AddUsingProduction(ProductionProxy production)
        {
            // Duplicates are logged and ignored.
            if (m_usingProductions.Contains(production))
            {
                UnityEngine.Debug.LogError("产品已经在使用中,无需重复添加");
                return;
            }

            if (m_usingProductions.Count == GameManager.c_usingCount)
            {
                // At capacity, the most recently added production is removed first. That may also
                // move the main promoted production.
                RemoveUsingProduction(m_usingProductions.Last());
            }
            else if (m_usingProductions.Count > GameManager.c_usingCount)
            {
                throw new Exception("存档错误, 使用中产品超出限制");
            }

            m_usingProductions.Add(production);
            // The data keeps the setting id in the same order as the proxy list.
            data.usingProductions.Add(production.setting.id);
            evt_onUsingProductionChanged?.Invoke();

            if (mainlyPopularize == null)
            {
                // Adding to an empty list makes the new production the main one.
                SetMainlyPopularize(this.m_usingProductions.FirstOrDefault());
            }
        }

        /// <summary>
        /// 会在移除时判断
        /// </summary>
        /// <param name="production"></param>
        public void RemoveUsingProduction(ProductionProxy production)
        {
            if (!m_usingProductions.Contains(production))
            {
                UnityEngine.Debug.LogError("产品不在使用列表中,无法移除");
                return;
            }

            m_usingProductions.Remove(production);
            // List.Remove takes out only the first matching id.
            data.usingProductions.Remove(production.setting.id);
            evt_onUsingProductionChanged?.Invoke();

            //如果是移除的主推,看看还能不能设置新的主推
            if (production == mainlyPopularize)
            {
                // The main one moves to the first remaining using production, or to null when none
                // are left.
                SetMainlyPopularize(m_usingProductions.FirstOrDefault());
            }
        }

        public void SetMainlyPopularize(ProductionProxy production)
        {
            // A production that is not in use is ignored silently. Null is accepted and clears the
            // main production, saving -1.
            if (production != null && !m_usingProductions.Contains(production))
            {
                return;
            }

            m_mainlyPopularize = production;
            data.mainlyPopularize = mainlyPopularize == null ? -1 : mainlyPopularize.setting.id;
            evt_onMainlyPopularizeChanged?.Invoke();
        }

        /// <summary>
        /// 指示等级变化了,主要用于同步monobeh的变化
        /// </summary>
        public void HasAnyProductionLevelChanged()
        {
            evt_onAnyProductionLevelChanged?.Invoke();
        }

        public void RefreshOrderCount()
        {
            // The old values are cached so each event fires only when its value actually changed.
            int cache_index = m_levelIndex;
            var cache_count = m_totalOrderCount;
            this.m_totalOrderCount = GetTotalOrder();
            this.m_levelIndex = GetLevelFromOrder(m_totalOrderCount);
            this.m_curOrderCount = GetCurOrderCountFromOrder(m_totalOrderCount);

            if (cache_count != m_totalOrderCount)
            {
                evt_onOrderCountChanged?.Invoke();
            }

            if (cache_index != m_levelIndex)
            {
                evt_onLevelChanged?.Invoke();
            }
        }


        public void InvokeAnyStaffLevelChanged()
        {
            evt_onAnyStaffLevelChanged?.Invoke();
        }

        long GetTotalOrder()
        {
            long total = 0;
            foreach (var item in productions)
            {
                total += item.data.orderCount;
            }

            return total;
        }

        static int GetLevelFromOrder(long totalOrderCount)
        {
            // Walks the level thresholds, subtracting each levelUpOrder. The last level has no
            // threshold. Example: thresholds 10, 20, 30 over four levels and 25 orders: 25 ≥ 10
            // leaves 15, then 15 < 20 gives index 1.
            for (int i = 0; i < GameManager.instance.mgr_asset.shopLevel.list.Count - 1; i++)
            {
                var item = GameManager.instance.mgr_asset.shopLevel.list[i];

                if (totalOrderCount < item.levelUpOrder)
                {
                    return i;
                }

                totalOrderCount -= item.levelUpOrder;
            }

            return GameManager.instance.mgr_asset.shopLevel.list.Count - 1;
        }

        static long GetCurOrderCountFromOrder(long totalOrderCount)
        {
            // Same walk as GetLevelFromOrder, but returns the remainder. In that example it
            // returns 15. At the last level, all leftover orders add up here.
            for (int i = 0; i < GameManager.instance.mgr_asset.shopLevel.list.Count - 1; i++)
            {
                var item = GameManager.instance.mgr_asset.shopLevel.list[i];

                if (totalOrderCount < item.levelUpOrder)
                {
                    return totalOrderCount;
                }

                totalOrderCount -= item.levelUpOrder;
            }

            return totalOrderCount;
        }
    }
}
