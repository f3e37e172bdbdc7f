/*
 * List extensions for a weighted random index, one uniform random pick and several distinct random
 * picks, all drawing from UnityEngine.Random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    public static class GameUtil
    {
        public static int RandomByWeight(this List<int> weights)
        {
            float weight = 0;
            foreach (var item in weights)
            {
                weight += item;
            }
            if (weight == 0)
            {
                throw new ArgumentOutOfRangeException("总权重不能为0");
            }
            // The int overload of Random.Range excludes the maximum, so r is in 0..total-1.
            // Example: weights {2,3} give total 5; r=3 fails 3<2, drops to 1, and 1<3 returns
            // index 1.
            float r = UnityEngine.Random.Range(0, (int)weight);
            for (int i = 0; i < weights.Count; i++)
            {
                int w = weights[i];
                if (r < w)
                {
                    return i;
                }
                r -= w;
            }
            throw new ArgumentOutOfRangeException("未知错误");
        }

        public static T TakeRandom<T>(this List<T> list)
        {
            // A null or empty list yields default(T) instead of throwing.
            if (list == null || list.Count == 0) return default;
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
        public static List<T> TakeRandoms<T>(this List<T> list, int count)
        {
            // Returns null when more items are asked for than exist. Picks come from a copy with
            // each chosen item removed, so there are no repeats and the input list is left
            // unchanged.
            if (list == null || list.Count < count) return null;
            if (count == 0) return new List<T>();
            List<T> res = new List<T>();
            List<T> _list = new List<T>(list);
            for (int i = 0; i < count; i++)
            {
                int r = UnityEngine.Random.Range(0, _list.Count);
                T v = _list[r];
                res.Add(v);
                _list.RemoveAt(r);
            }
            return res;
        }
    }
}
