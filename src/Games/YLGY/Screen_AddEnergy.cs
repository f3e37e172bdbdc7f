/*
 * Offers an energy reward for watching a video ad: on any result other than failure it adds
 * receiveCount energy and closes the screen.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public class Screen_AddEnergy : ScreenBase<Screen_AddEnergy>
    {
        [SerializeField] private int receiveCount = 20;
        public UIButton btn_close;
        public UIButton btn_close2;
        public UIButton btn_video;
        public Text text_count;


        public override void OnInit()
        {
            btn_close.onClick = Hide;
            btn_close2.onClick = Hide;
            btn_video.onClick = () =>
            {
                gm.mgr_ad.PlayVideo((PlayADResultType evt) =>
                {
                    if (evt == PlayADResultType.failure) return;

                    gm.proxy.ChangeEnergy(receiveCount);
                    Hide();
                });
            };
            // The label is set once at init, so a later change to receiveCount does not update it;
            // with the default 20 it reads "x20".
            text_count.text = $"x{receiveCount}";
        }

        public override void OnRelased()
        {
        }

        public override void OnShow()
        {
        }

        public override void OnHide()
        {
        }
    }
}
