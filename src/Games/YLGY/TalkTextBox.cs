/*
 * Speech bubble that shows text for a fixed time, then runs onComplete and returns itself to the
 * pool.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
namespace EvlaLio.Games.YLGY
{
    public class TalkTextBox : MonoBehaviour
    {
        public Text text;

        public Tween twn;

        public void ShowWords(string words, float duration = 2, Action onComplete = null)
        {
            text.text = words;
            // Killing the previous timer keeps its despawn from taking this box away from the new
            // words.
            this.twn?.Kill();
            var twn = DOTween.Sequence();
            // An empty tween lasting duration seconds acts purely as a timer for the OnComplete
            // below.
            twn.Append(DOTween.To(() => 0, (value) => { }, 0, duration));
            twn.OnComplete(() =>
            {
                onComplete?.Invoke();
                GameManager.instance.mgr_pool.Despawn(this);
            });
            this.twn = twn;
            // Resizes the layout to fit the new text immediately rather than at the next layout
            // pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }
    }
}
