using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 制茶品 配置
    /// </summary>
    public class ProductionSetting : SettingBase
    {

        #region Member

        /// <summary>
        /// 描述
        /// </summary>
        public string des;
        /// <summary>
        /// 材料组成 iid1.count,iid2,count
        /// </summary>
        public string ingredients;


        /// <summary>
        /// 材料字典
        /// </summary>
        public List<IngredientSetting> IngredientSettings { get; set; }


        /// <summary>
        /// Icon
        /// </summary>
        public Sprite Icon { get; set; }

        /// <summary>
        /// 稀有度
        /// </summary>
        public int RarityIndex { get; set; }


        public ProductionRaritySetting Rarity { get; set; }
        #endregion

    }
}
