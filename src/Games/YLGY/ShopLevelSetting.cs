using Newtonsoft.Json;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 商店等级配置
    /// </summary>
    public class ShopLevelSetting : SettingBase
    {
        /// <summary>
        /// 最大分离机数量
        /// </summary>
        public int maxSpliter;
        /// <summary>
        /// 最大制茶机数量
        /// </summary>
        public int maxMaker;
        /// <summary>
        /// 水果等级
        /// </summary>
        public int fruitLevel;
        /// <summary>
        /// 水果倍率
        /// </summary>
        public int fruitMulti;
        /// <summary>
        /// 水果出现数量
        /// </summary>
        public int fruitCount;
        /// <summary>
        /// 升级所需订单数量
        /// </summary>
        public int levelUpOrder;
        /// <summary>
        /// 地皮
        /// </summary>
        public int location;
    }
}
