/*
 * TapTap login screen. OnInit sets up the TapTap login and anti-addiction SDKs, showing the screen
 * checks for an existing session, and the login button starts a login that rechecks the session
 * when it finishes. A valid session starts the anti-addiction flow with the player's openid. Its
 * callback with code 500 hides this screen, stores a flag in PlayerPrefs and routes to the milk
 * tea shop screen.
 */
using System;
using TapTap.AntiAddiction;
using TapTap.AntiAddiction.Model;
using TapTap.Common;
using TapTap.Login;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public class Screen_Login : ScreenBase<Screen_Login>
    {
        string client_id= "YOUR_TAPTAP_CLIENT_ID";

        public UIButton btn_login;
        bool m_isLoging=false;

        public override void OnInit()
        {
            TapLogin.Init(client_id);
            btn_login.onClick = ()=>Login();

            var config = new AntiAddictionConfig() { gameId = client_id,useTapLogin=true,showSwitchAccount=false};
            AntiAddictionUIKit.Init(config, AntiAddictionCallback);

        }

        public override void OnRelased()
        {
        }

        public override void OnShow()
        {
            CheckLogin();
        }

        public override void OnHide()
        {
        }

        private async void Login()
        {
            // The flag stops a second login from starting while one is still pending; it is
            // cleared in finally.
            if (m_isLoging)
            {
                gm.mgr_ui.ShowTip("正在登录中...");
                return;
            }
            m_isLoging = true;
            try
            {
                await TapLogin.Login();
                Debug.Log("TapTap 登录成功");
            }
            catch (Exception e)
            {
                if (e is TapException te)
                {
                    Debug.Log($"encounter exception:{te.code} message:{te.message}");
                    // Only code 80002 is reported to the player, as a cancellation; other
                    // TapExceptions are only logged, and non-Tap exceptions are swallowed.
                    if (te.code == 80002)
                    {
                        Debug.Log("登录取消");
                        gm.mgr_ui.ShowTip("登录取消");
                    }
                }
            }
            finally
            {
                m_isLoging = false;
                // CheckLogin runs after both success and failure, so the anti-addiction startup
                // depends only on whether a token and profile can be fetched.
                CheckLogin();
            }
        }

        async void CheckLogin()
        {
            try
            {
                await TapLogin.GetAccessToken();
                var profile = await TapLogin.FetchProfile();
                Debug.Log("已登录");
                gm.mgr_ui.ShowTip("TapTap 登录成功");
                AntiAddictionUIKit.Startup(profile.openid);
            }
            catch (Exception e)
            {
                Debug.Log("当前未登录");
                Debug.LogException(e);
            }
        }

        void AntiAddictionCallback(int code, string msg)
        {
            Debug.LogFormat("code: {0} error Message: {1}", code, msg);
            if (code == 500)
            {
                Debug.Log("防沉迷:登录成功");
                Hide();
                PlayerPrefs.SetString(GameManager.c_antiAddictionKey,"防沉迷:登录成功");
                gm.mgr_ui.RouteTo<Screen_MilkTeaShop>();
            }
        }
    }
}
