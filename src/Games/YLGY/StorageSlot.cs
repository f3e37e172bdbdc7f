/*
 * Shows one IngredientProxy's count in a GameFruitDrawSlot. SetUp moves the evt_onCountChanged
 * subscription to the new proxy, sets the drawer's ingredient, clears the mask and redraws; a null
 * proxy hides the content.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public sealed class StorageSlot : MonoBehaviour
    {
        public GameObject go_content;
        public GameObject go_mask;
        public GameFruitDrawSlot drawer;

        public IngredientProxy proxy { get; set; }

        public GameManager gm => GameManager.instance;
        public Screen_MilkTeaShop shop => Screen_MilkTeaShop.instance;

        public StorageSlot SetUp(IngredientProxy proxy)
        {
            // Unsubscribing from the old proxy first stops it from updating a slot that now shows
            // another ingredient.
            if (this.proxy != null) this.proxy.evt_onCountChanged -= this.RefreshView_Count;

            this.proxy = proxy;

            if (this.proxy != null)
            {
                this.proxy.evt_onCountChanged += this.RefreshView_Count;

                this.drawer.SetUp(proxy.setting);
            }

            this.SetUpMask(false);
            this.RefreshView();

            return this;
        }

        public void SetUpMask(bool isMask)
        {
            this.go_mask.SetActive(isMask);
        }

        public StorageSlot RefreshView()
        {
            if (this.proxy == null)
            {
                this.go_content.SetActive(false);
                return this;
            }

            this.go_content.SetActive(true);
            this.RefreshView_Count();

            return this;
        }
        private void RefreshView_Count()
        {
            this.drawer.SetUpCountText(this.proxy.data.count.ToString());
            // Multiplying white by 0.4 scales all four channels, so an ingredient with a count of
            // zero is drawn darker and translucent.
            this.drawer.img_icon.color = this.proxy.data.count > 0 ? Color.white : Color.white * 0.4f;
        }
    }
}
