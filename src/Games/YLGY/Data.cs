/*
 * Serializable classes that hold the whole save state. GameData is the root: energy, money and
 * lottery counts, two timestamps kept as strings, the shop data, the match-game data and a list of
 * custom keys. GameDataProxy, MilkTeaShopProxy, MatchGameProxy and the other proxy classes wrap
 * these objects and change them in place. Every list field starts as an empty list, so a new
 * object never has a null collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Enumerable = System.Linq.Enumerable;

namespace EvlaLio.Games.YLGY
{
    [Serializable] public class GameData
    {
        public int energy;
        public long money;

        public long lottery;
        public float speedUpFill;
        /// <summary>
        /// GameDataProxy writes this as an invariant-culture string. When it is null or empty on
        /// load, the proxy reads it as default(DateTime).
        /// </summary>
        public string lastRecoverEnergyTime;
        public string gameTime;

        public MilkTeaShopData shop = new();
        public MatchGameData match = new();
        public List<string> customKeys = new();
    }

    [Serializable] public class GamePadData
    {
        public UnityEngine.Vector3 pos;
        public int ingredient_id;
    }

    [Serializable] public class IngredientData
    {
        public int id;
        public int count;
    }

    [Serializable] public class MatchGameData
    {
        public bool isGaming;
        public int level;
        public GamePadData singlePad;
        public List<int> ingredientIds = new();
        public List<IngredientData> matchs = new();
        /// <summary>
        /// Each inner list is one layout of pads.
        /// </summary>
        public List<List<GamePadData>> layouts = new();
        public List<GamePadData> mainSlotPads = new();
        public List<GamePadData> backenSlotsPads = new();
    }

    [Serializable] public class MilkTeaShopData
    {
        public int location;
        public string lastFreeLotteryTime;

        public List<IngredientData> ingredients = new();
        public List<ProductionData> productions = new();
        public List<StaffData_FruitSlipter> spliters = new();
        public List<StaffData_TeaMaker> makers = new();
        public List<OrderData> orders = new();
        public StaffData_Order staffOrder = new();
        public StaffData_Waiter staffWaiter = new();

        /// <summary>
        /// Holds production setting ids, not list indexes. On load, every id here must match a
        /// production in productions, or the MilkTeaShopProxy constructor throws.
        /// </summary>
        public List<int> usingProductions = new();
        /// <summary>
        /// -1 means no main promoted production. Any other value is a production setting id,
        /// written by MilkTeaShopProxy.SetMainlyPopularize.
        /// </summary>
        public int mainlyPopularize = -1;
    }

    [Serializable] public class OrderData
    {
        public int id;
        public int product_id;
        public int seat; //服务员所在的座位
        public int rank; //当前生产线序号
        public float progress;
        public OrderState state;
        public StepState step;


        public RoleData role;
    }

    [Serializable] public class ProductionData
    {
        public int id;
        public int level;
        /// <summary>
        /// This is cumulative experience. ProductionProxy.exp_cur subtracts the costs of the levels
        /// already gained to get the progress within the current level.
        /// </summary>
        public int exp; //总经验值
        public long orderCount; //总订单数

        /// <summary>
        /// An index into the rarity's AchieveRequests and AchieveRewards. The proxy clamps it when
        /// reading those tables.
        /// </summary>
        public int achive; //成就索引
    }

    [Serializable]
    public class RoleData
    {
        public int id;
    }

    /// <summary>
    /// For tea makers, level 0 means no level setting applies; see
    /// StaffProxy_Maker.curLevelSetting.
    /// </summary>
    public abstract class StaffData
    {
        public int level;
    }

    [Serializable] public class StaffData_FruitSlipter : StaffData
    {
        public List<int> orders = new();
    }

    [Serializable] public class StaffData_Order
    {
        public int orderID;
    }

    [Serializable] public class StaffData_TeaMaker : StaffData
    {
        public List<int> orders = new();
    }

    [Serializable] public class StaffData_Waiter
    {
        public int OrderID;
    }
}
