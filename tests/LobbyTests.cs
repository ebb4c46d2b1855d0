/*
 * These tests drive the lobby windows through World's click and find commands while reading and
 * changing the server's UserState for the same account, so each check pairs what a window shows
 * with what the server holds. Each test starts from a fresh account made by NewUser, and the tests
 * change that record directly (items, gold, timers, harm) before the window that reads it is
 * opened. Text, Shows and Tip poll through World.Until instead of reading once, because server
 * answers land over later frames. Steps inside a test depend on one another: a tab, popout or tip
 * left by one click is what the next click acts on.
 */
using System;
using System.Linq;
using System.Threading;
using ETHotfix;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Hotfix.Tests
{
    // The lobby windows as a new user drives them.
    public class LobbyTests
    {
        /// <summary>
        /// Returns null when the object or its Text component is missing, so comparisons against
        /// expected strings fail instead of throwing.
        /// </summary>
        private static string Text(string path) => World.Find(path)?.GetComponent<Text>()?.text;

        private static void Click(string path) => World.Do("click " + path);

        /// <summary>
        /// Polls until the text matches; a false result (World.Until giving up) is what the
        /// callers' asserts turn into a failure.
        /// </summary>
        private static bool Shows(string path, string text) => World.Until(() => Text(path) == text);

        /// <summary>
        /// Searches every Text under the floating tip window, since more than one tip can be up at
        /// once; the "== true" turns a missing window's null into false.
        /// </summary>
        private static bool Tip(string text) =>
            World.Until(() => World.Find("Window_Flying")?.GetComponentsInChildren<Text>().Any(t => t.text == text) == true);

        /// <summary>
        /// Logs in a fresh account and returns the server's own record for it, which the tests
        /// change directly.
        /// </summary>
        private static UserState NewUser()
        {
            string account = World.NewAccount();
            World.Login(account);
            return World.Server.Logic.FindUser(account);
        }

        [Fact]
        public void PocketShowsTheServersCountsAndTogglesWithTheMenu()
        {
            UserState user = NewUser();
            // The item is added on the server before the pocket opens, so the window's fetch sees
            // a count of 3.
            user.AddItem(101, 3);
            Click("PocketButton");
            Assert.True(Shows("Window_Pocket/101/Amount", "3"));
            Click("Window_Pocket/101");
            Assert.Equal("狂暴卡 X 3", Text("Window_Popout/Content"));
            Click("Window_Popout/BtnClose");

            // The pocket button toggles: this click closes the open pocket, the next reopens it,
            // and the exchange button then replaces it with the exchange window.
            Click("PocketButton");
            Assert.Null(World.Find("Window_Pocket"));
            Click("PocketButton");
            Assert.NotNull(World.Find("Window_Pocket"));
            Click("ExchangeButton");
            Assert.Null(World.Find("Window_Pocket"));
            Assert.NotNull(World.Find("Window_Exchange"));
        }

        [Fact]
        public void ExchangeListsBothTabsAndSpendsRedDiamondsOnConfirm()
        {
            UserState user = NewUser();
            Click("ExchangeButton");
            // Offer 0 gives the name and price checks; offer 1 of the same list gives the daily
            // limit and VIP requirement.
            Assert.True(Shows("ScrollView_Gold/ItemPrefab_0/Item1/ItemText", "1万金币"));
            Assert.Equal(("100", "当日可领取5次", "VIP1"), (Text("ScrollView_Gold/ItemPrefab_0/Item1/PriceText"),
                Text("ScrollView_Gold/ItemPrefab_1/Item1/TextLimit"), Text("ScrollView_Gold/ItemPrefab_1/Item2/Vip/Text")));

            Click("GoldBtn/BtnName"); // the prop tab's button (the fields are crossed)
            // Waits because the prop list is drawn only after the tab switch.
            Assert.True(Shows("ScrollView_Item/ItemPrefab_0/Item1/ItemText", "狂暴卡x5"));
            Click("ScrollView_Item/ItemPrefab_0/Item1/PayButton");
            Assert.Equal("是否花费90红钻兑换狂暴卡x5？", Text("Window_Popout/Content"));
            Click("Window_Popout/BtnOk");
            Assert.True(Tip("兑换成功！"));
            // A new user's 500 red diamonds less the 90 spent: 500 - 90 = 410.
            Assert.Equal(410, user.RedDiamond);

            // 10万金币 costs 900 of the 410 left: the server's refusal is the tip.
            Click("ItemBtn/BtnName");
            Click("ScrollView_Gold/ItemPrefab_1/Item1/PayButton");
            Click("Window_Popout/BtnOk");
            Assert.True(Tip("红钻不足，无法兑换"));
            // The refused exchange leaves the balance where it was.
            Assert.Equal(410, user.RedDiamond);

            Click("GoldBtn/BtnName"); // 圣剑x3, 10 a day: the new offers redraw the list
            Click("ScrollView_Item/ItemPrefab_1/Item1/PayButton");
            Click("Window_Popout/BtnOk");
            // One exchange takes the daily limit from 10 to 9.
            Assert.True(Shows("ScrollView_Item/ItemPrefab_1/Item1/TextLimit", "当日可领取9次"));

            Click("PocketButton");
            // Item 101 is the card bought above as 狂暴卡x5, and the new user started with none: 0 +
            // 5 = 5.
            Assert.True(Shows("Window_Pocket/101/Amount", "5"));
        }

        [Fact]
        public void FrenzyWithNoneInTheBagBuysCardsWithinTheRedDiamonds()
        {
            UserState user = NewUser();
            // A new user holds no item 101, so the frenzy button opens the buy window with a tip
            // instead of using a card.
            Click("Function/FrenzyButton");
            Assert.True(Tip("道具不足，请兑换后使用"));
            Assert.Equal("狂暴卡", Text("Window_BuyItem/Body/ItemInfo/Name"));
            Assert.Equal("1/25", Text("numIpt/Text")); // 500 red diamonds at 20
            (string Button, string Count, string Price)[] steps =
            {
                ("addBtn", "2/25", "40"), ("maxBtn", "25/25", "500"), ("minusBtn", "24/25", "480"), ("minBtn", "1/25", "20"), ("addBtn", "2/25", "40"),
            };
            // Each step clicks one button and checks the count and the price, where price = count
            // × 20; for example minus from 25 gives 24 and 24 × 20 = 480, and max is 25 because
            // 500 / 20 = 25.
            foreach (var step in steps)
            {
                Click(step.Button);
                Assert.Equal(step.Count, Text("numIpt/Text"));
                Assert.Equal(step.Price, Text("Window_BuyItem/Body/ItemInfo/Price"));
            }
            Click("Footer/BuyBtn");
            // The window closing and the server holding 2 cards are awaited together, since either
            // can come first.
            Assert.True(World.Until(() => World.Find("Window_BuyItem") == null && user.ItemNum(101) == 2));
            Assert.True(Shows("Function/FrenzyButton/Num", "2"));
            // Two cards at 20 each: 500 - 2 × 20 = 460.
            Assert.Equal(460, user.RedDiamond);
        }

        [Fact]
        public void MailListsTitlesOpensDetailsAndClosingMarksItRead()
        {
            NewUser();
            Click("YouJianBtn");
            Assert.True(Shows("Window_Email/ScrollView/ItemPrefab_2/TextName", "[玩家]来自好友的问候"));
            World.Until(() => false, 0.3); // the window's first open asks twice; the second answer redraws the list
            Assert.Equal("[系统]欢迎来到游戏", Text("Window_Email/ScrollView/ItemPrefab_0/TextName"));
            // The time is shown as a year-month-day date and an hour:minute time.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d$", Text("ItemPrefab_0/TextTime"));
            // An unread mail shows BtnSee; after its details are closed BtnHasSee takes its place.
            Assert.NotNull(World.Find("ItemPrefab_2/BtnSee"));
            Click("Window_Email/ScrollView/ItemPrefab_2");
            Assert.EndsWith("一起来打怪吧！", Text("MailDetails/Description"));
            Click("MailDetails/BtnClose");
            Assert.Null(World.Find("MailDetails"));
            Assert.NotNull(World.Find("ItemPrefab_2/BtnHasSee"));
            Assert.Null(World.Find("ItemPrefab_2/BtnSee"));
        }

        [Fact]
        public void WelfareButtonsOpenTheirTabsAndTodaysSignInIsTakenOnce()
        {
            UserState user = NewUser();
            Assert.True(World.Until(() => ChargeComponent.Instance.IsGetDataSuccess)); // the pig's price is a product
            // The five arrays line up by index: button i must open tab i and show texts[i] at
            // shown[i].
            string[] buttons = { "FuLiBtn", "ZaiXianBtn", "ZhaoCaiBtn", "CunQianGuanBtn", "YueZhouKaBtn" };
            string[] tabs = { "Daily", "Online", "Cat", "Pig", "Card" };
            string[] shown = { "DayList/1/Kuang/Text", "Top/1/Get/Timer/Text", "Cat/Buy/Text", "Pig/Down/Text", "Week/Buy/Text" };
            string[] texts = { "1000", "1分钟", "1 元激活", "当前VIP存储上限：200000", "现在18元" };
            for (int i = 0; i < 5; i++)
            {
                Click(buttons[i]);
                Assert.True(Shows(shown[i], texts[i]), tabs[i]);
                // The tab's toggle must be on, and exactly one info panel of the five may be
                // present.
                Assert.True(World.Find("Content/" + tabs[i]).GetComponent<Toggle>().isOn);
                Assert.Single(tabs, t => World.Find("Window_FuLi/Infos/" + t) != null);
                Click("Window_FuLi/BtnClose");
            }

            Click("FuLiBtn");
            Assert.True(Shows("DayList/7/Kuang2/Text", "200"));
            // Only today's day can be signed; for a new user that is day 1, so day 2 is refused.
            Click("DayList/2");
            Assert.True(Tip("今天只能领取第1天的签到奖励"));
            // Gold is read just before the claim so the check below counts only the 1000 the
            // sign-in adds.
            long gold = user.Gold;
            Click("DayList/1");
            Assert.True(Shows("Window_Get/Content", "金币 X 1000"));
            Assert.NotNull(World.Find("DayList/2/next"));
            Assert.Null(World.Find("DayList/1/Flag"));
            // One day signed and gold raised by 1000, both read from the server record.
            Assert.Equal((1, gold + 1000), (user.SignDays, user.Gold));
            Click("DayList/1");
            Assert.True(Tip("今日已签到，明天再来吧"));
        }

        [Fact]
        public void WelfareClaimsOnlineCatAndCardAsTheServerRules()
        {
            UserState user = NewUser();
            Click("ZaiXianBtn");
            Assert.True(Shows("Top/1/Get/Timer/Text", "1分钟"));
            Click("Top/1/Get");
            Assert.True(Tip("在线时长不足，还需1分钟"));
            // Moving the login time 61 seconds back makes the online time pass the one-minute mark
            // without waiting.
            user.LoginTime = user.LoginTime.AddSeconds(-61);
            Click("Top/1/Get");
            Assert.True(Shows("Window_Get/Content", "金币 X 500"));
            Assert.True(World.Until(() => World.Find("Top/1/Get/Status") != null));
            Click("Window_FuLi/BtnClose");

            // The cat is marked bought with a score of 60 on the server, so the tab offers a claim
            // instead of activation.
            user.ZhaoCaiBought = true;
            user.ZhaoCaiValue = 60;
            Click("ZhaoCaiBtn");
            Assert.True(Shows("Cat/Buy/Text", "领取"));
            Assert.Equal("60", Text("Cat/Score"));
            Click("Cat/Buy");
            Assert.True(Shows("Window_Get/Content", "金币 X 5000"));
            // After the claim the button text changes to a wait before the next claim.
            Assert.True(World.Until(() => Text("Cat/Buy/Text")?.EndsWith("后可领取") == true));
            Click("Window_FuLi/BtnClose");

            // The week card is marked paid through the server's logic directly, without the pay
            // windows.
            Assert.True(World.Server.Logic.OnLobbyGoodPaid(user, GameLogic.GoodWeekCard));
            Click("YueZhouKaBtn");
            Assert.True(Shows("Week/Buy/Text", "领取奖励"));
            Click("Week/Buy");
            // Both rewards appear in one popout, one per line.
            Assert.True(Shows("Window_Get/Content", "狂暴卡 X 1\n金币 X 10000"));
            Assert.True(Shows("Week/Buy/Text", "今日已领取"));
        }

        [Fact]
        public void RedPacketTierOpensAfterAttacksAndAutoClaimTakesTheThird()
        {
            UserState user = NewUser();
            Click("RedPocketProgressBar");
            Assert.True(Shows("Btn1/Price", "0.05万-0.15万"));
            Assert.Equal("0.8万-2万", Text("Btn3/Price"));
            // The rich-text count colours the number of hits still needed, here 20 for a new user.
            Assert.Equal("再点杀<color=#87E162>20</color>下可领取", Text("Btn1/ProgressState"));
            Click("Window_RedPocket/BtnClose");

            Click("Function/AutoFightButton");
            // Auto fight runs until the server counts 200 harm, then the second click stops it.
            Assert.True(World.Until(() => user.RedPocketHarm >= 200));
            Click("Function/AutoFightButton");
            World.Frames(1);
            Click("RedPocketProgressBar");
            Assert.True(Shows("Btn1/State", "可开启"));
            long diamonds = user.RedDiamond;
            Click("Btn1/BtnUnlock");
            Assert.True(World.Until(() => user.RedDiamond > diamonds));
            World.Frames(0.2f);
            Click("OpenRedPocket/Button");
            long amount = long.Parse(Text("OpenRedPocket/RewardImage/Text"));
            // The first tier's range 0.05万-0.15万 is 500 to 1500 red diamonds.
            Assert.InRange(amount, 500, 1500);
            // The credited amount must equal the number the open window shows.
            Assert.Equal(diamonds + amount, user.RedDiamond);

            // With auto receive on, reaching a tier claims it during the fight without opening the
            // window.
            World.Do("toggle AutoReceiver");
            // A harm of 2995 puts the third tier one hit away, as the progress text then shows.
            user.RedPocketHarm = 2995;
            Click("Window_RedPocket/BtnClose");
            Click("RedPocketProgressBar");
            Assert.True(Shows("Btn3/ProgressState", "再点杀<color=#87E162>1</color>下可领取"));
            diamonds = user.RedDiamond;
            Click("Function/AutoFightButton");
            Assert.True(World.Until(() => user.RedDiamond > diamonds));
            Click("Function/AutoFightButton");
            // The third tier's range 0.8万-2万 is 8000 to 20000.
            Assert.InRange(user.RedDiamond - diamonds, 8000, 20000);
            // The tip shows the amount and the amount divided by 10000 as a float; for example
            // 12000 shows as 1.2.
            Assert.True(Tip($"成功领取{user.RedDiamond - diamonds}红钻(={(user.RedDiamond - diamonds) / 10000f}元)"));
        }

        [Fact]
        public void TasksOneKeyClaimHelpAndTheMarquee()
        {
            UserState user = NewUser();
            // Setting the task day to today makes the 50 hits count toward the first task.
            user.TaskDay = DateTime.Today;
            user.TaskHits = 50;
            Click("RenWuBtn");
            Assert.True(Shows("Window_Task/ScrollView/ItemPrefab_0/State", "可领取"));
            Assert.Equal("攻击怪物50次", Text("ItemPrefab_0/Name"));
            Click("BtnOneKeyGet");
            Assert.True(Shows("Window_Get/Content", "金币 X 2000\n活跃度 X 10"));
            Assert.True(Shows("Window_Task/ScrollView/ItemPrefab_0/State", "已领取"));
            // With everything claimed, a second one-key claim gives the nothing-to-claim tip.
            Click("BtnOneKeyGet");
            Assert.True(Tip("没有可领取的任务奖励"));
            Click("Window_Task/BtnClose");

            Click("DescriptionButton");
            Assert.NotNull(World.Find("Window_Help"));
            Click("Window_Help/BtnClose");
            Assert.Null(World.Find("Window_Help"));

            World.Server.PushGlobalMessage();
            // The marquee line is the first non-empty Text under its background, or null while
            // none is shown.
            Func<Transform> line = () => World.Find("GlobalMessage/Bg")?.GetComponentsInChildren<Text>().FirstOrDefault(t => t.text != "")?.transform;
            Assert.True(World.Until(() => line() != null));
            float x = line().localPosition.x;
            World.Frames(1);
            // The line must have moved left after the wait, so the marquee scrolls.
            Assert.True(line().localPosition.x < x);
        }

        [Fact]
        public void RankingListsTheUsersByGoldRichestFirst()
        {
            UserState richer = NewUser();
            richer.Gold = 2000000000; // above every other test's user
            UserState viewer = NewUser();
            viewer.Gold = 1000000000;
            Click("Ranking/Ranking");
            // The viewer comes second only if no other test's user holds more than 1000000000
            // gold.
            Assert.True(Shows("Window_Rank/ScrollView/ItemPrefab_0/NickName", richer.NickName));
            Assert.Equal("2000000000", Text("Window_Rank/ScrollView/ItemPrefab_0/Gold"));
            Assert.Equal(viewer.NickName, Text("Window_Rank/ScrollView/ItemPrefab_1/NickName"));
            Assert.Equal("2", Text("Window_Rank/ScrollView/ItemPrefab_1/Rank"));
            Click("Window_Rank/BtnClose");
            Assert.Null(World.Find("Window_Rank"));
        }

        [Fact]
        public void TutorialStepsAdvanceAsClickedInsideTheirAreaOncePerUser()
        {
            // The account is kept so the same user can log in again at the end.
            string account = World.NewAccount();
            World.Login(account);
            Assert.True(World.Until(() => World.Find("Window_Novice/Step1") != null));
            // Step 1 takes five clicks before step 2 appears.
            for (int i = 0; i < 5; i++)
            {
                Click("Step1/BackGround");
            }
            Assert.True(World.Until(() => World.Find("Window_Novice/Step2") != null));
            Click("Step2/BackGround");
            Click("Step3/BackGround");
            Assert.NotNull(World.Find("Window_Novice/Step4"));
            Input.mousePosition = new Vector3(1000, 1000, 0); // outside the auto-fight button
            // The handler is called directly so it runs with the mouse position set above, outside
            // the step's area, which gives the follow-the-steps tip.
            World.Find("Step4/BackGround").GetComponent<Button>().onClick.Invoke();
            Assert.True(Tip("请按照引导步骤来哦！"));
            Click("Step4/BackGround");
            Assert.True(World.Until(() => World.Find("Window_Novice/Step5") != null && World.Find("AutoFightButton/btn") != null));
            // The server record is read here for the battery and cannon checks that follow.
            UserState user = World.Server.Logic.FindUser(account);
            Click("Step5/BackGround");
            Assert.NotNull(World.Find("Window_Battery/NoviceGo"));
            Click("Step6/BackGround");
            // Battery 1 goes into battle after step 6; cannon 1 is equipped after step 8.
            Assert.True(World.Until(() => user.Batteries[1].IsInBattle));
            Click("Step7/BackGround");
            Click("Step8/BackGround");
            Assert.True(World.Until(() => user.Cannons[1].IsEquip));
            Click("Step9/BackGround");
            Click("Step10/BackGround");
            user.RedPocketHarm = 200; // the first tier, which the auto fight of step 4 reaches in time
            Assert.True(World.Until(() => World.Find("Window_Novice/Step11") != null));
            Click("Step11/BackGround");
            long diamonds = user.RedDiamond;
            Click("Step12/BackGround");
            Assert.True(World.Until(() => user.RedDiamond > diamonds)); // the first tier's red packet
            Click("Window_RedPocket/BtnClose");
            Click("Step13/BackGround");
            Click("Step14/BackGround");
            Click("Step15/BackGround");
            Click("Step16/BackGround");
            Assert.True(Tip("兑换成功！")); // exchange 101
            Click("Window_Exchange/Head/btnClose");
            Click("Step17/BackGround");
            Assert.NotNull(World.Find("Window_Help"));
            // The progress is kept in PlayerPrefs under the user id with "_Novice", and 17 is the
            // last step.
            Assert.Equal(17, PlayerPrefs.GetInt(user.UserId + "_Novice"));
            Click("Window_Help/BtnClose");

            // Another new account still starts the tutorial, while logging back in as the first
            // account shows none.
            World.Login(World.NewAccount());
            Assert.True(World.Until(() => World.Find("Window_Novice/Step1") != null));
            World.Login(account);
            World.Frames(1);
            Assert.Null(World.Find("Window_Novice"));
        }
    }
}
