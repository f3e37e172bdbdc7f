/*
 * Animates a vertical reel that scrolls through random ingredients and stops on a chosen result,
 * reusing a fixed set of slot views. ShowDraw fills a list of fakes and builds a DOTween sequence
 * that raises the content past fakeCount + 1 slot heights with a small overshoot, then settles
 * back. Each tween step calls UpdateContentPosition, which turns the y position into a top row
 * index. When that index changes, UpdateSlot moves and refills the slots so the visible window
 * keeps scrolling. The result is placed at row fakeCount + 1, where the settle tween ends.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    public class LotterySlot : MonoBehaviour
    {
        public RectTransform content;
        public List<GameFruitDrawSlot> slots;

        public Vector2 size { get; private set; }

        private Sequence m_seq;

        /// <summary>
        /// Row at the top of the window; ShowDraw sets it to int.MaxValue so the first position
        /// update always refills the slots.
        /// </summary>
        private int m_firstSlotIndex;
        private int m_fakeCount;
        private List<IngredientSetting> m_fakes = new List<IngredientSetting>();
        private IngredientSetting m_result;

        private AudioClip audio_draw => GameManager.instance.mgr_audio.audio_draw;
        private AudioClip audio_result => GameManager.instance.mgr_audio.audio_result;

        public void ShowDefaultInstance()
        {
            this.ResetAll();
            this.slots[0].SetUp(this.slots[0].setting ?? GameManager.instance.mgr_asset.ingredient.list[0]);
        }


        public Tween ShowDraw(IngredientSetting result = null,
            List<IngredientSetting> fakesLib = null,
            float duration = 5f, int fakeCount = 50,
            float delay = 0)
        {
            this.ResetAll();

            this.m_seq = DOTween.Sequence().SetDelay(delay);
            this.m_firstSlotIndex = int.MaxValue;
            this.m_result = result;
            this.m_fakeCount = fakeCount;

            fakesLib ??= GameManager.instance.mgr_asset.ingredient.list;
            this.m_fakes.Clear();
            this.m_fakes.Add(this.slots[0].setting ?? GameManager.instance.mgr_asset.ingredient.list[0]);
            // m_fakes gets the currently shown ingredient at index 0, then fakeCount + slots.Count
            // random picks; with 50 fakes and 3 slots it holds 54 entries.
            for (int i = 0; i < fakeCount + this.slots.Count; i++) 
                this.m_fakes.Add(fakesLib[UnityEngine.Random.Range(0, fakesLib.Count)]);

            // With fakeCount 50, slot height 100 and an overshoot of 0.2, this runs from 0 to 5120
            // over duration, and the next tween eases back to exactly 5100 in 0.2 s.
            this.m_seq.Append(DOTween.To(() => this.content.localPosition.y,
                (ctx) => { this.UpdateContentPosition(ctx); },
                (fakeCount + 1 + UnityEngine.Random.Range(0.1f, 0.3f)) * this.size.y, duration)
                .From(0, true));

            this.m_seq.Append(DOTween.To(() => this.content.localPosition.y, 
                (ctx) => { this.UpdateContentPosition(ctx); },
                (fakeCount + 1) * this.size.y, 0.2f)
                .OnStart(() =>
                {
                    GameManager.instance.mgr_audio.PlayShot(this.audio_result, 1, 1);
                }));

            return this.m_seq;
        }

        public void JumpAnim()
        {
            // Complete drives the sequence to its end values, so the reel lands on the result at
            // once.
            this.m_seq?.Complete();
        }

        private void ResetAll()
        {
            this.m_seq?.Kill();
            this.content.localPosition = Vector3.zero;

            this.size = (this.transform as RectTransform).rect.size;
            this.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, this.size.x);
            this.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.size.y);

            int index = 0;
            this.slots.ForEach(item =>
            {
                item.gameObject.SetActive(false);

                RectTransform rt = item.transform as RectTransform;
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, this.size.x);
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.size.y);

                item.gameObject.SetActive(true);

                item.transform.localPosition = new Vector3(0, -index * this.size.y);

                index++;
            });
        }


        private void UpdateContentPosition(float posY)
        {
            this.content.localPosition = new Vector3(0, posY);

            float slotIndex = posY / this.size.y;

            // A cast to int truncates toward zero, so one is subtracted for negative positions;
            // -0.5 maps to -1.
            int next = (int)slotIndex + (slotIndex >= 0 ? 0 : -1);
            
            if (next != this.m_firstSlotIndex)
            {
                Debug.Log(next);
                this.UpdateSlot(next);
            }
        }

        private void UpdateSlot(int index)
        {
            this.m_firstSlotIndex = index;

            for (int i = 0; i < this.slots.Count; i++)
            {
                var slot = this.slots[i];
                var contextIndex = index + i;
                // Row fakeCount + 1 shows the result and other rows wrap into m_fakes; at y 5100
                // with 3 slots, top row 51 is the result and rows 52 and 53 show fakes.
                var context = contextIndex == this.m_fakeCount +1 ? this.m_result : this.m_fakes[(contextIndex >= 0 ? contextIndex : this.m_fakes.Count + contextIndex - 1) % this.m_fakes.Count];

                slot.transform.localPosition = new Vector3(0, -contextIndex * this.size.y);

                slot.SetUp(context);
            }

            GameManager.instance.mgr_audio.PlayShot(this.audio_draw, 1, 0.3f);
        }
    }
}
