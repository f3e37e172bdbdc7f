/*
 * Base for shop characters. It keeps the bowls shown in the role's hand, builds linear one-axis
 * DOTween moves whose duration comes from distance and speed, and shows speech text. Hand bowls
 * come from the pool and go back to it on ClearHand and whenever the object is disabled.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    public abstract class RoleBase : MonoBehaviour
    {
        public Transform tr_hand;
        public Transform tr_talk;

        protected float speed = 200f;
        /// <summary>
        /// Bowls spawned under tr_hand, held here until ClearHand despawns them.
        /// </summary>
        private List<FruitBowl> m_hands = new List<FruitBowl>();


        public GameManager gm => GameManager.instance;
        public Screen_MilkTeaShop shop => Screen_MilkTeaShop.instance;

        public void ClearHand()
        {
            m_hands.ForEach(item => gm.mgr_pool.Despawn(item));
            m_hands.Clear();
        }

        public void AddHand(Sprite icon)
        {
            FruitBowl bowl = gm.mgr_pool.Spawn(shop.staffsCtrl.pfb_fruitBowl, tr_hand);
            bowl.SetUp(icon);
            m_hands.Add(bowl);
        }

        public Tween MoveToTarget_X(float from, float to)
        {
            // Duration is distance over speed, so with speed 200 a move from 100 to 500 takes 2 s.
            // The from value only sets the duration; the tween itself starts from the position the
            // transform has when it begins.
            return transform.DOMoveX(to, Mathf.Abs(to - from) / speed)
                            .OnStart(() =>
                            {
                            })
                            .SetEase(Ease.Linear);
        }

        public Tween MoveToTarget_Y(float from, float to)
        {
            // Vertical moves use 80% of speed, so 400 units at speed 200 take 400 / 160 = 2.5 s.
            return transform.DOMoveY(to, Mathf.Abs(to - from) / (speed * 0.8f))
                            .OnStart(() =>
                            {
                            })
                            .SetEase(Ease.Linear);
        }

        public Tween MoveToTarget_X(Transform to)
        {
            return MoveToTarget_X(to.position.x);
        }
        public Tween MoveToTarget_Y(Transform to)
        {
            return MoveToTarget_Y(to.position.y);
        }

        public Tween MoveToTarget_X(Transform from, Transform to)
        {
            return MoveToTarget_X(from.position.x, to.position.x);
        }
        public Tween MoveToTarget_Y(Transform from, Transform to)
        {
            return MoveToTarget_Y(from.position.y, to.position.y);
        }

        public Tween MoveToTarget_X(float to)
        {
            return MoveToTarget_X(transform.position.x, to);
        }
        public Tween MoveToTarget_Y(float to)
        {
            return MoveToTarget_Y(transform.position.y, to);
        }


        public void Talk(string words)
        {
            // The words stay up for 2 seconds.
            gm.mgr_ui.ShowTalkText(tr_talk).ShowWords(words, 2f, null);
        }

        private void OnDisable()
        {
            ClearHand();
        }
    }
}
