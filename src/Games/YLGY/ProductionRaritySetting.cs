using Newtonsoft.Json;
using System.Collections.Generic;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 制茶品 稀有度 配置
    /// </summary>
    public class ProductionRaritySetting : SettingBase
    {
        #region Member

        /// <summary>
        /// 制茶品 出售价格
        /// </summary>
        public string price;
        /// <summary>
        /// 升级消耗
        /// </summary>
        public string levelUpCast;
        /// <summary>
        /// 成就配置 制作量
        /// </summary>
        public string achieveRequest;
        /// <summary>
        /// 成就配置 奖励
        /// </summary>
        public string achieveReward;


        /// <summary>
        /// 制茶品 出售价格
        /// </summary>
        public List<int> Prices { get; set; }
        /// <summary>
        /// 升级消耗
        /// </summary>
        public List<int> LevelUpCasts { get; set; }
        /// <summary>
        /// 成就配置 制作量
        /// </summary>
        public List<int> AchieveRequests { get; set; }
        /// <summary>
        /// 成就配置 奖励
        /// </summary>
        public List<int> AchieveRewards { get; set; }
        #endregion
    }
}
