/*
 * Shows a floating message that rises from local Y 0 to moveY over the duration and fades out in
 * its last 0.25 seconds. When the move tween is killed, it kills the fade and passes the tip to
 * onFinaly; tweens are auto-killed on completion by default, so this also runs when the move
 * finishes.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class EITip : MonoBehaviour
{
    public Transform root;
    public CanvasGroup group;
    public Text text_msg;
    public Image img;
    public float moveY = 300;
    public EITip ShowTip(string msg, float duration = 1.5f, Action<EITip> onFinaly = null)
    {
        var delay = 0.25f;
        // Example: a duration of 0.1 becomes 0.25, so the fade starts at once with no delay.
        duration = Mathf.Max(duration, delay);
        var fade = group.DOFade(0, delay).From(1).SetDelay(duration - delay);
        root.DOLocalMoveY(moveY, duration).From(0).OnKill(() =>
        {
            fade.Kill();
            onFinaly?.Invoke(this);
        });
        text_msg.text = msg;
        return this;
    }
}
