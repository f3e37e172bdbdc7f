/*
 * A manager that spawns screens, pop-ups and tips from pooled prefabs. Init builds a map from each
 * registered prefab's runtime type to the prefab, and RouteTo and Pop look that map up by their
 * type argument, so Init must run first. RouteTo hides the current screen and records the new one
 * as current. Pop spawns onto the pop layer and leaves the current screen alone. Each tip is
 * handed a callback that despawns it back to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    [Serializable]
    public class Mgr_UI : MgrBase
    {
        public List<ScreenBase> registers = new ();
        [SerializeField] EITip pfb_tip;
        [SerializeField] EITip pfb_energyTip;
        [SerializeField] EITip pfb_iconTextTip;
        [SerializeField] TalkTextBox pfb_talkText;
        [SerializeField] Transform tr_screen;
        [SerializeField] Transform tr_pop;
        /// <summary>
        /// Keyed by each prefab's exact runtime type. A second prefab of the same type makes Add
        /// throw in RefreshRegisters.
        /// </summary>
        Dictionary<Type, ScreenBase> map;
        ScreenBase cur = null;

        public override void Init()
        {
            RefreshRegisters();
        }

        public T RouteTo<T>(Transform parentOverride = null) where T : ScreenBase
        {
            // The lookup uses typeof(T) exactly, so T must match the registered prefab's own type.
            if (!map.TryGetValue(typeof(T), out var sb))
            {
                Debug.LogError($"{typeof(T)}的预制体未注册,无法生成pop");
                return null;
            }

            if (cur != null)
            {
                // The previous screen is hidden before the new one spawns. Without a parent
                // override, the new screen goes under tr_screen.
                cur.Hide();
            }

            var ss = gm.mgr_pool.Spawn(sb as T, parentOverride ?? tr_screen);
            cur = ss;
            return ss;
        }

        public T Pop<T>(Transform parentOverride = null) where T : ScreenBase
        {
            if (!map.TryGetValue(typeof(T), out var sb))
            {
                Debug.LogError($"{typeof(T)}的预制体未注册,无法生成pop");
                return null;
            }

            return gm.mgr_pool.Spawn(sb as T, parentOverride ?? tr_pop);
        }


        public void ShowTip(string msg, float duration = 1.5f)
        {
            var tip = gm.mgr_pool.Spawn(pfb_tip, tr_pop);
            // The completion callback returns the tip to the pool.
            tip.ShowTip(msg, duration, (tip) => { gm.mgr_pool.Despawn(tip); });
        }

        public void ShowEnergyTip(string msg, Transform tr, float duration = 0.8f)
        {
            var tip = gm.mgr_pool.Spawn(pfb_energyTip, tr_pop);
            tip.ShowTip(msg, duration, (tip) => { gm.mgr_pool.Despawn(tip); });
            tip.transform.position = tr.position;
        }

        public void ShowIconTextTip(Sprite spr_icon, string msg, Transform tr, float duration = 0.8f)
        {
            // This tip is parented to tr itself, while the energy tip is parented to tr_pop. Both
            // are then moved to tr's world position.
            var tip = gm.mgr_pool.Spawn(pfb_iconTextTip, tr);
            tip.ShowTip(msg, duration, (tip) => { gm.mgr_pool.Despawn(tip); });
            tip.img.sprite = spr_icon;
            tip.transform.position = tr.position;
        }

        public TalkTextBox ShowTalkText(Transform parent)
        {
            return gm.mgr_pool.Spawn(pfb_talkText, parent);
        }

        void RefreshRegisters()
        {
            map = new();
            foreach (var item in registers)
            {
                // Null entries are logged and skipped rather than stopping registration.
                if (item == null)
                {
                    Debug.LogError("注册列表出现空的引用,请检查是否出现引用缺失");
                    continue;
                }

                map.Add(item.GetType(), item);
            }
        }
    }
}
