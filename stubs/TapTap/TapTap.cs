// Stands in for the TapTap login and anti-addiction SDK: a local user signs in on the device, kept in PlayerPrefs.
using System;
using System.Threading.Tasks;
using TapTap.Common;
using TapTap.AntiAddiction.Model;
using UnityEngine;

namespace TapTap.Common
{
    public class TapException : Exception
    {
        public int code;
        public string message;

        public TapException(int code, string message) : base(message)
        {
            this.code = code;
            this.message = message;
        }
    }
}

namespace TapTap.Login
{
    public class AccessToken
    {
        public string kid;
    }

    public class Profile
    {
        public string openid;
        public string name;
    }

    public static class TapLogin
    {
        const string c_openidKey = "TapTap.Login.openid";
        const string c_tokenKey = "TapTap.Login.accessToken";
        static string clientId;

        public static void Init(string id)
        {
            clientId = id;
        }

        // The sign-in page stays up for a second; then the device's user has signed in to this client.
        public static async Task<AccessToken> Login()
        {
            await Task.Delay(1000);
            PlayerPrefs.SetString(c_openidKey, Guid.NewGuid().ToString("N"));
            PlayerPrefs.SetString(c_tokenKey, clientId + "." + Guid.NewGuid().ToString("N"));
            PlayerPrefs.Save();
            return new AccessToken { kid = PlayerPrefs.GetString(c_tokenKey) };
        }

        public static Task<AccessToken> GetAccessToken()
        {
            if (!PlayerPrefs.HasKey(c_tokenKey))
            {
                return Task.FromResult<AccessToken>(null);
            }
            return Task.FromResult(new AccessToken { kid = PlayerPrefs.GetString(c_tokenKey) });
        }

        public static Task<Profile> FetchProfile()
        {
            if (!PlayerPrefs.HasKey(c_openidKey))
            {
                return Task.FromException<Profile>(new TapException(401, "nobody is signed in"));
            }
            var openid = PlayerPrefs.GetString(c_openidKey);
            return Task.FromResult(new Profile { openid = openid, name = "TapTap玩家" + openid.Substring(0, 6) });
        }
    }
}

namespace TapTap.AntiAddiction.Model
{
    public class AntiAddictionConfig
    {
        public string gameId;
        public bool useTapLogin;
        public bool showSwitchAccount;
    }
}

namespace TapTap.AntiAddiction
{
    public static class AntiAddictionUIKit
    {
        const int c_loginSuccess = 500;
        static AntiAddictionConfig config;
        static Action<int, string> callback;

        public static void Init(AntiAddictionConfig antiAddictionConfig, Action<int, string> antiAddictionCallback)
        {
            config = antiAddictionConfig;
            callback = antiAddictionCallback;
        }

        // The signed-in TapTap user has passed the real-name check, so the game may start for them.
        public static void Startup(string openid)
        {
            callback?.Invoke(c_loginSuccess, $"login success: {openid} in game {config.gameId}");
        }
    }
}
