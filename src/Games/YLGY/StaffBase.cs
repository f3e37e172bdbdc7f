/*
 * Base for staff that work at a station. It provides a progress bar whose value is mirrored to the
 * station, and pooled result bowls that subclasses fill and ClearResult returns to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace EvlaLio.Games.YLGY
{
    public abstract class StaffBase : RoleBase
    {
        public Image img_icon;
        public GameObject go_progress;
        public Image img_progress;

        public StationBase station { get; set; }
        public Transform tr_result => station.tr_result;

        protected List<FruitBowl> m_results = new List<FruitBowl>();

        public float progress
        {
            get => img_progress.fillAmount;
            set => SetProgress(value);
        }


        public virtual void OnUpdata(float delta) { }

        public void SetProgress(float progress)
        {
            // The bar is hidden at 0 or below and shown for any positive value; the station update
            // is skipped when no station is set.
            go_progress.SetActive(progress > 0);
            img_progress.fillAmount = progress;
            station?.SetProgress(progress);
        }

        public void ClearResult()
        {
            m_results.ForEach(item => gm.mgr_pool.Despawn(item));
            m_results.Clear();
        }
    }
}
