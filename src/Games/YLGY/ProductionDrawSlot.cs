/*
 * GameObjectGroup switches a list of objects together, and each GameObjectEntry can invert the
 * flag. ProductionDrawSlot draws one ProductionProxy. SetUp moves the evt_onLevelChanged
 * subscription from the old proxy to the new one, fills the ingredient views and redraws, and the
 * fluent setters return the slot for chaining. UI fields that are unassigned are skipped.
 * OnDisable calls SetUp(null), so a slot drops its subscription when disabled and needs SetUp
 * again after it is re-enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    [System.Serializable]
    public class GameObjectGroup
    {
        public List<GameObjectEntry> entries = new List<GameObjectEntry>();

        public void SetActive(bool active)
        {
            foreach (var entry in this.entries)
            {
                entry.SetActive(active);
            }
        }
    }

    [System.Serializable]
    public class GameObjectEntry
    {
        public GameObject go;
        public bool isInvert;

        public void SetActive(bool active)
        {
            // An inverted entry is shown when the group is switched off and hidden when it is
            // switched on.
            go.SetActive(isInvert ? !active : active);
        }
    }

    public class ProductionDrawSlot : MonoBehaviour
    {
        public UIButton btn_click;
        public Image img_icon;
        public GameObject go_unlock;
        public GameObject go_onSelected;
        public GameObject go_isCanLevelUp;
        public List<GameObject> go_stars;
        public List<GameObject> go_raritys;
        public List<GameObjectGroup> go_stars_extend;
        public List<GameObjectGroup> go_raritys_extend;
        public Text text_name;
        public Text text_des;
        public Text text_price;
        public Text text_saledCount;
        public Text text_exp;
        public Slider sld_exp;
        public List<GameFruitDrawSlot> ingredients;

        public ProductionProxy production { get; set; }
        public bool isSelected => this.m_isSelected;
        private bool m_isSelected = false;

        public ProductionDrawSlot SetUp(ProductionProxy production)
        {
            // Unsubscribing first keeps a reused slot from reacting to level changes of a proxy it
            // no longer shows.
            if (this.production != null) this.production.evt_onLevelChanged -= this.RefreshView;

            this.production = production;
            if(this.production != null) this.production.evt_onLevelChanged += this.RefreshView;

            if(this.production != null)
            {
                // Ingredient views are filled only when exactly three are assigned, and they take
                // the first three ingredients of the proxy.
                if(this.ingredients != null && this.ingredients.Count == 3)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        this.ingredients[i].SetUp(production.ingredients[i].setting);
                    }
                }
                
                // A null proxy skips this, so the previous visuals stay on screen.
                this.RefreshView();
            }
            return this;
        }

        public ProductionDrawSlot SetOnClick(System.Action onClick)
        {
            // Assignment replaces any earlier handler instead of adding one.
            if (this.btn_click != null) this.btn_click.onClick = onClick;

            return this;
        }

        public ProductionDrawSlot SetIsSelected(bool value)
        {
            this.m_isSelected = value;

            if (this.go_onSelected != null) this.go_onSelected.SetActive(value);

            return this;
        }

        private void RefreshView()
        {
            if (this.production == null) return;

            if (this.go_stars != null && this.go_stars.Count > 0)
            {
                for (int i = 0; i < this.go_stars.Count; i++)
                {
                    var star = this.go_stars[i];
                    // Stars fill up to the level: level 2 with five stars lights the first two.
                    if (star != null) star.SetActive(i < this.production.data.level);
                }
            }

            if (this.go_stars_extend != null && this.go_stars_extend.Count > 0)
            {
                for (int i = 0; i < this.go_stars_extend.Count; i++)
                {
                    var star = this.go_stars_extend[i];
                    // Only the group at level - 1 is switched on; at level 0 every group is
                    // switched off, which still shows their inverted entries.
                    if (star != null) star.SetActive(i == (this.production.data.level - 1));
                }
            }

            if (this.go_raritys != null && this.go_raritys.Count > 0)
            {
                for (int i = 0; i < this.go_raritys.Count; i++)
                {
                    var rarity = this.go_raritys[i];
                    // Only the object at RarityIndex is shown; an index outside the list shows
                    // none.
                    if (rarity != null) rarity.SetActive(i == this.production.setting.RarityIndex);
                }
            }

            if (this.go_raritys_extend != null && this.go_raritys_extend.Count > 0)
            {
                for (int i = 0; i < this.go_raritys_extend.Count; i++)
                {
                    var rarity = this.go_raritys_extend[i];
                    if (rarity != null) rarity.SetActive(i == this.production.setting.RarityIndex);
                }
            }

            // Level 0 is shown as not yet unlocked.
            if (this.go_unlock != null) this.go_unlock.SetActive(this.production.data.level == 0);
            if (this.img_icon != null) this.img_icon.sprite = this.production.setting.Icon;
            if (this.text_name != null) this.text_name.text = this.production.setting.name.ToString();
            if (this.text_des != null) this.text_des.text = this.production.setting.des.ToString();
            if (this.text_price != null) this.text_price.text = this.production.price.ToString();
            if (this.text_saledCount != null) this.text_saledCount.text = this.production.data.orderCount.ToString();
            if (this.text_exp != null) this.text_exp.text = $"{this.production.exp_cur}/{this.production.exp_max}";
            // Progress is clamped to 0..1; for example, 30 of 120 exp gives 0.25.
            if (this.sld_exp != null) this.sld_exp.value = Mathf.Clamp01((float)this.production.exp_cur / this.production.exp_max);
            if (this.go_isCanLevelUp != null) this.go_isCanLevelUp.SetActive(this.production.isCanLevelUp);
        }

        private void OnDisable()
        {
            this.SetUp(null);
        }
    } 
}
