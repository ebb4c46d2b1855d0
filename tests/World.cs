using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using BDFramework.ScreenView;
using ETHotfix;
using Player;
using Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hotfix.Tests
{
    /// <summary>
    /// The program as the player starts it, once per test run, against the server stand-in on a
    /// free loopback port that the client's address setting points at.
    /// </summary>
    public static class World
    {
        public static readonly GameServer Server;

        static World()
        {
            Server = new GameServer(new ServerSettings { Port = 0 }) { Log = null };
            LoginHelper.Address = "127.0.0.1:" + Server.Start();
            PlayerHost.BuildScene();
            Frames(0.1f);
        }

        /// <summary>
        /// Runs frames of 50 ms game time until the condition holds; false after 10 s of real time.
        /// </summary>
        public static bool Until(Func<bool> condition, double seconds = 10)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                PlayerHost.Frame(0.05f);
                Thread.Sleep(2);
            }
            return true;
        }

        public static void Frames(float seconds)
        {
            for (float t = 0; t < seconds; t += 0.05f)
            {
                PlayerHost.Frame(0.05f);
                Thread.Sleep(2);
            }
        }

        public static string Do(string command)
        {
            StringBuilder output = new StringBuilder();
            PlayerHost.Command(command, output);
            PlayerHost.Frame(0.05f);
            return output.ToString();
        }

        public static string Screen(string path = null)
        {
            return Do(path == null ? "show" : "show " + path);
        }

        public static GameObject Find(string path)
        {
            return PlayerHost.Find(path);
        }

        /// <summary>
        /// Back to the login screen (as the settings' switch account does), then logs in and waits
        /// for the user's bag (until then the bag is the last user's).
        /// </summary>
        public static void Login(string account, string password = "pw")
        {
            object bag = BagComponent.Instance?.ItemInfos;
            if (Find("Window_Login") == null)
            {
                ScreenViewManager.Inst.MainLayer.BeginNavTo(Game.ScreenViewEnum.Login);
            }
            Do("type userName " + account);
            Do("type password " + password);
            Do("click btnLogin");
            Assert.True(Until(() => UserComponent.Instance.User?.NickName == account && Find("Window_Lobby/PlayerState/PlayerName/nickName") != null
                && Find("nickName").GetComponent<UnityEngine.UI.Text>().text == account && BagComponent.Instance.ItemInfos != bag), "log in as " + account);
        }

        public static string NewAccount()
        {
            return "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }
    }
}
