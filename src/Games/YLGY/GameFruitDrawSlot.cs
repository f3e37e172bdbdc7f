/*
 * A flippable ingredient card. SetUp fills the icon, rarity highlight and name from an
 * IngredientSetting and hides the count and mask; the chained setters can then add a count text, a
 * click action or the mask. The card has a front (go_icon) and a back (go_back), and SwitchActive
 * keeps exactly one of them active. The instant show methods and the animated ShowFront share
 * m_cts, so starting any of them cancels a running flip and kills its tween.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;


namespace EvlaLio.Games.YLGY
{
    public class GameFruitDrawSlot : MonoBehaviour
    {
        /// <summary>
        /// tr_root
        /// </summary>
        public Transform tr_root;


        /// <summary>
        /// go_icon
        /// </summary>
        public GameObject go_icon;

        /// <summary>
        /// go_back
        /// </summary>
        public GameObject go_back;
        /// <summary>
        /// 材料数量
        /// </summary>
        public GameObject go_count;
        /// <summary>
        /// 取消遮罩
        /// </summary>
        public GameObject go_mask;


        /// <summary>
        /// text_count
        /// </summary>
        public Text text_count;
        /// <summary>
        /// text_name
        /// </summary>
        public Text text_name;
        /// <summary>
        /// 背景图片
        /// </summary>
        public Image img_back;
        /// <summary>
        /// 水果icon (原材料icon)
        /// </summary>
        public Image img_icon;
        /// <summary>
        /// 水果icon背后的圆
        /// </summary>
        public Image img_iconBg;


        /// <summary>
        /// 稀有度highlight
        /// </summary>
        public Image img_highlight;
        /// <summary>
        /// btn_click
        /// </summary>
        public UIButton btn_click;



        /// <summary>
        /// 稀有度图片
        /// </summary>
        public List<Sprite> sprs;

        /// <summary>
        /// 材料配置数据
        /// </summary>
        public IngredientSetting setting { get; set; }

        /// <summary>
        /// A null setting is tolerated: the icon becomes null and is hidden, the highlight falls
        /// back to sprs[0], and the name is null. A rarity outside the range of sprs throws from
        /// the list indexer. Returns this so the setters can be chained.
        /// </summary>
        public GameFruitDrawSlot SetUp(IngredientSetting setting)
        {
            this.setting = setting;

            if(img_icon != null)
            {
                img_icon.sprite = setting?.Icon;
                // An Image with no sprite draws a plain rectangle, so the icon object is hidden
                // instead.
                img_icon.gameObject.SetActive(img_icon.sprite != null);
            }

            if(img_highlight != null)
            {
                img_highlight.sprite = sprs[(setting?.rarity) ?? 0];
            }

            if(go_count != null)
            {
                go_count.SetActive(false);
            }
            if(go_mask != null)
            {
                go_mask.SetActive(false);
            }
            if(text_name != null)
            {
                text_name.text = setting?.name;
            }

            return this;
        }

        /// <summary>
        /// Shows the count badge that SetUp hides, so call this after SetUp.
        /// </summary>
        public GameFruitDrawSlot SetUpCountText(string str_count)
        {
            if(go_count != null)
            {
                go_count.SetActive(true);
            }

            if(text_count != null)
            {
                text_count.text = str_count;
            }

            return this;
        }

        public GameFruitDrawSlot SetOnClick(Action click)
        {
            // Replaces any earlier click action rather than adding to it.
            btn_click.onClick = click;

            return this;
        }

        public GameFruitDrawSlot SetMasked(bool isMasked)
        {
            go_mask.gameObject.SetActive(isMasked);

            return this;
        }


        /// <summary>
        /// Token source of the flip currently running; each show method cancels it, so only the
        /// latest call drives tr_root.
        /// </summary>
        CancellationTokenSource m_cts;

        /// <summary>
        /// 直接显示背景
        /// </summary>
        public void ShowBackGroundInstance()
        {
            // Cancelling fires the callback registered in ShowFront, which kills the running tween
            // before the rotation is reset.
            m_cts?.Cancel();
            tr_root.localEulerAngles = default;
            SwitchActive(false);
        }
        /// <summary>
        /// 直接显示前景
        /// </summary>
        public void ShowFrontInstance()
        {
            m_cts?.Cancel();
            tr_root.localEulerAngles = default;
            SwitchActive(true);
        }

        /// <summary>
        /// 显示前景（使用动画）
        /// </summary>
        /// <returns></returns>
        public async void ShowFront()
        {
            // Flips in two 0.25 s halves. The first rotates Y from 0 to -90 with the back showing,
            // and the second rotates from 90 to 0 with the front showing, so the face swap happens
            // while the card is edge-on.
            m_cts?.Cancel();
            m_cts = new CancellationTokenSource();
            var token = m_cts.Token;

            var duration = 0.25f;
            Tween twn = null;
            // Registered once, but the lambda reads twn when cancellation happens, so it kills
            // whichever half is running at that moment.
            token.Register(() => twn?.Kill());
            try
            {
                twn = DOTween.To(() => tr_root.localEulerAngles.y, ctx => tr_root.localEulerAngles = new Vector3(0, ctx, 0), -90, duration)
                    .From(0)
                    .OnStart(() =>
                    {
                        // OnStart runs as the tween begins, so the back is shown from the start of
                        // the first half.
                        SwitchActive(false);
                    });
                // (int)(0.25 * 1000) = 250 ms, matching the tween length. A newer call cancels
                // this wait, and the catch below kills the tween.
                await Task.Delay((int)(duration * 1000), token);


                // The second half starts from 90 rather than -90, so the card seems to keep
                // turning the same way before it settles at 0.
                twn = DOTween.To(() => tr_root.localEulerAngles.y, ctx => tr_root.localEulerAngles = new Vector3(0, ctx, 0), 0, duration)
                    .From(90)
                    .OnStart(() =>
                    {
                        SwitchActive(true);
                    });
                await Task.Delay((int)(duration * 1000), token);
            }
            catch(OperationCanceledException)
            {
                twn?.Kill();
            }
        }


        void SwitchActive(bool isFront)
        {
            go_icon.SetActive(isFront);
            // go_back is always the opposite of go_icon, so exactly one face is visible.
            go_back.SetActive(!isFront);
        }
    }
}
