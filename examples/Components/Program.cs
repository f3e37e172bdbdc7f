// An example of the reusable components, used as a screen or a game would use them, in a world booted as the Player boots it.
using System;
using DG.Tweening;
using EvlaLio;
using EvlaLio.Games.YLGY;
using UnityEngine;
using UnityEngine.UI;

namespace Components
{
    static class Program
    {
        static T New<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        static void Main()
        {
            // The time server stand-in on this machine, as play.sh starts it.
            var clock = new TimeServer.Server(int.Parse(Environment.GetEnvironmentVariable("TIME_SERVER_PORT") ?? "8790"), 0);
            clock.Start();
            Environment.SetEnvironmentVariable("TIME_SERVER_URL", clock.Url + "index.php/app/user/getNcdConf");
            var gm = Player.Session.Start();
            Player.Session.Frames(2);

            // EITip: floats a message up, fades it out and calls back.
            var tip = New<EITip>("tip");
            tip.root = tip.transform;
            tip.group = tip.gameObject.AddComponent<CanvasGroup>();
            tip.text_msg = New<Text>("msg", tip.transform);
            tip.ShowTip("订单完成", 1, item => Console.WriteLine($"EITip: \"{item.text_msg.text}\" done at y={item.root.localPosition.y}, alpha={item.group.alpha}"));
            Player.Session.Frames(31);

            // EISlot: a slot with its widgets, set up by chained setters.
            var slot = New<EISlot>("slot");
            slot.btn_click = New<Button>("slot_button", slot.transform);
            slot.img_icon = New<Image>("icon", slot.transform);
            slot.text_num = New<Text>("num", slot.transform);
            slot.text_name = New<Text>("name", slot.transform);
            slot.go_onSelected = new GameObject("selected");
            var icon = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), Vector2.zero);
            slot.SetName("草莓").SetNumber("12").SetIcon(icon).SetIsSelected(true).SetOnClick(() => Console.WriteLine("EISlot: clicked"));
            Console.WriteLine($"EISlot: name={slot.text_name.text}, number={slot.text_num.text}, icon={slot.spr_icon.rect.width}x{slot.spr_icon.rect.height}, selected={slot.go_onSelected.activeSelf}");
            Player.Session.Run("click slot_button");

            // ImageScaler: sizes an image to its sprite and fits it into its parent.
            var box = New<RectTransform>("box");
            box.sizeDelta = new Vector2(200, 100);
            var image = New<Image>("image", box);
            image.sprite = Sprite.Create(new Texture2D(400, 400), new Rect(0, 0, 400, 400), Vector2.zero);
            image.gameObject.AddComponent<ImageScaler>();
            Player.Session.Frames(3);
            var rect = (RectTransform)image.transform;
            Console.WriteLine($"ImageScaler: 400x400 sprite in a 200x100 box: size {rect.sizeDelta.x}x{rect.sizeDelta.y}, scale {rect.localScale.x}");

            // EIDOTweenAnimationCtrl: plays the object's DOTweenAnimations on enable and completes them on disable.
            var animated = new GameObject("animated");
            animated.SetActive(false);
            var anim = animated.AddComponent<DOTweenAnimation>();
            anim.animationType = DOTweenAnimation.AnimationType.Scale;
            anim.endValueV3 = Vector3.one * 2;
            animated.AddComponent<EIDOTweenAnimationCtrl>();
            animated.SetActive(true);
            Player.Session.Frames(15);
            Console.WriteLine($"EIDOTweenAnimationCtrl: enabled, scale after 0.5 s {animated.transform.localScale.x:0.00}");
            animated.SetActive(false);
            Console.WriteLine($"EIDOTweenAnimationCtrl: disabled, scale {animated.transform.localScale.x}");

            // Screen_Confirm: a message with a confirm and a cancel action, confirmed by a tap.
            var money = gm.proxy.data.money;
            gm.mgr_ui.Pop<Screen_Confirm>().SetUp("领取100金币?", "领取", "不了", () => gm.proxy.ChangeMoney(100), () => Console.WriteLine("Screen_Confirm: cancelled"));
            Console.WriteLine($"Screen_Confirm: shows \"{Screen_Confirm.instance.text_msg.text}\" [{Screen_Confirm.instance.text_confirm.text}] [{Screen_Confirm.instance.text_cancel.text}]");
            Player.Session.Run("click btn_comfirm");
            Console.WriteLine($"Screen_Confirm: confirmed, money {money} -> {gm.proxy.data.money}, shown={Screen_Confirm.instance.isShow}");

            // ShopLevelDrawer: shows a shop level from the game's settings.
            var drawer = New<ShopLevelDrawer>("level");
            drawer.text_curlevel = New<Text>("curlevel", drawer.transform);
            drawer.text_maxSpliter = New<Text>("maxSpliter", drawer.transform);
            drawer.text_maxMaker = New<Text>("maxMaker", drawer.transform);
            drawer.text_levelUpOrder = New<Text>("levelUpOrder", drawer.transform);
            drawer.ShowLevel(gm.mgr_asset.shopLevel.list[3]);
            Console.WriteLine($"ShopLevelDrawer: {drawer.text_curlevel.text}, spliters {drawer.text_maxSpliter.text}, makers {drawer.text_maxMaker.text}, orders {drawer.text_levelUpOrder.text}");

            Player.Session.Quit();
            clock.Stop();
        }
    }
}
