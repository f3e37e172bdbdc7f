/*
 * Tutorial guide overlay. SetUp types out the text and either shows a next button or, when given a
 * target, lifts that target above other UI with an override-sorted Canvas at sorting order 10001
 * plus a GraphicRaycaster so it can still be clicked. InvokeOnNext hides the guide, undoes those
 * canvas changes and then runs the stored callback.
 */
using DG.Tweening;
using EvlaLio;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public class Screen_Lead : ScreenBase<Screen_Lead>
    {
        public UIButton btn_next;
        public GameObject go_next;
        public Text text_content;
        Action m_onNext;
        Canvas m_canvas;
        GraphicRaycaster m_raycast;
        bool m_isCanvasAdded;
        bool m_isRaycastAdded;
        (bool, int) m_lastSorting;

        public override void OnInit()
        {
            btn_next.onClick = () => InvokeOnNext();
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

        public void SetUp(string content, Action onNext = null)
        {
            SetUp(content, null, onNext);
        }

        public void SetUp(string content, Transform target = null, Action onNext = null)
        {
            this.text_content.text = content;
            // DOText from an empty string over one second with linear ease, so the content appears
            // letter by letter.
            this.text_content.DOText("", 1)
                .From()
                .SetEase(Ease.Linear);
            m_onNext = onNext;
            // With a target the next button is hidden, and the guide advances only when something
            // calls InvokeOnNext.
            btn_next.gameObject.SetActive(target == null);
            go_next.gameObject.SetActive(target == null);
            if (target != null)
            {
                m_canvas = target.GetComponent<Canvas>();
                m_raycast = target.GetComponent<GraphicRaycaster>();
                // Records whether each component is added here, so ClearCanvas destroys only the
                // added ones and leaves existing components on the target.
                m_isCanvasAdded = m_canvas == null;
                m_isRaycastAdded = m_raycast == null;
                if (m_canvas == null)
                {
                    m_canvas = target.gameObject.AddComponent<Canvas>();
                }
                if (m_raycast == null)
                {
                    m_raycast = target.gameObject.AddComponent<GraphicRaycaster>();
                }
                // The previous sorting values are saved so ClearCanvas can put them back.
                m_lastSorting = (m_canvas.overrideSorting, m_canvas.sortingOrder);
                m_canvas.overrideSorting = true;
                m_canvas.sortingOrder = 10001;
            }
        }

        public void InvokeOnNext()
        {
            Hide();
            ClearCanvas();
            m_onNext?.Invoke();
        }

        void ClearCanvas()
        {
            if (m_raycast != null && m_isRaycastAdded)
            {
                GameObject.Destroy(m_raycast);
            }
            if (m_canvas != null)
            {
                (m_canvas.overrideSorting, m_canvas.sortingOrder) = m_lastSorting;
                if (m_isCanvasAdded) GameObject.Destroy(m_canvas);
            }
        }
    }
}
