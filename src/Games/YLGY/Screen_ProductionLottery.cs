/*
 * Runs the lottery screen's draw cycle and the cooldown on free video draws. A draw is paid either
 * by one ticket or by a finished ad. It picks a random production, adds one exp to it, and spins
 * three slots to that production's ingredients, ordered by rarity. The result card appears when
 * the last spin tween completes. The time left on the cooldown is computed from online time on
 * show and before each video draw, then counted down every frame in OnUpdata using unscaled time.
 * OnHide removes the handlers that OnShow registers, so the two must stay paired.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// Lottery screen. A normal draw spends one lottery ticket. A video draw is free after an ad,
    /// with a cooldown of c_FreeCoolDownMinute measured against online time.
    /// </summary>
    public class Screen_ProductionLottery : ScreenBase<Screen_ProductionLottery>
    {
        public MilkTeaShopProxy proxy => gm.proxy.shop;

        public ProductionDrawSlot result_pdDrawer;

        public List<GameFruitDrawSlot> result_ingDrawers;

        public GameObject go_isFirstGetted;
        public UIButton btn_close;
        public UIButton btn_draw;
        public UIButton btn_video;
        public UIButton btn_jump;

        public Text text_lottery;
        public Text text_videoCountDown;

        public Image bg;
        public Image img_result;
        public Image img_handler;

        public List<LotterySlot> slot_drawers;

        public List<Sprite> spr_handlerAnims;

        public Sprite spr_unknown;

        /// <summary>
        /// Slide-in tween of the result card. It is killed before each restart or hide so that two
        /// moves don't fight over the card's position.
        /// </summary>
        Tween resultTwn = null;

        Tween handlerTwn = null;

        Material m_material;

        Vector2 m_offset;

        bool m_isDrawing = false;

        /// <summary>
        /// Time still left before a video draw is allowed, where zero means ready. It is set from
        /// online time, then reduced frame by frame in OnUpdata.
        /// </summary>
        System.TimeSpan m_videoCountDown;

        public static float c_FreeCoolDownMinute = 5f;

        public override void OnInit()
        {
            btn_close.onClick = Hide;
            btn_draw.onClick = NormalDraw;
            btn_video.onClick = VideoDraw;
            btn_jump.onClick = JumpAnim;
            // Cached so that OnUpdata can scroll the background texture offset every frame.
            m_material = bg.materialForRendering;
        }

        public override void OnRelased()
        {
        }

        public override void OnShow()
        {
            m_videoCountDown = new System.TimeSpan();
            // The video button stays disabled until online time arrives. If the fetch fails, it
            // stays disabled for this showing.
            btn_video.isInteractable = false;
            Mgr_Schedule.GetOnlineNow((bool isSuccess, System.DateTime now) =>
            {
                if (!isSuccess)
                    return;
                btn_video.isInteractable = true;
                m_videoCountDown = GetVideoCountDown(now);
                Debug.Log($"m_videoCountDown:{m_videoCountDown.TotalSeconds}");
            });
            gm.mgr_schedule.RegisterUpdater(OnUpdata);
            gm.proxy.evt_onLotteryChanged += RefreshLotteryCount;

            RefreshLotteryCount();

            SetIsDrawing(false);

            // Resets the slots and hides the card so that a result from an earlier showing isn't
            // left on screen.
            slot_drawers.ForEach(item => item.ShowDefaultInstance());
            HideResult();
        }

        public override void OnHide()
        {
            gm.mgr_schedule.UnregisterUpdater(OnUpdata);
            gm.proxy.evt_onLotteryChanged -= RefreshLotteryCount;
        }
        
        
        
        System.TimeSpan GetVideoCountDown(System.DateTime now)
        {
            // For example, with a 5-minute cooldown and the last free draw 3 minutes ago, 2
            // minutes are left. At 7 minutes ago the value is negative, so Zero is returned.
            var left = System.TimeSpan.FromMinutes(c_FreeCoolDownMinute) - (now - gm.proxy.shop.lastFreeLotteryTime);
            if (left.TotalSeconds <= 0)
                return System.TimeSpan.Zero;
            else
                return left;
        }

        void NormalDraw()
        {
            // When tickets are short, a tip is shown and no draw starts.
            if (!gm.proxy.TryUseLottery(1))
            {
                gm.mgr_ui.ShowTip("抽奖次数不足", 1.5f);
                return;
            }
            Draw();
        }

        void VideoDraw()
        {
            if (m_videoCountDown.TotalSeconds > 0)
            {
                gm.mgr_ui.ShowTip("等待广告冷却中", 1.5f);
                return;
            }
            // The cooldown is checked again against fresh online time, because the local countdown
            // only follows frame time.
            Mgr_Schedule.GetOnlineNow((bool isSuccess, System.DateTime now) =>
            {
                if (!isSuccess)
                {
                    return;
                }
                m_videoCountDown = GetVideoCountDown(now);
                if (m_videoCountDown.TotalSeconds > 0)
                {
                    return;
                }
                gm.mgr_ad.PlayVideo((PlayADResultType evt) =>
                {
                    if (evt == PlayADResultType.failure) return;

                    // The online time fetched before the ad becomes the new start of the cooldown,
                    // and the local countdown restarts at its full length.
                    gm.proxy.shop.lastFreeLotteryTime = now;
                    m_videoCountDown = System.TimeSpan.FromMinutes(c_FreeCoolDownMinute);
                    Draw();
                });
            });
            
        }

        void Draw()
        {
            SetIsDrawing(true);
            PlayHandlerAnim();
            HideResult();
            img_result.sprite = spr_unknown;
            ProductionProxy resultProduction = proxy.GetRandomProduction();
            // Exp is added as soon as the production is picked, before any animation finishes.
            resultProduction.AddExp(1);
            slot_drawers.ForEach(item => item.ShowDefaultInstance());

            m_twns.Clear();

            var ings = resultProduction.setting.IngredientSettings
                .OrderBy(item => item.rarity)
                .ToList();

            // Needs at least three ingredient settings and three slot drawers. Slot i spins to the
            // i-th ingredient in ascending rarity.
            for (int i = 0; i < 3; i++)
            {
                m_twns.Add(slot_drawers[i].ShowDraw(ings[i],gm.mgr_asset.ingredient.list, 8f,40, i));
            }

            // Only the third tween carries the finishing step. Completing it early through
            // JumpAnim runs this callback at once.
            m_twns.Last().OnComplete(() =>
            {
                Debug.Log($"抽到:{resultProduction.setting.name} 当前数量:{resultProduction.data.exp}");
                SetIsDrawing(false);
                img_result.sprite = resultProduction.setting.Icon;
                ShowResult(resultProduction);
            });
        }


        List<Tween> m_twns = new List<Tween>();


        public void OnUpdata(GameFrameInfo info)
        {
            var dt = info.unScaledDeltaTime;
            // Scrolls the background diagonally by 0.1 texture units per second on each axis,
            // unaffected by time scale.
            m_offset += new Vector2(-1, 1) * dt * 0.1f;
            m_material.mainTextureOffset = m_offset;

            // Counts down by real frame time; for example, 2 seconds left and a 0.5-second frame
            // leave 1.5 seconds. Any value at or below zero is clamped to Zero, which hides the
            // label.
            if(m_videoCountDown.TotalSeconds > 0)
                m_videoCountDown -= System.TimeSpan.FromSeconds(info.unScaledDeltaTime);
            else
                m_videoCountDown = System.TimeSpan.Zero;
            text_videoCountDown.gameObject.SetActive(m_videoCountDown.TotalSeconds>0);
            text_videoCountDown.text = "倒计时:"+ m_videoCountDown.ToString(@"mm\:ss"); 
        }

        public void JumpAnim()
        {
            // Completing each spin tween snaps the slots to their final faces and fires the last
            // tween's OnComplete, which shows the result.
            m_twns.ForEach(twn => twn.Complete());
            m_twns.Clear();
        }

        void PlayHandlerAnim()
        {
            // Completing the previous tween first runs its OnComplete, which puts the handle back
            // on frame 0.
            handlerTwn?.Complete();
            int index = 0;
            // Tweens an integer index from 0 up to the frame count over one second. The final
            // value equals Count, so the index is bounds-checked before use.
            handlerTwn = DOTween.To(() => index, value =>
            {
                index = value;
                if (index < spr_handlerAnims.Count)
                    img_handler.sprite = spr_handlerAnims[index];
            }, spr_handlerAnims.Count, 1f)
                .OnComplete(() =>
                {
                    img_handler.sprite = spr_handlerAnims[0];
                });
        }

        void SetIsDrawing(bool value)
        {
            m_isDrawing = value;
            // During a spin the draw and video buttons are hidden and only the skip button shows,
            // so no second draw can start from this screen mid-spin.
            btn_draw.gameObject.SetActive(!value);
            btn_video.gameObject.SetActive(!value);
            btn_jump.gameObject.SetActive(value);
        }

        void RefreshLotteryCount()
        {
            text_lottery.text = string.Format("{0}", gm.proxy.data.lottery);
        }

        void HideResult()
        {
            resultTwn?.Kill();
            result_pdDrawer.transform.localPosition = new Vector3(0, -500, 0);
        }

        void ShowResult(ProductionProxy production)
        {
            resultTwn?.Kill();
            // Slides the card from y -500 up to 0 over half a second. Passing true to From places
            // the card at -500 immediately.
            resultTwn = result_pdDrawer.transform.DOLocalMoveY(0, 0.5f).From(-500, true).SetEase(Ease.Linear);
            result_pdDrawer.SetUp(production);
            for (int i = 0; i < 3; i++)
            {
                result_ingDrawers[i].SetUp(production.setting.IngredientSettings[i]);
            }
            // Marks a first acquisition when exp is exactly 1 after Draw's AddExp(1).
            go_isFirstGetted.gameObject.SetActive(production.data.exp == 1);
        }


    }
}
