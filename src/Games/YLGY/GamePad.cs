/*
 * A single clickable fruit tile on the board. Its GamePadProxy supplies the position and
 * ingredient that drive its layout and icon. The owning layout decides clickability through
 * SetIsClickable, and RefreshView_Clickable turns that flag into the mask's opacity. The onClick
 * setter wraps the given action so each press plays the fruit sound first, and MatchDisappear
 * shrinks the tile and then destroys its GameObject.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 游戏挡板
    /// </summary>
    public class GamePad : MonoBehaviour
    {
        /// <summary>
        /// proxy
        /// </summary>
        public GamePadProxy proxy;



        /// <summary>
        /// btn
        /// </summary>
        public Button btn_click;
        /// <summary>
        /// img
        /// </summary>
        public Image img_icon;
        /// <summary>
        /// mask
        /// </summary>
        public Image img_mask;

        /// <summary>
        /// 合成文本
        /// </summary>
        public Text text_mulit;
        /// <summary>
        /// 是否可点击
        /// </summary>
        private bool m_isClickable;

        public bool isClickable => m_isClickable;

        /// <summary>
        /// Write-only. Assigning removes every earlier listener, so only the latest action runs;
        /// assigning null still leaves a listener that plays the sound.
        /// </summary>
        public Action onClick
        {
            set
            {
                btn_click.onClick.RemoveAllListeners();
                btn_click.onClick.AddListener(() =>
                {
                    GameManager.instance.mgr_audio.PlayShot(GameManager.instance.mgr_audio.audio_fruitClip);
                    value?.Invoke();
                });
            }
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="padData"></param>
        /// <returns></returns>
        public GamePad SetPosData(GamePadProxy padData)
        {
            proxy = padData;
            return this;
        }


        public GamePad RefreshView()
        {
            RefreshView_Clickable();
            // A multiplier of 1 shows no text; otherwise, for example, fruitMulti 3 shows "x3".
            text_mulit.text = GameManager.instance.proxy.shop.curLevelSetting.fruitMulti == 1 ? "" :
                string.Format("x{0}", GameManager.instance.proxy.shop.curLevelSetting.fruitMulti);
            return this;
        }



        /// <summary>
        /// 设置 是否可点击
        /// </summary>
        /// <param name="value"></param>
        public GamePad SetIsClickable(bool value)
        {
            m_isClickable = value;
            // Keeps the Button in step with the flag, so a blocked pad ignores clicks even before
            // its mask is refreshed.
            btn_click.interactable = value;

            return this;
        }

        /// <summary>
        /// 刷新View 点击变化
        /// </summary>
        public GamePad RefreshView_Clickable(float duration = 0, bool? isClickableOverride = null)
        {
            // Clickable gives alpha 0 (mask invisible) and blocked gives alpha 1 (mask fully
            // shown). The override lets a caller show a state without changing m_isClickable.
            int value = (isClickableOverride ?? isClickable) ? 0 : 1;
            // A zero duration sets the colour at once; otherwise DOTween fades to it.
            if(duration == 0)
                img_mask.color = new Color(1, 1, 1, value);
            else
                img_mask.DOColor(new Color(1, 1, 1, value), duration);
            return this;
        }


        /// <summary>
        /// 刷新View 类型变化
        /// </summary>
        /// <param name="duration"></param>
        /// <returns></returns>
        public GamePad RefreshView_Type(float duration = 0)
        {
            img_icon.sprite = proxy.ingredient.setting.Icon;
            // Resizes the icon to the new sprite's native size, then ImageScaler shrinks it to
            // fit.
            img_icon.GetComponent<ImageScaler>().SetNativeSize().Fit(ImageScaler.FitMode.Shrink);
            return this;

        }




        /// <summary>
        /// 匹配消失
        /// </summary>
        /// <param name="duration"></param>
        /// <returns></returns>
        public GamePad MatchDisappear(float duration = 0.2f, int fx_id = 0)
        {
            // Resets the scale to one first, so the shrink always starts from full size.
            transform.localScale = Vector3.one;
            transform.DOScale(Vector3.zero, duration).OnComplete(() =>
            {
                // Destroys the whole tile once the scale reaches zero.
                Destroy(gameObject);
            });
            return this;
        }
    }
}
