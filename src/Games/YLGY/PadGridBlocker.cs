/*
 * A set of occupied grid cells used to decide which pads are covered. Each added pad marks its own
 * cell and the eight cells around it, while a lookup tests a single cell. A pad therefore counts
 * as blocked when an earlier-added pad lies within one step of it in both x and y. The Vector3Int
 * overloads drop z and forward to the Vector2Int ones.
 */
using UnityEngine;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 宫格Pad布局数据
    /// </summary>
    public class PadGridBlocker : System.Collections.Generic.HashSet<Vector2Int>
    {
        /// <summary>
        /// 位置是否占用
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public bool GetIsBlock(Vector3Int pos)
        {
            // The explicit cast keeps x and y and drops z.
            return Contains((Vector2Int)pos);
        }
        /// <summary>
        /// 位置是否占用
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public bool GetIsBlock(Vector2Int pos)
        {
            return Contains(pos);
        }
        /// <summary>
        /// 添加占用
        /// </summary>
        /// <param name="pos"></param>
        public void AddBlock(Vector3Int pos)
        {
            AddBlock((Vector2Int)pos);
        }
        /// <summary>
        /// 添加占用
        /// </summary>
        /// <param name="pos"></param>
        public void AddBlock(Vector2Int pos)
        {
            // 以中点为中心,向四周横竖斜四个方向扩散
            Add(pos + new Vector2Int(-1, -1));
            Add(pos + new Vector2Int(-1, 0));
            Add(pos + new Vector2Int(-1, 1));

            Add(pos + new Vector2Int(0, -1));
            // Adding a cell that is already present leaves the set unchanged, so overlapping pads
            // simply share cells.
            Add(pos + new Vector2Int(0, 0));
            Add(pos + new Vector2Int(0, 1));

            Add(pos + new Vector2Int(1, -1));
            Add(pos + new Vector2Int(1, 0));
            Add(pos + new Vector2Int(1, 1));
        }

        /// <summary>
        /// 尝试添加占用
        /// </summary>
        /// <param name="pos"></param>
        public bool TryAddBlock(Vector2Int pos)
        {
            // Returns false without adding anything when the cell is already covered. For example,
            // after TryAddBlock((0,0)), TryAddBlock((1,1)) fails but TryAddBlock((2,0)) succeeds.
            if(GetIsBlock(pos))
            {
                return false;
            }
            AddBlock(pos);
            return true;

        }

        public bool TryAddBlock(Vector3Int pos)
        {
            return TryAddBlock((Vector2Int)pos);
        }

    }
}
