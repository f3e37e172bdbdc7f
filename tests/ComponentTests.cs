/*
 * Tests single UI widgets in isolation. Each test builds bare GameObjects with New, assigns the
 * component's fields by hand, then drives it through World's Start, Frames and Run helpers. It
 * checks the resulting text, transforms, alpha and callbacks. Timing is counted in frames, and the
 * assertions pair durations with frame counts of roughly thirty per second: a one-second tip is
 * done after 31 frames and a two-second bubble after 65.
 */
using DG.Tweening;
using EvlaLio;
using EvlaLio.Games.YLGY;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.World;

namespace Tests
{
    public class ComponentTests
    {
        /// <summary>
        /// Gives each object a RectTransform so UI components get rect layout, parents it when a
        /// parent is passed (null keeps it at the scene root), and returns the newly added
        /// component.
        /// </summary>
        static T New<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        [Fact]
        public void EITipFloatsUpFadesAndCallsBack()
        {
            Start();
            var tip = New<EITip>("tip");
            tip.root = tip.transform;
            tip.group = tip.gameObject.AddComponent<CanvasGroup>();
            tip.text_msg = New<Text>("msg", tip.transform);
            EITip finished = null;
            // ShowTip with a duration of 1 animates the root upward toward y 300 while staying
            // opaque, then fades the group; the callback receives the tip itself, so finished
            // shows both that the animation ended and on which instance.
            tip.ShowTip("你好", 1, item => finished = item);
            Assert.Equal("你好", tip.text_msg.text);
            Frames(15);
            Assert.InRange(tip.root.localPosition.y, 1, 299);
            Assert.Equal(1, tip.group.alpha);
            Frames(12);
            // The checks at 15, 27 and 31 frames are ranges because they land mid-tween: rising
            // but still opaque, then part-way faded with the callback not yet run.
            Assert.InRange(tip.group.alpha, 0.01f, 0.99f);
            Assert.Null(finished);
            Frames(4);
            Assert.Same(tip, finished);
            // Once complete the tweens sit exactly on their end values, y 300 and alpha 0, so
            // exact equality is used here.
            Assert.Equal(300, tip.root.localPosition.y);
            Assert.Equal(0, tip.group.alpha);

            // The manager shows the tip under tr_pop; with a duration of 0.5 it must be gone
            // within 16 frames.
            gm.mgr_ui.ShowTip("金币不足!", 0.5f);
            Assert.Contains("金币不足!", Run("show tr_pop"));
            Frames(16);
            Assert.DoesNotContain("金币不足!", Run("show tr_pop"));
        }

        [Fact]
        public void EISlotSettersChainAndUpdateTheWidgetsItHas()
        {
            Start();
            var slot = New<EISlot>("slot");
            slot.btn_click = New<Button>("slot_button", slot.transform);
            slot.img_icon = New<Image>("icon", slot.transform);
            slot.text_num = New<Text>("num", slot.transform);
            slot.go_onSelected = new GameObject("selected");
            var icon = Sprite.Create(new Texture2D(10, 10), new Rect(0, 0, 10, 10), Vector2.zero);
            int first = 0, second = 0;
            // Every setter returns the slot itself, so the whole chain must evaluate to the same
            // instance; go_onSelected is a plain GameObject because only its active flag is read.
            Assert.Same(slot, slot.SetOnClick(() => first++).SetIcon(icon).SetNumber("5").SetName("草莓").SetIsSelected(true).SetCustomData(7));
            Assert.Equal("5", slot.text_num.text);
            Assert.Equal("草莓", slot.str_name);
            Assert.Same(icon, slot.spr_icon);
            Assert.True(slot.go_onSelected.activeSelf);
            Assert.Equal(7, slot.customData);
            Run("click slot_button");
            // A second SetOnClick replaces the first handler rather than adding one: after two
            // clicks each counter is 1, not first at 2.
            slot.SetOnClick(() => second++).SetIsSelected(false);
            Run("click slot_button");
            Assert.Equal((1, 1), (first, second));
            Assert.False(slot.go_onSelected.activeSelf);
        }

        [Fact]
        public void ImageScalerSetsNativeSizeAndFitsItsParent()
        {
            Start();
            var box = New<RectTransform>("box");
            box.sizeDelta = new Vector2(200, 100);
            var image = New<Image>("image", box);
            image.sprite = Sprite.Create(new Texture2D(400, 400), new Rect(0, 0, 400, 400), Vector2.zero);
            var scaler = image.gameObject.AddComponent<ImageScaler>();
            var rect = (RectTransform)image.transform;
            // Adding ImageScaler sets the image to its sprite's native 400x400 and scales it
            // inside the 200x100 box by the smaller ratio: min(200/400, 100/400) = 0.25.
            Assert.Equal(new Vector2(400, 400), rect.sizeDelta);
            Assert.Equal(0.25f, rect.localScale.x);
            // Extend uses the larger ratio instead, max(0.5, 0.25) = 0.5, so the image covers the
            // box.
            scaler.Fit(ImageScaler.FitMode.Extend);
            Assert.Equal(0.5f, rect.localScale.x);
            // With mode None later frames must not refit, so the scale stays at Extend's 0.5.
            scaler.fitMode = ImageScaler.FitMode.None;
            Frames(3);
            Assert.Equal(0.5f, rect.localScale.x);

            // RawImage takes its native size from the texture; fitting 50x20 into 200x100 gives
            // min(200/50, 100/20) = min(4, 5) = 4.
            var raw = New<RawImage>("raw", box);
            raw.texture = new Texture2D(50, 20);
            raw.gameObject.AddComponent<ImageScaler>();
            Assert.Equal(new Vector2(50, 20), ((RectTransform)raw.transform).sizeDelta);
            Assert.Equal(4, raw.transform.localScale.x);
        }

