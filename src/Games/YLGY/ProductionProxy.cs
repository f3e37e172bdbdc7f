/*
 * Wraps saved production data and reads per-rarity tables for level-up costs, prices and
 * achievement requests and rewards. Experience is stored cumulatively, and the current-level
 * figures are derived by subtracting the costs of completed levels. A level-0 production levels up
 * by itself the first time it has enough experience. Changes to the order count refresh the shop's
 * totals and level.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvlaLio.Games.YLGY
{
    public class ProductionProxy
    {
        public MilkTeaShopProxy shop { get; set; }
        public ProductionData data { get; set; }
        public ProductionSetting setting { get; set; }
        public List<IngredientProxy> ingredients { get; set; }

        /// <summary>
        /// Entry i is the experience cost to go from level i to level i+1.
        /// </summary>
        public List<int> levelUpCasts => setting.Rarity.LevelUpCasts;

        public int exp_cur
        {
            get
            {
                // Example: costs 10, 20, 30 at level 2 with 35 total exp gives 35 - (10+20) = 5.
                int exCache = 0;
                for (int i = 0; i < data.level; i++)
                {
                    exCache += this.levelUpCasts[i];
                }

                return data.exp - exCache;
            }
        }

        public int exp_max
        {
            // Clamped, so at max level it still returns the last cost.
            get { return levelUpCasts[System.Math.Min(data.level, levelUpCasts.Count - 1)]; }
        }

        public int level => data.level;
        /// <summary>
        /// Max level equals the number of cost entries.
        /// </summary>
        public bool isMaxLevel => level == this.levelUpCasts.Count;
        /// <summary>
        /// The &amp;&amp; short-circuits, so levelUpCasts[level] is never read at max level, where
        /// that index would be out of range.
        /// </summary>
        public bool isCanLevelUp => isMaxLevel == false && exp_cur >= levelUpCasts[level];
        /// <summary>
        /// Levels 0 and 1 both use Prices[0]. Level n otherwise uses Prices[n-1].
        /// </summary>
        public int price => setting.Rarity.Prices[System.Math.Max(data.level - 1, 0)];
        /// <summary>
        /// Returns 0 once the level reaches the end of the price table.
        /// </summary>
        public int price_nextLevel => data.level >= setting.Rarity.Prices.Count ? 0 : setting.Rarity.Prices[data.level];

        public int achieveRequest => setting.Rarity.AchieveRequests[System.Math.Min(data.achive, setting.Rarity.AchieveRequests.Count - 1)];

        public int achieveReward => setting.Rarity.AchieveRewards[System.Math.Min(data.achive, setting.Rarity.AchieveRewards.Count - 1)];

        /// <summary>
        /// Turns false once achive passes the end of the request table. achieveRequest itself is
        /// clamped to the last entry.
        /// </summary>
        public bool isCanAchieve => data.achive < setting.Rarity.AchieveRequests.Count && data.orderCount >= achieveRequest;

        public event System.Action evt_onExpChanged;
        public event System.Action evt_onLevelChanged;
        public event System.Action evt_onOrderCountChanged;

        public ProductionProxy(ProductionData data, MilkTeaShopProxy shop)
        {
            this.data = data;
            this.shop = shop;
            this.setting = GameManager.instance.mgr_asset.production.id_map[data.id];
            // First throws if the shop has no matching ingredient proxy, so the shop must build
            // its ingredients before its productions.
            ingredients = setting.IngredientSettings.Select(ing => shop.ingredients.First(item => item.setting == ing)).ToList();
        }

        public void AddExp(int delta)
        {
            data.exp += delta;
            evt_onExpChanged?.Invoke();

            //0级产品第一次满足升级条件
            if (data.level == 0 && this.isCanLevelUp == true)
            {
                this.LevelUp();
            }
        }

        public void AddOrderCount(int delta)
        {
            data.orderCount += delta;
            evt_onOrderCountChanged?.Invoke();
            // Recomputes the shop's total orders and level; the shop raises its own events if they
            // changed.
            shop.RefreshOrderCount();
        }

        public void LevelUp()
        {
            // Refuses silently unless isCanLevelUp holds, so it never passes max level.
            if (isCanLevelUp == false)
            {
                return;
            }

            data.level++;
            evt_onLevelChanged?.Invoke();
            this.shop.HasAnyProductionLevelChanged();
        }
    }
}
