using Newtonsoft.Json;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 员工设置
    /// </summary>
    public class StaffInfoSetting : SettingBase
    {

        /// <summary>
        /// 员工描述
        /// </summary>
        public string des;
    }
}
