using Newtonsoft.Json;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 分离机 员工配置
    /// </summary>
    public class StaffLevelSpliterSetting : SettingBase
    {
        /// <summary>
        /// 工作时长
        /// </summary>
        public float duration;
        /// <summary>
        /// 消耗
        /// </summary>
        public int cast;
    }
}
