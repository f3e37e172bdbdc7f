/*
 * Wraps a Unity Button with a click pipeline. On each press it runs the _InternalOnClick hook,
 * plays a sound, invokes onClick, then runs and clears any one-shot callbacks queued with
 * OnNextClick. Awake finds the Button and an optional CanvasGroup, and isInteractable reads and
 * writes the CanvasGroup when there is one, otherwise the Button. A red-dot object can be toggled
 * through isRedTip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 自定义Button
    /// </summary>
    [RequireComponent(typeof(UnityEngine.UI.Button))]
    public class UIButton : MonoBehaviour
    {
        /// <summary>
        /// 自定义点击音效
        /// </summary>
        public AudioClip clipOverride;

        /// <summary>
        /// 红点提示GO
        /// </summary>
        public GameObject go_redTip;

        /// <summary>
        /// 点击音效 (为空则使用默认点击音效)
        /// </summary>
        public AudioClip clip => clipOverride == null ? GameManager.instance.mgr_audio.audio_btnClick : clipOverride;
        /// <summary>
        /// 按钮点击回调
        /// </summary>
        public Action onClick { get; set; }
        /// <summary>
        /// Button组件
        /// </summary>
        protected UnityEngine.UI.Button btn { get; private set; }
        /// <summary>
        /// CanvasGroup组件
        /// </summary>
        protected CanvasGroup group { get; private set; }
        /// <summary>
        /// 是否可点击
        /// </summary>
        public bool isInteractable
        {
            get
            {
                // When a CanvasGroup exists, only it is read or written, and the Button's own flag
                // is left as it was.
                if(group != null)
                {
                    return group.interactable;
                }
                else
                {
                    return btn.interactable;
                }
            }
            set
            {
                if(group != null)
                {
                    group.interactable = value;
                }
                else
                {
                    btn.interactable = value;
                }
            }
        }

        /// <summary>
        /// 是否播放默认音效
        /// </summary>
        public bool isPlay = true;

        /// <summary>
        /// next回掉
        /// </summary>
        private List<Action> m_onNexts = new List<Action>();

        /// <summary>
        /// 是否显示红点提示
        /// </summary>
        public bool isRedTip
        {
            get
            {
                return m_isRedTip;
            }

            set
            {
                SetIsRedTip(value);
            }
        }

        private bool m_isRedTip;


        /// <summary>
        /// btn and group are only set here, so isInteractable must not be used before Awake has
        /// run.
        /// </summary>
        private void Awake()
        {
            btn = GetComponent<UnityEngine.UI.Button>();
            group = GetComponent<CanvasGroup>();
            btn.onClick.AddListener(() =>
            {
                // The subclass hook runs before the sound and onClick, so a button that despawns
                // itself there still has its sound and callbacks run.
                _InternalOnClick();

                if(isPlay)
                {
                    GameManager.instance.mgr_audio.PlayShot(clip);
                }

                // 执行btn回调
                onClick?.Invoke();

                // Returns early to skip the copy when nothing is queued.
                if(m_onNexts.Count == 0) { return; }
                // The queue is copied and cleared before running, so a callback that calls
                // OnNextClick queues for the following press instead of running now.
                List<Action> list = new List<Action>(m_onNexts);
                m_onNexts.Clear();
                list.ForEach(item =>
                {
                    item?.Invoke();
                });
            });
        }

        /// <summary>
        /// 内部点击事件 (Overrid)
        /// </summary>
        public virtual void _InternalOnClick()
        {
        }

        /// <summary>
        /// 设置NextClick回调
        /// </summary>
        /// <param name="onNext"></param>
        public void OnNextClick(Action onNext)
        {
            // Queued callbacks run once, on the next press only, after onClick.
            m_onNexts.Add(onNext);
        }

        public void SetIsRedTip(bool value)
        {
            m_isRedTip = value;

            // go_redTip is optional; without it, only the flag changes.
            if(go_redTip != null)
            {
                go_redTip.SetActive(value);
            }
        }
    }
}
