/*
 * Settings window with two tabs, account and settings, selected by two toggles. Their handlers
 * swap the panels, the side buttons and the label colors. The account tab copies nickname, id, red
 * diamonds and gold from UserComponent.Instance.User, and isAccount stops a repeated on-event from
 * copying them again. The settings tab holds on/off button pairs: music and sound set mute flags
 * on SoundComponent, while vibration only swaps which button is visible. Open always returns to
 * the account tab and starts a one-time avatar download that fills both avatar images.
 */
using System.Collections;
using BDFramework.Mgr;
using BDFramework.ScreenView;
using BDFramework.UFlux;
using BDFramework.UI;
using ETModel;
using Game;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


namespace ETHotfix
{
    [UI((int)WinEnum.Win_Setting, "Windows/UFlux/Setting/Window_Setting")]
    public class Window_Setting : AWindow
    {
        /// <summary>
        /// 关闭按钮
        /// </summary>
        [TransformPath("BtnClose")] public Button BtnClose;

        /// <summary>
        /// 设置
        /// </summary>
        [TransformPath("BtnOnKeyGet/BtnSetting")]
        public Toggle BtnSetting;

        /// <summary>
        /// 账户信息
        /// </summary>
        [TransformPath("BtnOnKeyGet/BtnAccount")]
        public Toggle BtnAccount;

        /// <summary>
        /// 设置界面
        /// </summary>
        [TransformPath("Content/Setting")]
        public Transform SettingPlane;

        /// <summary>
        /// 账号界面
        /// </summary>
        [TransformPath("Content/Account")]
        public Transform AccountPlane;

        /// <summary>
        /// 客服
        /// </summary>
        [TransformPath("KeFu")]
        public Button KeFu;

        /// <summary>
        /// 实名认证
        /// </summary>
        [TransformPath("ShiMing")]
        public Button ShiMing;

        /// <summary>
        /// 升级VIP
        /// </summary>
        [TransformPath("Vip")]
        public Button Vip;

        /// <summary>
        /// 绑定手机号
        /// </summary>
        [TransformPath("ShouJi")]
        public Button ShouJi;

        /// <summary>
        /// 切换账号
        /// </summary>
        [TransformPath("Content/Setting/Button")]
        public Button ChangeAccount;

        /// <summary>
        /// 头像
        /// </summary>
        [TransformPath("Content/Setting/UserHeadImage")]
        private Image UserImage1;

        /// <summary>
        /// Avatar on the account panel; it gets the same sprite as UserImage1.
        /// </summary>
        [TransformPath("Content/Account/UserHead")]
        private Image UserImage2;

        /// <summary>
        /// Set while the account tab is showing so a repeated on-event does not refill the account
        /// fields; the settings tab and each open clear it.
        /// </summary>
        public bool isAccount;

        /// <summary>
        /// Set when the avatar download starts, so later opens of this window do not download
        /// again, even after a failed request.
        /// </summary>
        private bool IsSetImage;

