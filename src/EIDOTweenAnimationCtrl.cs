/*
 * Drives every DOTweenAnimation on its own GameObject: it replays them when enabled if
 * PlayOnEnable is set, and forces them to their end state when disabled.
 */
using UnityEngine;
using DG.Tweening;
namespace EvlaLio
{
    /// <summary>
    /// DOTweenAnimation控制器
    /// </summary>
    public class EIDOTweenAnimationCtrl : MonoBehaviour
    {
        public bool PlayOnEnable = true;
        public DOTweenAnimation[] anims { get; set; }
        private void Awake()
        {
            // Collected once in Awake, so animations added later are not driven, and Play and
            // Complete need this array to be set first.
            anims = GetComponents<DOTweenAnimation>();
        }
        private void OnEnable()
        {
            if (PlayOnEnable)
            {
                Play();
            }

        }
        private void OnDisable()
        {
            Complete();
        }
        public void Complete()
        {
            foreach (var anim in anims)
            {
                anim.DOComplete();
            }
        }
        public void Play()
        {
            foreach (var anim in anims)
            {
                // Rewinds and rebuilds each tween before playing, so each enable starts from the
                // beginning.
                anim.RewindThenRecreateTweenAndPlay();
            }
        }
    } 
}