        [Fact]
        public void EIDOTweenAnimationCtrlPlaysOnEnableAndCompletesOnDisable()
        {
            Start();
            var go = new GameObject("animated");
            // The object starts inactive so that the tween is started by the control reacting to
            // activation rather than by AddComponent; after 15 frames the scale lies strictly
            // between 1 and the end value 2.
            go.SetActive(false);
            var anim = go.AddComponent<DOTweenAnimation>();
            anim.animationType = DOTweenAnimation.AnimationType.Scale;
            anim.endValueV3 = Vector3.one * 2;
            go.AddComponent<EIDOTweenAnimationCtrl>();
            go.SetActive(true);
            Frames(15);
            Assert.InRange(go.transform.localScale.x, 1.01f, 1.99f);
            // Deactivating completes the tween at its end value 2; reactivating rewinds it to 1
            // and plays it again.
            go.SetActive(false);
            Assert.Equal(2, go.transform.localScale.x);
            go.SetActive(true);
            Assert.Equal(1, go.transform.localScale.x);
            Frames(15);
            Assert.InRange(go.transform.localScale.x, 1.01f, 1.99f);
        }

        [Fact]
        public void Screen_ConfirmRunsTheChosenActionAndHides()
        {
            Start();
            bool confirmed = false, cancelled = false;
            var confirm = gm.mgr_ui.Pop<Screen_Confirm>();
            confirm.SetUp("删除存档?", act_confirm: () => confirmed = true, act_cancel: () => cancelled = true);
            var shown = Run("show Screen_Confirm(Clone)");
            Assert.Contains("删除存档?", shown);
            Assert.Contains("\"确认\"", shown);
            // Clicking confirm runs only act_confirm and hides the screen; the default confirm
            // label was read from the shown text.
            Run("click btn_comfirm");
            Assert.Equal((true, false), (confirmed, cancelled));
            Assert.False(confirm.isShow);

            confirmed = false;
            // The positional overload takes the confirm and cancel labels before the actions, and
            // the cancel label replaces the default one.
            gm.mgr_ui.Pop<Screen_Confirm>().SetUp("再来一局?", "好", "不了", () => confirmed = true, () => cancelled = true);
            Assert.Contains("\"不了\"", Run("show Screen_Confirm(Clone)"));
            Run("click btn_cancel");
            Assert.Equal((false, true), (confirmed, cancelled));
            Assert.False(confirm.isShow);
        }

        [Fact]
        public void DrawersShowALevelAndALocationAndTalkTextBoxATwoSecondBubble()
        {
            Start();
            var level = New<ShopLevelDrawer>("level");
            level.text_curlevel = New<Text>("name", level.transform);
            level.text_maxSpliter = New<Text>("spliters", level.transform);
            var setting = gm.mgr_asset.shopLevel.list[3];
            // The level drawer shows the setting's name and its maxSpliter as text, and keeps the
            // setting it was given.
            level.ShowLevel(setting);
            Assert.Equal((setting.name, setting.maxSpliter.ToString()), (level.text_curlevel.text, level.text_maxSpliter.text));
            Assert.Same(setting, level.setting);

            var location = New<ShopLocationDrawer>("location");
            location.text_rent = New<Text>("rent", location.transform);
            location.text_unlockMoney = New<Text>("money", location.transform);
            location.img_icon = New<Image>("icon", location.transform);
            var place = gm.mgr_asset.shopLocation.list[1];
            location.ShowSetting(place);
            // The rent text is the location's customer count plus a per-hour suffix, and the
            // unlock text is its cast value; the icon is the setting's Icon sprite.
            Assert.Equal(($"{place.customer}人/小时", place.cast.ToString()), (location.text_rent.text, location.text_unlockMoney.text));
            Assert.Same(place.Icon, location.img_icon.sprite);

            var talker = New<RectTransform>("talker");
            var done = false;
            var talk = gm.mgr_ui.ShowTalkText(talker);
            // With a duration of 2 the callback runs and the box hides between frame 55 and frame
            // 65.
            talk.ShowWords("要一杯珍珠奶茶", 2, () => done = true);
            Assert.Contains("要一杯珍珠奶茶", Run("show talker"));
            Frames(55);
            Assert.False(done);
            Frames(10);
            Assert.True(done);
            Assert.False(talk.gameObject.activeSelf);
            // new words on a talking box replace the old ones for another two seconds
            talk = gm.mgr_ui.ShowTalkText(talker);
            // ShowWords without a duration also lasts two seconds, and the second call at frame 30
            // restarts that timer, so the box is still up 55 frames later (85 after the first
            // words) and gone by 65.
            talk.ShowWords("先来一杯");
            Frames(30);
            talk.ShowWords("再来一杯");
            Assert.Contains("再来一杯", Run("show talker"));
            Frames(55);
            Assert.True(talk.gameObject.activeSelf);
            Frames(10);
            Assert.False(talk.gameObject.activeSelf);
        }
    }
}
