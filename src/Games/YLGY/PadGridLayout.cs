/*
 * Lays out pads on a grid from each proxy's x, y and z position. Only pads not covered by an
 * earlier-sorted pad are marked clickable. SetUp computes clickability first, then refreshes
 * position and mask.
 */
using System.Linq;
using UnityEngine;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 宫格Pad布局
    /// </summary>
    public class PadGridLayout : PadLayoutBase
    {
        /// <summary>
        /// 空间
        /// </summary>
        public Vector3 space = new Vector3(60, 70, 16);

        public override void SetUp()
        {
            CalculatePadClickable();
            RefreshView();
        }

        /// <summary>
        /// 计算Pad是否可点击
        /// </summary>
        public override void CalculatePadClickable()
        {
            // Sorts by descending z so higher layers go into the blocker before the pads beneath
            // them; this also reorders the pads list itself.
            pads = pads.OrderBy(item => -item.proxy.pos.z).ToList();

            PadGridBlocker blocker = new PadGridBlocker();

            foreach(var item in pads)
            {
                item.SetIsClickable(!blocker.GetIsBlock(item.proxy.pos));
                blocker.AddBlock(item.proxy.pos);
            }
        }

        /// <summary>
        /// 刷新View 位置变化
        /// </summary>
        /// <returns></returns>
        public override void RefreshView_Position()
        {
            for(int i = 0; i < pads.Count; i++)
            {
                GamePad item = pads[i];
                if(!item)
                    continue;
                // Each layer shifts down by space.z. For example, pos (2, 3, 1) with the default
                // space gives (120, 210 - 16, 0) = (120, 194, 0).
                item.transform.localPosition = new Vector3(space.x * item.proxy.pos.x, space.y * item.proxy.pos.y - space.z * item.proxy.pos.z, 0);
            }
        }
    }

}
