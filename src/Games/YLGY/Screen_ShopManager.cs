/*
 * Hosts two sub-panels, level and staff, forwarding each lifecycle call to both and keeping only
 * one of them active at a time. OnInit wires the buttons, initialises both panels and opens the
 * level panel by default. OnShow and OnHide reach both panels, even the inactive one.
 */
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    public class Screen_ShopManager : ScreenBase<Screen_ShopManager>
    {
        MilkTeaShopProxy proxy => gm.proxy.shop;

        public UIButton btn_close;

        public UIButton btn_openStaffPanel;

        public UIButton btn_openLevelPanel;


        public StaffPanel staffPanel;

        public LevelPanel levelPanel;


        public override void OnInit()
        {
            btn_close.onClick = Hide;
            btn_openLevelPanel.onClick = OpenLevelPanel;
            btn_openStaffPanel.onClick = OpenStaffPanel;

            levelPanel.OnInit();
            staffPanel.OnInit();
            OpenLevelPanel();
        }


        public override void OnRelased()
        {
            levelPanel.OnRelased();
            staffPanel.OnRelased();
        }

        public override void OnShow()
        {
            levelPanel.OnShow();
            staffPanel.OnShow();
        }


        public override void OnHide()
        {
            levelPanel.OnHide();
            staffPanel.OnHide();
        }

        /// <summary>
        /// Switching panels only toggles their active state, so neither panel is re-initialised.
        /// </summary>
        public void OpenLevelPanel()
        {
            levelPanel.gameObject.SetActive(true);
            staffPanel.gameObject.SetActive(false);
        }

        public void OpenStaffPanel()
        {
            levelPanel.gameObject.SetActive(false);
            staffPanel.gameObject.SetActive(true);
        }

    }
}
