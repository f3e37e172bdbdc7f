using Newtonsoft.Json;
using UnityEngine;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 商店地皮配置
    /// </summary>
    public class ShopLocationSetting : SettingBase
    {

        /// <summary>
        /// 客户
        /// </summary>
        public int customer;
        /// <summary>
        /// 需要店铺等级
        /// </summary>
        public int needLevel;
        /// <summary>
        /// 描述
        /// </summary>
        public string des;
        /// <summary>
        /// 消耗
        /// </summary>
        public int cast;

        /// <summary>
        /// icon
        /// </summary>
        public Sprite Icon { get; set; }
    }
}
