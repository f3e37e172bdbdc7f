/*
 * Shows the details of a shop level: location name, maximum maker count, fruit multiplier and
 * fruit count; each label is optional and is skipped when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public class Screen_LevelDetail : ScreenBase<Screen_LevelDetail>
    {
        public UIButton btn_close;
        public Text text_location;
        public Text text_staffCount;
        public Text text_fruitCount;
        public Text text_fruitMulti;

        public void SetUp(ShopLevelSetting setting)
        {
            // A null setting leaves the labels as they were.
            if (setting == null) return;

            // location is 1-based: location 1 reads list entry 0, and a location of 0 or past the
            // list count throws.
            var locationSetting = gm.mgr_asset.shopLocation.list[setting.location-1];

            if (text_location != null)
            {
                text_location.text = locationSetting.name;
            }

            if (text_staffCount != null)
            {
                // The staff count label shows maxMaker.
                text_staffCount.text = setting.maxMaker.ToString();
            }

            if (text_fruitMulti != null)
            {
                text_fruitMulti.text = setting.fruitMulti.ToString();
            }

            if (text_fruitCount != null)
            {
                text_fruitCount.text = setting.fruitCount.ToString();
            }
        }

        public override void OnInit()
        {
            btn_close.onClick = Hide;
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
