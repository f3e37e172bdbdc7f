/*
 * Offers a set of random fruit ingredients, one per slot. On show it picks ingredient ids and
 * displays them; the get button adds fruitCount of each, and the video button adds fruitCount
 * times videoMulit after an ad whose result is not a failure.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace EvlaLio.Games.YLGY
{
    public class Screen_FruitCart : ScreenBase<Screen_FruitCart>
    {
        public List<GameFruitDrawSlot> slots = new();
        public List<IngredientProxy> fruits { get; set; } = new();

        public UIButton btn_get;
        public UIButton btn_video;
        public UIButton btn_close;

        int fruitCount=3;
        int videoMulit=3;

        public override void OnInit()
        {
            btn_get.onClick = NormalGet;
            btn_video.onClick = VideoGet;
            btn_close.onClick = Hide;
        }

        public override void OnRelased()
        {
        }

        public override void OnShow()
        {
            RefreshView();
        }

        public override void OnHide()
        {
        }

        void RefreshView()
        {
            // Ids from Screen_MatchGameStart.TakeRandom are sorted ascending and mapped to shop
            // ingredients by setting id; First throws if an id has no matching ingredient. The
            // list is kept so the get buttons credit exactly the fruits that were shown.
            this.fruits = Screen_MatchGameStart.TakeRandom(slots.Count)
                .OrderBy(item => item)
                .Select(index => gm.proxy.shop.ingredients.First(item => item.setting.id == index))
                .ToList();

            for (int i = 0; i < slots.Count; i++)
            {
                var slot = slots[i];
                var fruit = fruits[i];
                slot.SetUp(fruit.setting)
                    .SetUpCountText($"x{fruitCount}");
            }
        }

        void NormalGet()
        {
            foreach (var item in fruits)
            {
                item.ChangeCount(this.fruitCount);
            }
            Hide();
        }

        void VideoGet()
        {
            gm.mgr_ad.PlayVideo((PlayADResultType evt) =>
            {
                if (evt == PlayADResultType.failure) return;

                foreach (var item in fruits)
                {
                    // With the defaults each fruit gains 3 × 3 = 9 instead of 3.
                    item.ChangeCount(this.fruitCount*this.videoMulit);
                }
                Hide();
            });
        }
    }
}