        public Window_Setting(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            BtnClose.onClick.AddListener(() =>
            {
                // Selects the account tab again before closing; Open does the same on the next
                // open.
                BtnAccount.isOn = true;
                Close();
            });
            //账户界面
            BtnAccount.onValueChanged.AddListener(b =>
            {
                // Only the on event is handled; turning the toggle off does nothing here.
                if (b)
                {
                    if (!isAccount)
                    {
                        isAccount = true;

                        var user = UserComponent.Instance.User;

                        AccountPlane.gameObject.SetActive(true);
                        SettingPlane.gameObject.SetActive(false);
                        KeFu.gameObject.SetActive(false);
                        ShiMing.gameObject.SetActive(false);
                        Vip.gameObject.SetActive(true);
                        ShouJi.gameObject.SetActive(true);
                        // The other tab's label gets the dim color (79,68,56) and the selected one
                        // the warm color (141,90,35); the settings handler uses the same pair
                        // reversed.
                        BtnSetting.transform.Find("Label").GetComponent<Text>().color = new Color(79f / 255f, 68f / 255f, 56f / 255f, 1f);
                        BtnAccount.transform.Find("Label").GetComponent<Text>().color = new Color(141f / 255f, 90f / 255f, 35f / 255f, 1f);
                        // Values are read when the tab is shown and stay until isAccount is
                        // cleared and the tab is shown again.
                        AccountPlane.Find("UserName/Text").GetComponent<Text>().text = user.NickName;
                        AccountPlane.Find("UserID/ID").GetComponent<Text>().text = (user.UserId.ToString());
                        AccountPlane.Find("RedDiamond/Text").GetComponent<Text>().text = (user.RedDiamond.ToString());
                        AccountPlane.Find("Gold/Text").GetComponent<Text>().text = (user.Gold.ToString());
                    }
                }
            });
            //设置界面
            BtnSetting.onValueChanged.AddListener(b =>
            {
                // b is not checked, so this runs on both on and off changes of BtnSetting and
                // clears isAccount each time.
                isAccount = false;
                AccountPlane.gameObject.SetActive(false);
                SettingPlane.gameObject.SetActive(true);
                KeFu.gameObject.SetActive(true);
                ShiMing.gameObject.SetActive(true);
                Vip.gameObject.SetActive(false);
                ShouJi.gameObject.SetActive(false);
                BtnAccount.transform.Find("Label").GetComponent<Text>().color = new Color(79f / 255f, 68f / 255f, 56f / 255f, 1f);
                BtnSetting.transform.Find("Label").GetComponent<Text>().color = new Color(141f / 255f, 90f / 255f, 35f / 255f, 1f);
            });
            //切换账号
            ChangeAccount.onClick.AddListener(() =>
            {
                Debug.Log("切换账号");
                // Moves the main screen layer to the login screen.
                ScreenViewManager.Inst.MainLayer.BeginNavTo(ScreenViewEnum.Login);
            });
            //音乐开
            SettingPlane.transform.Find("BtnMusic/BtnOn").GetComponent<Button>().onClick.AddListener(() =>
            {
                Debug.Log("关闭音乐");
                // A visible BtnOn means music is playing: clicking it mutes and shows BtnOff. The
                // sound pair below follows the same pattern.
                SettingPlane.transform.Find("BtnMusic/BtnOff").gameObject.SetActive(true);
                SettingPlane.transform.Find("BtnMusic/BtnOn").gameObject.SetActive(false);
                SoundComponent.Instance.MusicMute = true;
            });
            //音乐关
            SettingPlane.transform.Find("BtnMusic/BtnOff").GetComponent<Button>().onClick.AddListener(() =>
            {
                Debug.Log("打开音乐");
                SettingPlane.transform.Find("BtnMusic/BtnOff").gameObject.SetActive(false);
                SettingPlane.transform.Find("BtnMusic/BtnOn").gameObject.SetActive(true);
                SoundComponent.Instance.MusicMute = false;
            });
            //音效开
            SettingPlane.transform.Find("BtnAudio/BtnOn").GetComponent<Button>().onClick.AddListener(() =>
            {
                Debug.Log("关闭音效");
                SettingPlane.transform.Find("BtnAudio/BtnOn").gameObject.SetActive(false);
                SettingPlane.transform.Find("BtnAudio/BtnOff").gameObject.SetActive(true);
                SoundComponent.Instance.SoundMute = true;
            });
            //音效关
            SettingPlane.transform.Find("BtnAudio/BtnOff").GetComponent<Button>().onClick.AddListener(() =>
            {
                Debug.Log("打开音效");
                SettingPlane.transform.Find("BtnAudio/BtnOn").gameObject.SetActive(true);
                SettingPlane.transform.Find("BtnAudio/BtnOff").gameObject.SetActive(false);
                SoundComponent.Instance.SoundMute = false;
            });
            //震动开
            SettingPlane.transform.Find("BtnShake/BtnOn").GetComponent<Button>().onClick.AddListener(() =>
            {
                Debug.Log("关闭震动");
                // The vibration pair only swaps the visible button; no setting is stored.
                SettingPlane.transform.Find("BtnShake/BtnOn").gameObject.SetActive(false);
                SettingPlane.transform.Find("BtnShake/BtnOff").gameObject.SetActive(true);
            });
            //震动关
            SettingPlane.transform.Find("BtnShake/BtnOff").GetComponent<Button>().onClick.AddListener(() =>
            {
                Debug.Log("打开震动");
                SettingPlane.transform.Find("BtnShake/BtnOn").gameObject.SetActive(true);
                SettingPlane.transform.Find("BtnShake/BtnOff").gameObject.SetActive(false);
            });
            //客服
            KeFu.onClick.AddListener(() =>
            {
                Debug.Log("客服");
                // The popup is shown on the top layer first, and the text is then sent to it as a
                // CustomMessage.
                UIManager.Inst.ShowWindow(WinEnum.Win_Popout, true, UILayer.Top);
                UIMessageData msg = new UIMessageData(WinMsg.CustomMessage,
                    "如有疑问请联系客服\n<color=red>QQ：10000001或10000002</color>\n工作时间：周一至周五10:00-17:30\n非工作时间可留言咨询。");
                UIManager.Inst.SendMessage(WinEnum.Win_Popout, msg);
            });
            //手机
            ShouJi.onClick.AddListener(() =>
            {
                Debug.Log("手机");
                FlyingComponent.Instance.ShowTips("暂未开放，敬请期待");
            });
            //实名认证
            ShiMing.onClick.AddListener(() =>
            {
                Debug.Log("实名认证");
                FlyingComponent.Instance.ShowTips("暂未开放，敬请期待");
            });
            //升级VIP
            Vip.onClick.AddListener(() =>
            {
                Debug.Log("升级Vip");
                // VIP upgrade opens the shop window on the center layer.
                UIManager.Inst.ShowWindow(WinEnum.Win_Shop, true, UILayer.Center);
            });
        }

