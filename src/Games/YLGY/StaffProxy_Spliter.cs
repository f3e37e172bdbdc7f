/*
 * Wraps a splitter staff member's data and maps its level to rows of the staffLevel_spliter list,
 * where level n uses row n - 1 and level 0 has no current setting.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 分离机 代理
    /// </summary>
    public class StaffProxy_Spliter : StaffProxy
    {
       

        /// <summary>
        /// With 3 rows: level 0 has no current setting; level 2 uses row 1, with row 0 as previous
        /// and row 2 as next; level 3 is the maximum and has no next setting.
        /// </summary>
        public StaffData_FruitSlipter data { get; set; }

        MilkTeaShopProxy shop { get; set; }

        /// <summary>
        /// 当前配置
        /// </summary>
        public StaffLevelSpliterSetting curLevelSetting => data.level == 0 ? null : GameManager.instance.mgr_asset.staffLevel_spliter.list[data.level - 1];
        /// <summary>
        /// 下一级配置
        /// </summary>
        public StaffLevelSpliterSetting nextLevelSetting => isMaxLevel ? null : GameManager.instance.mgr_asset.staffLevel_spliter.list[data.level];
        /// <summary>
        /// 上一级配置
        /// </summary>
        public StaffLevelSpliterSetting preLevelSetting => data.level <= 1 ? null : GameManager.instance.mgr_asset.staffLevel_spliter.list[data.level - 2];
        /// <summary>
        /// 是否已达到最大等级
        /// </summary>
        public bool isMaxLevel => data.level == GameManager.instance.mgr_asset.staffLevel_spliter.list.Count;

        public StaffProxy_Spliter(StaffData_FruitSlipter staffData, MilkTeaShopProxy shop) : base(staffData, shop)
        {
            data = staffData;
        }

    }
}
