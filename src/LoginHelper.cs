using BDFramework.ScreenView;
using BDFramework.UFlux;
using BDFramework.UI;
using ETModel;
using Game;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// Log in by account, or by a LoginType and its token. Each attempt opens its own connection to
    /// the address of the client's settings; a refused one is closed and the server's message shown.
    /// An attempt that does not reach the lobby shows the login window again (its Open hides the
    /// Load cover); a refused WeChat token is forgotten, so the next WeChat click asks for a code.
    /// </summary>
    public static class LoginHelper
    {
        /// <summary>
        /// host:port of the server, read from the settings text asset Config/ClientConfig.
        /// </summary>
        public static string Address;

        public static async ETTask Login(string account, string password)
        {
            await LoginAsync(new C2G_Login { Account = account, Password = password });
        }

        public static async ETTask CommonLogin(int loginType, string token)
        {
            await LoginAsync(new C2G_Login { LoginType = loginType, Token = token });
        }

        private static async ETTask LoginAsync(C2G_Login request)
        {
            if (Address == null)
            {
                Address = Resources.Load<TextAsset>("Config/ClientConfig").text.Trim();
            }
            string[] hostPort = Address.Split(':');
            Session session = await Session.Connect(hostPort[0], int.Parse(hostPort[1]));
            if (session.IsDisposed)
            {
                FlyingComponent.Instance.ShowTips("连接服务器失败");
                UIManager.Inst.ShowWindow(WinEnum.Win_Login, true, UILayer.Bottom);
                return;
            }

            G2C_Login response = (G2C_Login) await session.Call(request);
            if (response.Error != ErrorCode.ERR_Success)
            {
                session.Dispose();
                if (request.LoginType == LoginType.WeChat)
                {
                    PlayerPrefs.DeleteKey("WechatLoginToken");
                }
                FlyingComponent.Instance.ShowTips(response.Message);
                UIManager.Inst.ShowWindow(WinEnum.Win_Login, true, UILayer.Bottom);
                return;
            }
            if (request.LoginType == LoginType.Tourist)
            {
                PlayerPrefs.SetString("LoginVoucher", request.Token);
            }
            else if (request.LoginType == LoginType.WechatCode || request.LoginType == LoginType.WeChat)
            {
                PlayerPrefs.SetString("WechatLoginToken", response.Token);
            }

            // The new session takes over before the old one closes, so the old one's disposal
            // shows no offline popout.
            Session old = SessionComponent.Instance.Session;
            SessionComponent.Instance.Session = session;
            old?.Dispose();
            session.AddComponent<HeartbeatComponent>();
            session.AddComponent<KCPUseManage>();
            UserComponent.Instance.User = response.User;
            ScreenViewManager.Inst.MainLayer.BeginNavTo(ScreenViewEnum.Lobby);
        }

        /// <summary>
        /// Calls a method of the phone's activity, e.g. wxLogin.
        /// </summary>
        public static void CallJavaFunc(string funcName, params string[] args)
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                activity.Call(funcName, args);
            }
        }
    }
}
