/*
 * These tests drive the charge windows against the server's pay platform, reached through Pay, and
 * check what the server credits. LogIn installs requests.Enqueue as the server log, so Count can
 * tally the messages the client sends; Dispose clears that hook and restarts Pay when a test
 * stopped it. BuyInShop goes through the shop, the pay window, a pay way toggle and the buy
 * button, and returns the order id the client keeps in PlayerPrefs under OrderKey. PauseAndResume
 * sends the SDK's background and foreground events, which is what makes the client query a kept
 * order.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using ETHotfix;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Hotfix.Tests
{
    /// <summary>
    /// Paying as the player does it: the product list from the pay platform stand-in, the discount
    /// store, shop, first charge and VIP windows, orders and their queries. Only these tests mark
    /// an order paid.
    /// </summary>
    public class PayTests : System.IDisposable
    {
        private static ChargeComponent Charge => ChargeComponent.Instance;
        private static PayPlatform Pay => World.Server.Logic.Pay;

        // The requests the server stand-in gets, from the first log in of the test (not from its
        // constructor: the program's start must run inside the test).
        private readonly ConcurrentQueue<string> requests = new ConcurrentQueue<string>();
        /// <summary>
        /// Set only by the test that stops Pay, so Dispose restarts it just then.
        /// </summary>
        private bool payStopped;

        /// <summary>
        /// xUnit makes a new instance for each test and disposes it after, so the log hook and Pay
        /// are reset before the next test.
        /// </summary>
        public void Dispose()
        {
            World.Server.Log = null;
            if (payStopped)
            {
                Pay.Start();
            }
        }

        /// <summary>
        /// Logs in as a new account (or again as the given one) and waits for its charge details
        /// and, when asked, the product list it fetches (so none is still on its way after).
        /// </summary>
        private UserState LogIn(string account = null, bool withList = true)
        {
            World.Server.Log = requests.Enqueue;
            // The previous objects are kept so the wait below can tell fresh ones apart by
            // reference.
            Actor_GetUserChargeDetails before = Charge.UserChargeDetails;
            ChargeModel list = Charge.GameChargeModel;
            account ??= World.NewAccount();
            World.Login(account);
            // With withList false only the charge details are awaited, for when the list cannot
            // arrive.
            Assert.True(World.Until(() => Charge.UserChargeDetails != before && (!withList || Charge.GameChargeModel != list && Charge.IsGetDataSuccess)));
            return World.Server.Logic.FindUser(account);
        }

        private static string Text(string path)
        {
            // Null when the path is missing, but throws when the object has no Text.
            return World.Find(path)?.GetComponent<Text>().text;
        }

        private static bool Tip(string text)
        {
            return World.Until(() => World.Screen().Contains(text));
        }

        private int Count(string message)
        {
            // The trailing space stops a message name from also counting longer names that start
            // with it.
            return requests.Count(l => l.Contains("<- " + message + " "));
        }

        /// <summary>
        /// The key carries the user id, so each user's kept order is separate.
        /// </summary>
        private static string OrderKey => "LastChargeOrderId_" + UserComponent.Instance.User.UserId;

        /// <summary>
        /// The shop's product at index, paid with the given way (1..3), up to the kept order id.
        /// </summary>
        private string BuyInShop(int index, string way)
        {
            World.Do("click ChongZhiShangChengBtn");
            World.Do($"click Window_Shop/ScrollView/ItemPrefab_{index}/BtnBuy");
            World.Do("toggle Window_Pay/Body/PayList/" + way);
            World.Do("click Window_Pay/Footer/BuyBtn");
            // The order id is kept once the order is made, and that is what the caller gets.
            Assert.True(World.Until(() => PlayerPrefs.HasKey(OrderKey)));
            return PlayerPrefs.GetString(OrderKey);
        }

        private static void PauseAndResume()
        {
            World.Do("sdk EnterBackGround");
            World.Do("sdk ExitBackGround");
        }

        [Fact]
        public void LobbyShowsTheVipLevelAndTheDiscountStoreItsGifts()
        {
            UserState user = LogIn();
            Assert.Equal("VIP 0", Text("Window_Lobby/PlayerState/Vip/VipTxt"));
            // A total of 30 gives VIP 1 and 31 gives VIP 2; the lobby's VIP text updates once the
            // discount store opens.
            user.TotalCharge = 30; // charged before: not past the 30 of VIP 2
            World.Do("click ZheKouLiBaoBtn");
            Assert.True(World.Until(() => Text("Window_Lobby/PlayerState/Vip/VipTxt") == "VIP 1"));
            World.Do("click Window_DiscountStore/BtnClose");

            user.TotalCharge = 31;
            World.Do("click ZheKouLiBaoBtn");
            Assert.True(World.Until(() => Text("Window_Lobby/PlayerState/Vip/VipTxt") == "VIP 2"));
            Assert.NotNull(World.Find("Window_Lobby/PlayerState/Vip/VipIcon"));
            Assert.Equal("3元", Text("Window_DiscountStore/ScrollView/ItemPrefab_0/BtnBuy/Text"));
            Assert.Equal("5万", Text("Window_DiscountStore/ScrollView/ItemPrefab_0/1/Image/Text"));
            Assert.Equal("12元", Text("Window_DiscountStore/ScrollView/ItemPrefab_1/BtnBuy/Text"));
            Assert.Null(World.Find("Window_DiscountStore/ScrollView/ItemPrefab_2"));
            // The timer's hours are the text before '时'.
            int dayHours = int.Parse(Text("Window_DiscountStore/Advertising/Timer/Text").Split('时')[0]);

            World.Do("toggle WeekGift");
            Assert.Equal("18元", Text("Window_DiscountStore/ScrollView/ItemPrefab_0/BtnBuy/Text"));
            Assert.Equal("45元", Text("Window_DiscountStore/ScrollView/ItemPrefab_1/BtnBuy/Text"));
            // (DayOfWeek + 6) % 7 counts days since Monday, so adding 7 minus it reaches next
            // Monday; for Wednesday (3 + 6) % 7 = 2 and 7 - 2 = 5 days.
            int toMonday = (int)(DateTime.Today.AddDays(7 - ((int)DateTime.Today.DayOfWeek + 6) % 7) - DateTime.Now).TotalHours; // 00:00 next Monday
            Assert.True(dayHours < 24);
            // One hour below is allowed because the hours are truncated and time passes between
            // the two readings.
            Assert.InRange(int.Parse(Text("Window_DiscountStore/Advertising/Timer/Text").Split('时')[0]), toMonday - 1, toMonday);

            World.Do("click Window_DiscountStore/ScrollView/ItemPrefab_0/BtnBuy");
            Assert.Equal("[周礼包]每周礼包", Text("Window_Pay/Body/ProductName"));
            Assert.Equal("18元", Text("Window_Pay/Body/RMB"));
            Assert.Equal("商品详情：300000金币", Text("Window_Pay/Body/ProductGood"));
        }

        [Fact]
        public void AnOrderIsQueriedFiveTimesUnpaidThenCreditedOnceWhenPaid()
        {
            UserState user = LogIn();
            long gold = user.Gold;
            string orderId = BuyInShop(1, "3");
            // Pay way 3 makes an order of type "H5Wechat", and its pay URL is opened.
            Assert.Equal("H5Wechat", Pay.FindOrder(orderId).PayType);
            Assert.Equal(Pay.PayUrl(orderId), Application.OpenedURLs.Last());
            Assert.NotNull(World.Find("Window_Pay/PayLoad"));

            PauseAndResume();
            // An unpaid order is queried five times, then the failure tip shows, the loading
            // object goes and no gold is added.
            Assert.True(Tip("充值数据获取失败或已被取消"));
            Assert.Equal(5, Count("Actor_QueryChargeOrder"));
            Assert.Null(World.Find("Window_Pay/PayLoad"));
            Assert.Equal(gold, user.Gold);

            Pay.MarkPaid(orderId);
            int asked = Count("Actor_GetUserChargeDetails");
            User shown = UserComponent.Instance.User;
            PauseAndResume();
            // Once marked paid, the next resume finds it: the tip shows the 60000 gold and the
            // order query count reaches 6.
            Assert.True(Tip("充值成功！获得60000金币"));
            // Until the user info asked again has come (ReGetUserInfo) and Window_Pay has closed.
            Assert.True(World.Until(() => UserComponent.Instance.User != shown && World.Find("Window_Pay") == null));
            Assert.Equal((gold + 60000).ToString(), Text("TopHead/GoldCoinButton/num"));
            Assert.Equal(6, Count("Actor_QueryChargeOrder"));
            // A paid order asks the user's charge details once more and refreshes the first
            // charge, cat, pig and card details.
            Assert.Equal(asked + 1, Count("Actor_GetUserChargeDetails"));
            foreach (string again in new[] { "Actor_GetUserFirstCharge", "Actor_GetUserZhaoCaiInfo", "Actor_GetUserCunQianBoxInfo", "Actor_GetUserCardInfo" })
            {
                Assert.True(Count(again) > 0, again);
            }
            Assert.True(World.Until(() => Text("Window_Lobby/PlayerState/Vip/VipTxt") == "VIP 1"));
            // The kept order id is removed once the order is paid.
            Assert.False(PlayerPrefs.HasKey(OrderKey));

            // A later unpaid order's queries end unpaid, not as the paid one before them.
            BuyInShop(1, "1");
            PauseAndResume();
            // Five more queries of the new unpaid order: 6 + 5 = 11; the pay window and the kept
            // id both stay.
            Assert.True(World.Until(() => Count("Actor_QueryChargeOrder") == 11 && World.Find("Window_Pay/PayLoad") == null));
            Assert.NotNull(World.Find("Window_Pay"));
            Assert.True(PlayerPrefs.HasKey(OrderKey));
            Assert.Equal(gold + 60000, user.Gold);
        }

        [Fact]
        public void ALobbyReopenQueriesAKeptOrderOnce()
        {
            UserState user = LogIn();
            string orderId = BuyInShop(1, "1");
            // Pay way 1 makes an order of type "H5Alipay".
            Assert.Equal("H5Alipay", Pay.FindOrder(orderId).PayType);

            LogIn(user.Account);
            // Logging in again with a kept order queries it once, and the frames after bring no
            // second query.
            Assert.True(World.Until(() => Count("Actor_QueryChargeOrder") == 1));
            World.Frames(2);
            Assert.Equal(1, Count("Actor_QueryChargeOrder"));
            Assert.False(PlayerPrefs.HasKey(OrderKey));
        }

        [Fact]
        public void ShopFirstChargeAndVipWindowsOpenFromTheLobby()
        {
            LogIn();
            World.Do("click ChongZhiShangChengBtn");
            // The shop lists exactly four products, in this order.
            Assert.Equal(new[] { "招财猫", "6万金币", "33万金币", "118万金币" },
                Enumerable.Range(0, 4).Select(i => Text($"Window_Shop/ScrollView/ItemPrefab_{i}/Name")));
            Assert.Null(World.Find("Window_Shop/ScrollView/ItemPrefab_4"));
            Assert.Equal("98元", Text("Window_Shop/ScrollView/ItemPrefab_3/BtnBuy/Text"));
            World.Do("click Window_Shop/BtnClose");

            World.Do("click ChaoZhiShouChongBtn");
            Assert.Equal("6元", Text("Window_FirstCharge/BtnBuy/Text"));
            Assert.Null(World.Find("Window_FirstCharge/BtnGet"));
            World.Do("click Window_FirstCharge/BtnBuy");
            Assert.Equal("[首充]首充礼包", Text("Window_Pay/Body/ProductName"));
            World.Do("click Window_Pay/Head/btnClose");
            World.Do("click Window_FirstCharge/BtnClose");

            World.Do("click Window_Lobby/PlayerState/Vip");
            Assert.Equal("VIP 0", Text("Window_Vip/Level"));
            Assert.Equal("累计充值0元", Text("Window_Vip/TotalCharge"));
            Assert.Equal("再充值1元升级到VIP 1", Text("Window_Vip/Next"));
            // Nine VIP levels are listed, indexes 0 to 8.
            Assert.Equal("累计充值超过10000元", Text("Window_Vip/ScrollView/ItemPrefab_8/Price"));
            Assert.Null(World.Find("Window_Vip/ScrollView/ItemPrefab_9"));
        }

        [Fact]
        public void WelfareCardCatAndPigPurchasesOpenPay()
        {
            LogIn();
            World.Do("click YueZhouKaBtn");
            Assert.True(World.Until(() => Text("Window_FuLi/Infos/Card/Week/Buy/Text") == "现在18元"));
            World.Do("click Window_FuLi/Infos/Card/Week/Buy");
            Assert.Equal("[周卡]周卡", Text("Window_Pay/Body/ProductName"));
            Assert.Equal("18元", Text("Window_Pay/Body/RMB"));
            World.Do("click Window_Pay/Head/btnClose");

            World.Do("toggle Window_FuLi/Btn/Viewport/Content/Cat");
            Assert.True(World.Until(() => Text("Window_FuLi/Infos/Cat/Buy/Text") == "1 元激活"));
            World.Do("click Window_FuLi/Infos/Cat/Buy");
            Assert.Equal("[商城]招财猫", Text("Window_Pay/Body/ProductName"));
            Assert.Equal("1元", Text("Window_Pay/Body/RMB"));
            World.Do("click Window_Pay/Head/btnClose");

            World.Do("toggle Window_FuLi/Btn/Viewport/Content/Pig");
            Assert.True(World.Until(() => Text("Window_FuLi/Infos/Pig/Buy/Price") == "6元"));
            World.Do("click Window_FuLi/Infos/Pig/Buy");
            World.Do("click Window_Popout/BtnOk");
            Assert.Equal("[存钱罐]存钱罐", Text("Window_Pay/Body/ProductName"));
            Assert.Equal("6元", Text("Window_Pay/Body/RMB"));
        }

        [Fact]
        public void TheFirstChargeRewardNeedsAChargeAndIsPaidOnce()
        {
            UserState user = LogIn();
            long gold = user.Gold;
            // A total charge of 6 enables the first charge reward instead of the buy button.
            user.TotalCharge = 6; // charged before
            World.Do("click ChaoZhiShouChongBtn");
            Assert.True(World.Until(() => World.Find("Window_FirstCharge/BtnGet") != null));
            Assert.Null(World.Find("Window_FirstCharge/BtnBuy"));
            World.Do("click Window_FirstCharge/BtnGet");
            Assert.True(Tip("首充奖励领取成功"));
            Assert.Equal("首充奖励已领取", Text("Window_FirstCharge/Got"));
            Assert.Null(World.Find("Window_FirstCharge/BtnGet"));
            // The server adds exactly the reward's gold.
            Assert.Equal(gold + GameLogic.FirstChargeRewardGold, user.Gold);

            World.Do("click Window_FirstCharge/BtnClose");
            World.Do("click ChaoZhiShouChongBtn");
            // Reopening the window still shows the reward as taken.
            Assert.True(World.Until(() => Text("Window_FirstCharge/Got") == "首充奖励已领取"));
        }

        [Fact]
        public void WithTheListAddressUnreachableTheDiscountStoreStaysShut()
        {
            // The first login waits for its list, so no list request is still on its way when Pay
            // stops.
            LogIn(); // no list request left on its way
            Pay.Stop();
            payStopped = true;
            // The client's list is cleared so only a new fetch could fill it, and that fetch
            // cannot reach Pay.
            Charge.GameChargeModel = null;
            Charge.IsGetDataSuccess = false;
            LogIn(withList: false);
            World.Frames(1);

            World.Do("click ZheKouLiBaoBtn");
            // Without a list the discount store refuses to open, and the list stays null.
            Assert.True(Tip("数据拉取中，请稍后重试"));
            Assert.Null(World.Find("Window_DiscountStore"));
            Assert.Null(Charge.GameChargeModel);
        }

        [Fact]
        public void AGiftBoughtMeanwhileIsRefusedAndShownBought()
        {
            UserState user = LogIn();
            World.Do("click ZheKouLiBaoBtn");
            World.Do("toggle DailyGift");
            World.Do("click Window_DiscountStore/ScrollView/ItemPrefab_0/BtnBuy");
            // Gift 2201 is marked bought on the server after the pay window opened, so the buy is
            // refused there.
            user.DayBuyChargeGoods.Add(2201); // bought meanwhile on another device
            World.Do("click Window_Pay/Footer/BuyBtn");
            Assert.True(Tip("该礼包已购买"));
            Assert.Null(World.Find("Window_Pay/PayLoad"));
            World.Do("click Window_Pay/Head/btnClose");
            World.Do("click Window_DiscountStore/BtnClose");
            World.Do("click ZheKouLiBaoBtn");
            Assert.True(World.Until(() => World.Find("Window_DiscountStore/ScrollView/ItemPrefab_0/BtnGet") != null));
            Assert.Null(World.Find("Window_DiscountStore/ScrollView/ItemPrefab_0/BtnBuy"));
            // The bought gift shows BtnGet and an amount of 0, while the second gift can still be
            // bought.
            Assert.Equal("0", Text("Window_DiscountStore/ScrollView/ItemPrefab_0/Amount/Text"));
            Assert.NotNull(World.Find("Window_DiscountStore/ScrollView/ItemPrefab_1/BtnBuy"));
        }
    }
}
