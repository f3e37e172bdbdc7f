// Stands in for DOTween's shortcuts: the DO* extension methods on engine components.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<float> DOMoveX(this Transform target, float endValue, float duration)
            => DOTween.Create(target, () => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration, Lerp);

        public static TweenerCore<float> DOMoveY(this Transform target, float endValue, float duration)
            => DOTween.Create(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration, Lerp);

        public static TweenerCore<float> DOLocalMoveX(this Transform target, float endValue, float duration)
            => DOTween.Create(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration, Lerp);

        public static TweenerCore<float> DOLocalMoveY(this Transform target, float endValue, float duration)
            => DOTween.Create(target, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration, Lerp);

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.Create(target, () => target.localScale, value => target.localScale = value, endValue, duration, Vector3.Lerp);

        public static TweenerCore<Vector2> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
            => DOTween.Create(target, () => target.anchoredPosition, value => target.anchoredPosition = value, endValue, duration, Vector2.Lerp);

        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.Create(target, () => target.alpha, value => target.alpha = value, endValue, duration, Lerp);

        public static TweenerCore<Color> DOColor(this Image target, Color endValue, float duration)
            => DOTween.Create(target, () => target.color, value => target.color = value, endValue, duration, Color.Lerp);

        // Writes the end text over the start text, one more character as time goes on.
        public static TweenerCore<string> DOText(this Text target, string endValue, float duration)
            => DOTween.Create(target, () => target.text, value => target.text = value, endValue, duration, (a, b, t) =>
            {
                int shown = (int)(b.Length * t);
                return b.Substring(0, shown) + (a.Length > shown ? a.Substring(shown) : "");
            });

        // Completes every running tween whose target is this component.
        public static void DOComplete(this Component target)
        {
            foreach (Tween tween in DOTween.tweens.ToArray())
            {
                // Each matching tween is completed here and no count is kept, whereas DOTween's
                // own DOComplete returns the number of tweens it completed.
                if (tween.target == target) tween.Complete();
            }
        }

        private static float Lerp(float a, float b, float t) => a + (b - a) * t;
    }
}