        public override void Open()
        {
            base.Open();
            // If the account toggle is already on, this raises no event, so the panels are also
            // set directly here, and the account handler is called to refresh the fields.
            isAccount = false;
            BtnAccount.isOn = true;
            BtnAccount.onValueChanged.Invoke(true);
            SettingPlane.gameObject.SetActive(false);
            AccountPlane.gameObject.SetActive(true);
            KeFu.gameObject.SetActive(false);
            ShiMing.gameObject.SetActive(false);
            Vip.gameObject.SetActive(true);
            ShouJi.gameObject.SetActive(true);
            // Downloads only when the user has an icon URL and no download has started for this
            // window.
            if (!string.IsNullOrEmpty(UserComponent.Instance.User.Icon) && !IsSetImage)
            {
                IsSetImage = true;
                IEnumeratorTool.StartCoroutine(SetUserHeadImg(UserComponent.Instance.User.Icon));
            }
        }

        /// <summary>
        /// Fetches the icon URL as a texture and wraps the whole texture in a sprite with a
        /// centered pivot. The sprite goes to both avatar images. On an HTTP or network error the
        /// error is logged and the images are left as they were.
        /// </summary>
        IEnumerator SetUserHeadImg(string icon)
        {
            UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture(icon);
            yield return webRequest.SendWebRequest();

            if(webRequest.isHttpError||webRequest.isNetworkError)
            {
                Debug.Log(webRequest.error);
            }
            else
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(webRequest);
                // The rect covers the full texture, e.g. a 132x132 image gives (0,0,132,132);
                // pivot (0.5,0.5) centers the sprite.
                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                UserImage1.sprite = sprite;
                UserImage2.sprite = sprite;
            }
            // Runs on both the error and success paths, so the request is released either way.
            webRequest.Dispose();
            
        }
    }
}
