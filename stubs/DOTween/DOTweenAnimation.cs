// Stands in for DOTween's DOTweenAnimation component: one tween of its own GameObject, made from its inspector values.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType { Move, LocalMove, Scale, Fade, Color }

        public AnimationType animationType;
        public float duration = 1;
        public float delay;
        public Ease easeType;
        public bool isFrom;
        public Vector3 endValueV3;
        public float endValueFloat;
        public Color endValueColor;

        private Tweener tween;

        // Puts the target back where the last tween found it, then makes the tween anew and plays it.
        public void RewindThenRecreateTweenAndPlay()
        {
            tween?.Rewind();
            tween?.Kill();
            Transform tr = transform;
            tween = animationType switch
            {
                AnimationType.Move => Setup(DOTween.Create(tr, () => tr.position, value => tr.position = value, endValueV3, duration, Vector3.Lerp)),
                AnimationType.LocalMove => Setup(DOTween.Create(tr, () => tr.localPosition, value => tr.localPosition = value, endValueV3, duration, Vector3.Lerp)),
                AnimationType.Scale => Setup(tr.DOScale(endValueV3, duration)),
                AnimationType.Fade => Setup(GetComponent<CanvasGroup>().DOFade(endValueFloat, duration)),
                _ => Setup(GetComponent<Image>().DOColor(endValueColor, duration)),
            };
        }

        // The tween's target is this component, so DOComplete() on it completes the tween.
        private Tweener Setup<T>(TweenerCore<T> core)
        {
            if (isFrom) core.From();
            core.target = this;
            return core.SetDelay(delay).SetEase(easeType);
        }
    }
}
