/*
 * Groups a level's pad layouts and exposes all their pads, in layout order, as one count or one
 * flat list.
 */
using System.Collections.Generic;
using UnityEngine;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 游戏关卡
    /// </summary>
    public class GameLevel : MonoBehaviour
    {
        public List<PadLayoutBase> layouts;
        /// <summary>
        /// 获取Pad数量
        /// </summary>
        /// <returns></returns>
        public int GetPadsCount()
        {
            int count = 0;
            foreach(var item in layouts)
            {
                count += item.pads.Count;
            }
            return count;
        }

        /// <summary>
        /// 获取Pad列表
        /// </summary>
        /// <returns></returns>
        public List<GamePad> GetPads()
        {
            // Builds a new list on each call, so callers can change it without touching the
            // layouts' own lists.
            List<GamePad> pads = new List<GamePad>();
            foreach(var item in layouts)
            {
                pads.AddRange(item.pads);
            }
            return pads;
        }
    }
}
