/*
 * When clicked, pops the Screen_FruitCart screen through the UI manager and then returns this
 * button to the object pool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 活动弹出按钮
    /// </summary>
    public class Btn_EventPop : UIButton
    {
        public override void _InternalOnClick()
        {
            Debug.Log("open 水果货车");

            GameManager.instance.mgr_ui.Pop<Screen_FruitCart>();

            GameManager.instance.mgr_pool.Despawn(this);
        }
    }
}
