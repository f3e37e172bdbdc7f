/*
 * Tracks whether this pointer-driven control is held, plays a sound for as long as the press
 * lasts, and each frame mirrors a shared speed-up fill value into a fill image and an arrow
 * rotation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public sealed class Btn_SpeedUp : MonoBehaviour, IPointerDownHandler,
        IPointerUpHandler
    {
        public Image img_fill;
        public RectTransform tr_arrow;

        public bool isDown { get; set; }

        public AudioSource voice { get; set; }

        public AudioClip clip => GameManager.instance.mgr_audio.audio_speedUp;

        public void OnUpdate(GameFrameInfo info)
        {
            var fill = GameManager.instance.proxy.data.speedUpFill;
            img_fill.fillAmount = fill;
            // A fill of 0 points the arrow at 90 degrees, 0.5 at 0 and 1 at -90.
            tr_arrow.localEulerAngles = new Vector3(0, 0,
                90f - (180 * fill));
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            isDown = true;
            voice = GameManager.instance.mgr_audio.PlayShot(clip, 1, 1);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            isDown = false;
            if (voice != null)
            {
                // Destroying the AudioSource returned at press time stops the clip when the press
                // ends.
                Destroy(voice);
            }
        }
    }
}
