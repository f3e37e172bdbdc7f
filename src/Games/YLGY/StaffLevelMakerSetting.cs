using Newtonsoft.Json;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 制茶机  员工配置
    /// </summary>
    public class StaffLevelMakerSetting : SettingBase
    {
        /// <summary>
        /// 制作时长
        /// </summary>
        public float duration;
        /// <summary>
        /// 制作消耗
        /// </summary>
        public int cast;
    }
}
