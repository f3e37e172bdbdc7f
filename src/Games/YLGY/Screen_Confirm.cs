/*
 * Two-button dialog: callers pass a message, button labels and optional callbacks to SetUp, and
 * either button runs its callback, if any, and then hides the screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public class Screen_Confirm : ScreenBase<Screen_Confirm>
    {
        public UIButton btn_comfirm;
        public UIButton btn_cancel;

        public Text text_msg;
        public Text text_confirm;
        public Text text_cancel;

        public Action act_confirm;
        public Action act_cancel;

        public override void OnInit()
        {
            btn_comfirm.onClick = Confirm;
            btn_cancel.onClick = Cancel;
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

        public void SetUp(string str_msg, string str_confirm = "确认", string str_cancel = "取消",
            Action act_confirm = null, Action act_cancel = null)
        {
            this.text_msg.text = str_msg;
            this.text_confirm.text = str_confirm;
            this.text_cancel.text = str_cancel;
            // Callbacks are replaced on every SetUp, so passing none clears the previous caller's
            // actions instead of reusing them.
            this.act_confirm = act_confirm;
            this.act_cancel = act_cancel;
        }

        void Confirm()
        {
            // A null callback is allowed; the dialog then just closes.
            act_confirm?.Invoke();
            Hide();
        }

        void Cancel()
        {
            act_cancel?.Invoke();
            Hide();
        }
    }
}
