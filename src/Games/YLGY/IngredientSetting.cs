using Newtonsoft.Json;
using UnityEngine;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 材料配置
    /// </summary>
    public class IngredientSetting : SettingBase
    {
        /// <summary>
        /// 描述
        /// </summary>
        public string des;
        /// <summary>
        /// 材料iconPath
        /// </summary>
        public string iconPath;
        /// <summary>
        /// 材料稀有度
        /// </summary>
        public int rarity;

        /// <summary>
        /// 材料icon
        /// </summary>
        public Sprite Icon { get; set; }
        /// <summary>
        /// 材料icon (描边)
        /// </summary>
        public Sprite Icon_outline { get; set; }
    }
}
