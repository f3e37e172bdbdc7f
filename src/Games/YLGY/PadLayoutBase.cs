using System.Collections.Generic;
using UnityEngine;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// Pad布局基类
    /// </summary>
    public abstract class PadLayoutBase : MonoBehaviour
    {
        /// <summary>
        /// pads
        /// </summary>
        public List<GamePad> pads;

        /// <summary>
        /// Pad布局
        /// </summary>
        public abstract void SetUp();

        /// <summary>
        /// 计算Pad是否可点击
        /// </summary>
        public abstract void CalculatePadClickable();

        /// <summary>
        /// 刷新View 位置变化
        /// </summary>
        /// <returns></returns>
        public abstract void RefreshView_Position();

        /// <summary>
        /// 刷新View
        /// </summary>
        /// <returns></returns>
        public virtual void RefreshView()
        {
            RefreshView_Position();
            RefreshView_Clickable();
        }


        /// <summary>
        /// 刷新View 点击变化
        /// </summary>
        public virtual void RefreshView_Clickable(float duration = 0)
        {
            foreach(var item in pads)
            {
                item.RefreshView_Clickable(duration);
            }
        }

        /// <summary>
        /// 获取坐标
        /// </summary>
        /// <param name="pad"></param>
        /// <returns></returns>
        public virtual Vector3 GetPadLocalPos(GamePad pad)
        {
            return default;
        }
    }
}
