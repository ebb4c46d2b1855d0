/*
 * These tests drive the login window, the lobby, settings and disconnects the way a user would,
 * with each test reaching the login screen through ToLoginScreen whatever screen the previous test
 * left. Saved values in PlayerPrefs (the tourist voucher and the saved login token) are cleared or
 * set first to choose which login path a click takes. The tests that need an unreachable or
 * separately logged server point LoginHelper.Address at a server started on port 0 and put the
 * address back in a finally block, so later tests talk to the usual server.
 */
using System.Linq;
using BDFramework.ScreenView;
using ETHotfix;
using ETModel;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Hotfix.Tests
{
    /// <summary>
    /// Start, log in, the lobby, settings and disconnect, as a user drives them through the player.
    /// </summary>
    public class LoginTests
    {
        /// <summary>
        /// Navigates only when the login window is absent, then asserts it is there.
        /// </summary>
        private static void ToLoginScreen()
        {
            if (World.Find("Window_Login") == null)
            {
                ScreenViewManager.Inst.MainLayer.BeginNavTo(Game.ScreenViewEnum.Login);
            }
            Assert.NotNull(World.Find("Window_Login"));
        }

        private static void SeesTip(string tip)
        {
            // Searches all text on screen and names the tip in the failure message.
            Assert.True(World.Until(() => World.Screen().Contains(tip)), "tip " + tip);
        }

        private static string Label(string path)
        {
            // Unlike a null-checked lookup, this throws when the path or its Text component is
            // missing.
            return World.Find(path).GetComponent<Text>().text;
        }

        [Fact]
        public void EmptyFieldsAreRefusedWithTheServersMessageOnTheLoginWindow()
        {
            ToLoginScreen();
            Assert.Equal("Ver.000000000000", Label("Window_Login/Text"));
            World.Do("type userName ");
            World.Do("type password ");
            World.Do("click btnLogin");
            // Blank fields are refused with a tip and the login window stays.
            SeesTip("账号或密码不能为空");
            Assert.NotNull(World.Find("Window_Login"));
        }

        [Fact]
        public void AnAccountLogsInToTheLobbyAndAnotherPasswordIsRefused()
        {
            string account = World.NewAccount();
            // The account is made with "pw1" so the later "pw2" is a wrong password.
            World.Login(account, "pw1");
            UserState held = World.Server.Logic.FindUser(account);
            // The top bar's gold and red diamonds must match the server's record.
            Assert.Equal(held.Gold.ToString(), Label("TopHead/GoldCoinButton/num"));
            Assert.Equal(held.RedDiamond.ToString(), Label("TopHead/RedDiamondButton/num"));
            Assert.Equal("VIP 0", Label("PlayerState/Vip/VipTxt"));
            // A new account starts the tutorial at step 1.
            Assert.NotNull(World.Find("Window_Novice/Step1"));

            ToLoginScreen();
            World.Do("type userName " + account);
            World.Do("type password pw2");
            World.Do("click btnLogin");
            SeesTip("密码错误");
            Assert.NotNull(World.Find("Window_Login"));
        }

        [Fact]
        public void TwentyQuickTitleClicksOpenTheTouristLogInWhichKeepsItsUser()
        {
            ToLoginScreen();
            // Cleared so the first tourist login starts without a saved voucher.
            PlayerPrefs.DeleteKey("LoginVoucher");
            // The first click only starts the count, as it comes more than a second after the last.
            for (int i = 0; i < 21; i++)
            {
                // 21 clicks are the starting click plus the 20 quick clicks that open the tourist
                // mode.
                World.Do("click Window_Login/Title");
            }
            SeesTip("进入游客测试模式");
            World.Do("click btnTouristLogin");
            Assert.True(World.Until(() => World.Find("Window_Lobby") != null && UserComponent.Instance.User.NickName.StartsWith("游客")));
            long userId = UserComponent.Instance.User.UserId;

            ToLoginScreen();
            World.Do("click btnTouristLogin");
            Assert.True(World.Until(() => World.Find("Window_Lobby") != null));
            // The second tourist login, with nothing cleared in between, must come back to the
            // same user id.
            Assert.Equal(userId, UserComponent.Instance.User.UserId);
        }

        [Fact]
        public void WeChatLogsInByCodeThenByTheSavedTokenAndShowsAFailedAnswer()
        {
            ToLoginScreen();
            // With no saved token the button calls into the Android SDK, recorded as "wxLogin()".
            PlayerPrefs.DeleteKey("WechatLoginToken");
            World.Do("click btnWechatLogin");
            Assert.Equal("wxLogin()", AndroidJavaObject.Calls.Last());

            // The callback text is a status, a bar and a value; status 0 with a new account name
            // as the value logs in.
            World.Do("sdk WxLoginCallback 0|" + World.NewAccount());
            Assert.True(World.Until(() => World.Find("Window_Lobby") != null));
            long userId = UserComponent.Instance.User.UserId;
            // A successful login saves a non-empty token, which the next click uses.
            Assert.NotEqual("", PlayerPrefs.GetString("WechatLoginToken"));
            Assert.True(World.Until(() => World.Find("Window_Lobby/PlayerState/headImg").GetComponent<Image>().sprite?.name == "avatar.png"));

            ToLoginScreen();
            World.Do("click btnWechatLogin");
            Assert.True(World.Until(() => World.Find("Window_Lobby") != null));
            // The saved token logs in again without the SDK and to the same user id.
            Assert.Equal(userId, UserComponent.Instance.User.UserId);

            ToLoginScreen();
            // A non-zero status with no value gives the failed-login tip.
            World.Do("sdk WxLoginCallback -1|");
            SeesTip("登陆失败");
        }

        [Fact]
        public void ARefusedTokenOrAnUnreachableServerLeavesTheLoginWindowWithATip()
        {
            ToLoginScreen();
            // A token the server refuses is cleared and the loading object is removed, so the next
            // click goes back to the SDK.
            PlayerPrefs.SetString("WechatLoginToken", "stale");
            World.Do("click btnWechatLogin");
            SeesTip("登录已失效，请重新微信授权");
            Assert.Null(World.Find("Window_Login/Load"));
            Assert.Equal("", PlayerPrefs.GetString("WechatLoginToken"));
            World.Do("click btnWechatLogin");
            Assert.Equal("wxLogin()", AndroidJavaObject.Calls.Last());

            string address = LoginHelper.Address;
            // Port 0 lets the system pick a free port, Start returns it, and stopping at once
            // leaves an address where nothing listens.
            GameServer gone = new GameServer(new ServerSettings { Port = 0 }) { Log = null };
            LoginHelper.Address = "127.0.0.1:" + gone.Start();
            gone.Stop();
            try
            {
                World.Do("type userName " + World.NewAccount());
                World.Do("type password pw");
                World.Do("click btnLogin");
                SeesTip("连接服务器失败");
                Assert.NotNull(World.Find("Window_Login"));
            }
            finally
            {
                // The address and token are put back even when the asserts fail, so later tests
                // log in as usual.
                LoginHelper.Address = address;
                PlayerPrefs.DeleteKey("WechatLoginToken");
            }
        }

        [Fact]
        public void SettingsShowTheAccountFlipTheSoundAndSwitchAccount()
        {
            string account = World.NewAccount();
            World.Login(account);
            World.Do("click TopHead/SetButton");
            // The account tab shows the account name and user id.
            World.Do("toggle BtnOnKeyGet/BtnAccount");
            Assert.Equal(account, Label("Content/Account/UserName/Text"));
            Assert.Equal(UserComponent.Instance.User.UserId.ToString(), Label("Content/Account/UserID/ID"));
            World.Do("click Window_Setting/BtnClose");
            long gold = UserComponent.Instance.User.Gold;
            // The tap changes gold, and reopening settings must show the new amount, not the one
            // from before.
            World.Do("tap body");
            Assert.True(World.Until(() => UserComponent.Instance.User.Gold != gold));
            World.Do("click TopHead/SetButton");
            Assert.Equal(UserComponent.Instance.User.Gold.ToString(), Label("Content/Account/Gold/Text"));

            World.Do("toggle BtnOnKeyGet/BtnSetting");
            // The current mute flags are read first so the clicked button is the one that flips
            // each flag.
            bool music = SoundComponent.Instance.MusicMute, sound = SoundComponent.Instance.SoundMute;
            World.Do("click Content/Setting/BtnMusic/" + (music ? "BtnOff" : "BtnOn"));
            World.Do("click Content/Setting/BtnAudio/" + (sound ? "BtnOff" : "BtnOn"));
            Assert.Equal(!music, SoundComponent.Instance.MusicMute);
            Assert.Equal(!sound, SoundComponent.Instance.SoundMute);

            World.Do("click Window_Setting/KeFu");
            Assert.Contains("客服", Label("Window_Popout/Content"));
            World.Do("click Window_Popout/BtnClose");
            World.Do("click Window_Setting/ShiMing");
            SeesTip("暂未开放，敬请期待");

            // The switch-account button returns to the login window, and the next account's name
            // shows as the nickname.
            World.Do("click Content/Setting/Button");
            Assert.NotNull(World.Find("Window_Login"));
            string bob = World.NewAccount();
            World.Login(bob);
            Assert.Equal(bob, Label("PlayerState/PlayerName/nickName"));
        }

        [Fact]
        public void LosingTheNetworkOrTheServerShowsTheOfflinePopout()
        {
            World.Login(World.NewAccount());
            // The network is turned back on in the finally block even if the wait fails, so later
            // tests have it.
            World.Do("network off");
            try
            {
                Assert.True(World.Until(() => World.Find("Window_Popout") != null && Label("Window_Popout/Content").Contains("断开")));
            }
            finally
            {
                World.Do("network on");
            }
            World.Do("click Window_Popout/BtnOk");
            Assert.NotNull(World.Find("Window_Login"));

            string address = LoginHelper.Address;
            GameServer server = new GameServer(new ServerSettings { Port = 0 });
            System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
            // The server logs from its own threads, so the list is locked both when adding and
            // when searching.
            server.Log = line => { lock (log) log.Add(line); };
            LoginHelper.Address = "127.0.0.1:" + server.Start();
            try
            {
                World.Login(World.NewAccount());
                // The wait lets the client send at least one heartbeat before the server is
                // stopped, so the popout comes from losing a live connection.
                World.Frames(10.5f);
                Assert.True(World.Until(() => { lock (log) return log.Any(l => l.Contains("C2G_Heartbeat")); }));
                server.Stop();
                Assert.True(World.Until(() => World.Find("Window_Popout") != null && Label("Window_Popout/Content").Contains("断开")));
                World.Do("click Window_Popout/BtnOk");
            }
            finally
            {
                LoginHelper.Address = address;
            }
        }
    }
}
