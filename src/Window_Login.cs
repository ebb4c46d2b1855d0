/*
 * Login window that wires account, tourist and WeChat login buttons to LoginHelper. Init reads the
 * inputs or stored PlayerPrefs vouchers and starts a login without awaiting it, showing the
 * LoadTrans indicator while it runs. WeChat logins with no stored token go out through
 * CallJavaFunc and come back through OnWxLoginBackHotFix, which is registered on GameSdkMgr. A
 * hidden tourist button appears after a burst of fast taps on the title.
 */
using System;
using System.Text;
using UnityEngine;
using BDFramework.UFlux;
using BDFramework.UI;
using UnityEngine.UI;
using ETHotfix;
using ETModel;
using static ETHotfix.LoginHelper;

namespace ETHotfix
{
    [UIAttribute((int)WinEnum.Win_Login, "Windows/UFlux/Login/Window_Login")]
    public class Window_Login : AWindow
    {

        [TransformPath("btnLogin")]
        private Button btnLogin;
        [TransformPath("btnRegister")]
        private Button btnRegister;
        [TransformPath("userName")]
        private InputField userNameIpt;
        [TransformPath("password")]
        private InputField passwordIpt;
        [TransformPath("btnWechatLogin")]
        private Button btnWechatLogin;
        [TransformPath("btnTouristLogin")]
        private Button btnTouristLogin;
        [TransformPath("Text")]
        private Text VersionText;
        [TransformPath("Load")]
        private Transform LoadTrans;
        [TransformPath("Title")]
        private Button TitleBtn;
        /// <summary>
        /// These hold the last normalized input, and both the login and register handlers write
        /// them.
        /// </summary>
        private string userName;
        private string password;

        public Window_Login(string path) : base(path)
        {
        }

        public override void Open()
        {
            base.Open();
            // Hides the indicator so a reopened window does not keep the one left from an earlier
            // attempt.
            LoadTrans.gameObject.SetActive(false);
        }

        /// <summary>
        /// This is the tap-counter state for the title button, and LastClickTime starts at
        /// construction.
        /// </summary>
        int count = 0;
        DateTime LastClickTime = DateTime.Now;
        public override void Init()
        {
            base.Init();
            LoadTrans.gameObject.SetActive(false);
            // The tourist button stays hidden until the title-tap sequence below reveals it.
            btnTouristLogin.gameObject.SetActive(false);
            btnLogin.onClick.AddListener(() =>
            {
                // Both fields are trimmed and lowercased, so " Bob " becomes "bob", and the
                // password is lowercased too.
                userName = userNameIpt.text.Trim().ToLower();
                password = passwordIpt.text.Trim().ToLower();
                // The returned task is not awaited, so the click handler returns at once.
                LoginHelper.Login(userName, password).Coroutine();

            });
            btnTouristLogin.onClick.AddListener(async () =>
            {
                // A stored LoginVoucher is reused. When it is empty, a fresh GUID string is sent
                // as the tourist voucher instead.
                string guid = UnityEngine.PlayerPrefs.GetString("LoginVoucher");
                if (!string.IsNullOrEmpty(guid))
                {
                    LoadTrans.gameObject.SetActive(true);
                    LoginHelper.CommonLogin(LoginType.Tourist, guid).Coroutine();
                }
                else
                {
                    LoadTrans.gameObject.SetActive(true);
                    guid = System.Guid.NewGuid().ToString();
                    LoginHelper.CommonLogin(LoginType.Tourist, guid).Coroutine();
                }
            });

            btnRegister.onClick.AddListener(() =>
            {
                Debug.Log("btnLogin click");
                userName = userNameIpt.text.Trim().ToLower();
                password = passwordIpt.text.Trim().ToLower();
                Debug.Log(userName);
            });
            // If no version is stored, the label falls back to twelve zeros and reads
            // "Ver.000000000000".
            string version = UnityEngine.PlayerPrefs.GetString("VersionTime");
            if(string.IsNullOrEmpty(version))
                version = "000000000000";
            btnWechatLogin.onClick.AddListener(() =>
            {
                // A stored token starts a WeChat login right away. Without one, the handler calls
                // CallJavaFunc("wxLogin") and shows no indicator, so the login only starts once
                // OnWxLoginBackHotFix receives a code.
                string voucher = PlayerPrefs.GetString("WechatLoginToken");
                if (string.IsNullOrEmpty(voucher))
                {
                    LoginHelper.CallJavaFunc("wxLogin");
                }
                else
                {
                    LoadTrans.gameObject.SetActive(true);
                    LoginHelper.CommonLogin(LoginType.WeChat, voucher).Coroutine();
                }


            });
            VersionText.text = "Ver." + version;
            // The WeChat callback is registered only when a GameSdkMgr component is found on the
            // "Global" object.
            Single<SdkMgr>.Ins.GameSdkMgr = GameObject.Find("Global").GetComponent<GameSdkMgr>();
            if (Single<SdkMgr>.Ins.GameSdkMgr != null)
            {
                Single<SdkMgr>.Ins.GameSdkMgr.OnWxLoginCallback = OnWxLoginBackHotFix;
            }
            TitleBtn.onClick.AddListener(()=> {

                // Each tap within 1000 ms of the previous one adds to count, and a slower tap
                // resets it. If the first tap comes long after Init, it leaves count at 0, and the
                // next 20 fast taps bring it to 20, which unlocks the button and resets count.
                if ((DateTime.Now - LastClickTime).TotalMilliseconds <= 1000)
                {
                    count++;
                    if (count >= 20)
                    {
                        btnTouristLogin.gameObject.SetActive(true);
                        FlyingComponent.Instance.ShowTips("进入游客测试模式");
                        count = 0;
                    }
                }
                else
                {
                    count=0;
                }
                LastClickTime = DateTime.Now;
            });
        }

        /// <summary>
        /// The handler expects a "code|payload" string and ignores anything that does not split
        /// into exactly two parts. A parsed code of 0 starts a WechatCode login with the payload,
        /// and any other code shows a failure tip.
        /// </summary>
        void OnWxLoginBackHotFix(string obj)
        {
            string[] WXRes = obj.Split('|');
            if (WXRes.Length == 2)
            {
                int res = -1;
                int.TryParse(WXRes[0], out res);
                if (res == 0)//成功
                {
                    LoadTrans.gameObject.SetActive(true);
                    LoginHelper.CommonLogin(LoginType.WechatCode, WXRes[1]).Coroutine();
                }
                else
                {
                    FlyingComponent.Instance.ShowTips("登陆失败");
                }
            }

        }
    }
}
