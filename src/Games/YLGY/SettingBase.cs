using Newtonsoft.Json;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 配置基类
    /// </summary>
    public abstract class SettingBase
    {
        /// <summary>
        /// 配置Id
        /// </summary>
        public int id;

        /// <summary>
        /// 显示名字
        /// </summary>
        public string name;
    }
}
