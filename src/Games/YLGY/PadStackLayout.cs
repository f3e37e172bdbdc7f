/*
 * Stacks pads in a line from the layout's origin, spaced by space in the chosen direction, with
 * only the last pad in the list clickable. SetUp sets clickability before refreshing positions and
 * masks, and GetIndexLocalPostion supplies the offset used for placement.
 */
using UnityEngine;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 堆栈Pad布局
    /// </summary>
    public class PadStackLayout : PadLayoutBase
    {
        public int padCount = 15;
        public float space = 10;
        public Direction dir = Direction.Up;

        public enum Direction
        {
            Up,
            Down,
            Left,
            Right
        }


        public override void CalculatePadClickable()
        {
            for(int i = 0; i < pads.Count; i++)

            {
                var item = pads[i];
                if(!item)
                {
                    // Unlike the position pass, this rejects a missing or destroyed pad by
                    // throwing, so such pads must be removed from the list first.
                    throw new System.NullReferenceException("Pad不可为空");
                }
                // Index Count - 1 is the top of the stack; for example, with 5 pads only pads[4]
                // is clickable.
                item.SetIsClickable(i == pads.Count - 1);
            }
        }

        public override void SetUp()
        {
            CalculatePadClickable();
            RefreshView();
        }

        /// <summary>
        /// 获取第i张的局部坐标
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public Vector3 GetIndexLocalPostion(int i)
        {
            switch(dir)
            {
                case Direction.Up:
                    // The offset grows linearly with the index; for example, Up with space 10 puts
                    // index 3 at (0, 30, 0).
                    return new Vector3(0, space, 0) * i;
                case Direction.Down:
                    return new Vector3(0, -space, 0) * i;
                case Direction.Left:
                    return new Vector3(-space, 0, 0) * i;
                case Direction.Right:
                    return new Vector3(space, 0, 0) * i;
                default:
                    return default;
            }
        }
        /// <summary>
        /// 获取第i张坐标
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public Vector3 GetIndexPostion(int i)
        {
            // Adds the unscaled local offset to the layout's world position, so the layout's
            // rotation and scale are not applied to the offset.
            return transform.position + GetIndexLocalPostion(i);
        }



        public override void RefreshView_Position()
        {
            for(int i = 0; i < pads.Count; i++)
            {
                GamePad item = pads[i];
                // Missing pads are skipped but keep their index, so the pads after them do not
                // close the gap.
                if(!item)
                    continue;
                item.transform.localPosition = GetIndexLocalPostion(i);
            }
        }

        public override Vector3 GetPadLocalPos(GamePad pad)
        {
            // Uses the same offsets as GetIndexLocalPostion, looked up by pad. For a pad not in
            // the list, IndexOf returns -1, giving one step the opposite way, for example (0, -10,
            // 0) for Up.
            int index = pads.IndexOf(pad);
            Vector3 pos = Vector3.zero;
            switch(dir)
            {
                case Direction.Up:
                    pos = new Vector3(0, space, 0) * index;
                    break;
                case Direction.Down:
                    pos = new Vector3(0, -space, 0) * index;
                    break;
                case Direction.Left:
                    pos = new Vector3(-space, 0, 0) * index;
                    break;
                case Direction.Right:
                    pos = new Vector3(space, 0, 0) * index;
                    break;
                default:
                    break;
            }

            return pos;
        }
    }

}
