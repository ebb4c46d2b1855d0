/*
 * Drives the battle screen end to end: each test logs in a fresh account through Start, then
 * either changes the server-side UserState directly or sends taps and clicks through World.Do. It
 * then checks both the server's numbers and the labels, images and objects in the scene. Text and
 * Gold read labels straight from the scene, so checks on them depend on the client having redrawn,
 * which is why most of them sit inside World.Until. Attack cost, damage and kill reward come from
 * GameLogic rather than being written out, so the expected values follow those formulas.
 */
using System.Linq;
using System.Threading;
using BDFramework.DataListener;
using ETHotfix;
using Google.Protobuf.Collections;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Hotfix.Tests
{
    /// <summary>
    /// The battle as a new user plays it after logging in (monster, attacks, refresh, auto fight,
    /// items, relief, heroes and cannons).
    /// </summary>
    public class BattleTests
    {
        /// <summary>
        /// Returns null when no object exists at the path, so conditions polled by World.Until can
        /// compare against it before a window opens; an object found without a Text component would
        /// still throw.
        /// </summary>
        private static string Text(string path)
        {
            return World.Find(path)?.GetComponent<Text>().text;
        }

        /// <summary>
        /// Parses the gold label, which throws if the label is missing or not a whole number, so
        /// call it only while the main screen shows the balance.
        /// </summary>
        private static long Gold()
        {
            return long.Parse(Text("GoldCoinButton/num"));
        }

        /// <summary>
        /// Logs in as a new user and waits for the match's first monster and the bag.
        /// </summary>
        private static UserState Start()
        {
            // A fresh account per test keeps gold, bag and heroes from carrying over between
            // tests.
            string account = World.NewAccount();
            World.Login(account);
            UserState user = World.Server.Logic.FindUser(account);
            DataListenerService monsters = DataListenerServer.GetService("AutoRefreshMonster");
            // Three things must agree: the server has assigned a monster, the auto-refresh data
            // listener holds a list containing that same id, and the name label shows it; checking
            // the server alone would let a test start before the client has drawn the monster.
            Assert.True(World.Until(() => user.Monster != null
                && monsters.GetData<RepeatedField<Monster>>(Msg.AutoRefreshMonster)?.Any(m => m.MonsterId == user.Monster.MonsterId) == true
                && Text("MonsterName") == user.Monster.Name), "the first monster");
            return user;
        }

        /// <summary>
        /// Gives the current monster HP enough for many attacks, so no kill gets in between.
        /// </summary>
        private static void Toughen(UserState user)
        {
            // Sets both maximum and remaining HP, so the bar stays full and damage can be measured
            // as the drop in MonsterHpLeft.
            user.Monster.HP = user.MonsterHpLeft = 1000000;
        }

        private static int Heroes()
        {
            // Counts only direct children of an object named HeroET, so parts nested deeper inside
            // a hero model are not counted.
            return BatteryComponent.Instance.GameObject.GetComponentsInChildren<Transform>().Count(t => t.parent?.name == "HeroET"); // the hero models on the seats
        }

        private static bool Tipped(string text)
        {
            // Polls the text of the Window_Flying screen until it contains the given tip.
            return World.Until(() => World.Screen("Window_Flying").Contains(text));
        }

        [Fact]
        public void AMonsterAppearsWithItsRewardAFullHpBarAndHeroesOnTheSeats()
        {
            UserState user = Start();
            // The reward label is monster level times the equipped cannon multiple (10 at the
            // start) times the seated heroes (1 at the start), e.g. a level-3 monster shows 30.
            Assert.Equal((user.Monster.Level * 10 * 1).ToString(), Text("Function/GoldCoin/Sum"));
            Assert.Equal(1f, World.Find("HPbar/Fill Area/Fill").GetComponent<Image>().fillAmount);
            Assert.NotNull(World.Find("HeroET/Hero1(Clone)"));
            Assert.NotNull(World.Find("Batterys(Clone)"));
        }

        [Fact]
        public void TappingTheMonsterHitsItAndKillingItPaysTheReward()
        {
            UserState user = Start();
            long gold = Gold();
            long cost = GameLogic.AttackCost(user);
            // HP is three plain hits' worth; even a critical first hit, counting double, leaves a
            // third of it.
            user.Monster.HP = user.MonsterHpLeft = 3 * cost * GameLogic.DamagePerCost; // no kill by the first hit, crit or not
            World.Do("tap body");
            // Each tap takes AttackCost gold from the label and lowers MonsterHpLeft.
            Assert.True(World.Until(() => user.MonsterHpLeft < user.Monster.HP && Gold() == gold - cost));
            Assert.True(World.Until(() => World.Find("DamageText(Clone)") != null));
            // The bar fill must match the remaining fraction to three decimal places.
            Assert.Equal((float)user.MonsterHpLeft / user.Monster.HP, World.Find("HPbar/Fill Area/Fill").GetComponent<Image>().fillAmount, 3);

            long killed = user.Monster.MonsterId;
            // The reward is read before the kill, while user.Monster is still the one being
            // killed.
            long reward = GameLogic.KillReward(user, user.Monster);
            // At most 50 taps, 0.1 s apart, stopping as soon as the server has replaced the killed
            // monster.
            for (int i = 0; i < 50 && user.Monster != null && user.Monster.MonsterId == killed; i++)
            {
                World.Do("tap body");
                World.Frames(0.1f);
            }
            // The newest game-info line ends with the same reward amount the server computed.
            Assert.True(World.Until(() => Text("GameInfo/1/Sum")?.EndsWith("击杀怪物</color>金币+" + reward) == true));
            Assert.True(World.Until(() => World.Find("gold(Clone)") != null), "coins fly");
            // The gold label catches up with the server's balance after the coins.
            Assert.True(World.Until(() => Gold() == user.Gold));
            Assert.True(World.Until(() => user.Monster != null && user.Monster.MonsterId != killed && Text("MonsterName") == user.Monster.Name));
        }

        [Fact]
        public void FlushBringsNewMonstersAndACountdownThatRefusesAgain()
        {
            UserState user = Start();
            long first = user.Monster.MonsterId;
            World.Do("click FlushButton");
            Assert.True(World.Until(() => user.Monster.MonsterId != first && Text("MonsterName") == user.Monster.Name));
            // The refresh countdown starts at 30 seconds; 29 is accepted in case a second ticks
            // before the label is read.
            Assert.Matches("^00:(30|29)$", Text("FlushButton/FlushText"));
            long second = user.Monster.MonsterId;
            World.Do("click FlushButton");
            // A second click during the countdown is refused with a tip, and half a second later
            // the monster is still the second one.
            Assert.True(Tipped("还找到新的怪物，稍后在试哦~"));
            World.Frames(0.5f);
            Assert.Equal(second, user.Monster.MonsterId);
        }

        [Fact]
        public void AutoFightAttacksEveryHalfSecondUntilSwitchedOff()
        {
            UserState user = Start();
            Toughen(user);
            long hp = user.MonsterHpLeft;
            // Damage of one non-critical attack, the unit the hits are counted in.
            long damage = GameLogic.AttackCost(user) * GameLogic.DamagePerCost;
            World.Do("click AutoFightButton");
            // Two seconds at one attack per half second gives about four attacks; with crits
            // counting double and timing slack, 4 to 10 units are accepted.
            World.Frames(2f);
            World.Do("click AutoFightButton");
            World.Frames(0.3f);
            Thread.Sleep(300); // the last attacks reach the server
            long hits = (hp - user.MonsterHpLeft) / damage; // crits count double
            Assert.InRange(hits, 4, 10);
            // After switching off, another 1.5 s must leave the HP unchanged.
            long left = user.MonsterHpLeft;
            World.Frames(1.5f);
            Assert.Equal(left, user.MonsterHpLeft);
        }

        [Fact]
        public void FrenzyFromTheBagSpeedsUpTheAttacks()
        {
            UserState user = Start();
            user.AddItem(GameLogic.ItemFrenzy, 1);
            World.Do("click PocketButton"); // the bag window asks for the bag
            // The frenzy counter shows the added item only once the bag has arrived.
            Assert.True(World.Until(() => Text("FrenzyButton/Num") == "1"));
            World.Do("click MainButton");
            Toughen(user);
            World.Do("click FrenzyButton");
            Assert.True(World.Until(() => Text("FrenzyButton/Num") == "0" && World.Find("KuangBao") != null));
            // The frenzy cooldown label starts at 30.
            Assert.Equal("30", Text("FrenzyButton/CoolDownTime/Time"));
            World.Frames(0.5f); // the wait begun at the slow pace ends
            Thread.Sleep(300);
            // Measured over one second at the frenzy pace: attacks 0.125 s apart give about eight.
            long hp = user.MonsterHpLeft;
            World.Frames(1f);
            Thread.Sleep(300); // the last attacks reach the server
            long hits = (hp - user.MonsterHpLeft) / (GameLogic.AttackCost(user) * GameLogic.DamagePerCost);
            Assert.InRange(hits, 6, 20); // 0.125 s apart instead of 0.5
        }

        [Fact]
        public void FreezeSwordAndSummonDoWhatTheyAre()
        {
            UserState user = Start();
            user.AddItem(GameLogic.ItemFreeze, 1);
            user.AddItem(GameLogic.ItemSword, 1);
            user.AddItem(GameLogic.ItemSummonBoss, 2);
            World.Do("click PocketButton");
            Assert.True(World.Until(() => Text("BossButton/Num") == "2"));
            World.Do("click MainButton");

            // Freeze uses up its card, shows the BingDong effect and starts a 30 cooldown.
            World.Do("click FrozenButton");
            Assert.True(World.Until(() => Text("FrozenButton/Num") == "0" && World.Find("BingDong") != null));
            Assert.Equal("30", Text("FrozenButton/CoolDownTime/Time"));

            Toughen(user);
            long hp = user.MonsterHpLeft;
            World.Do("click BoomButton");
            Assert.True(World.Until(() => Text("BoomButton/Num") == "0"));
            // The drop must equal exactly SwordTimes plain attacks' damage, with no crit doubling.
            Assert.Equal(GameLogic.AttackCost(user) * GameLogic.DamagePerCost * GameLogic.SwordTimes, hp - user.MonsterHpLeft);

            World.Do("click BossButton");
            // Summoning swaps in a boss, shows the boss marker on the HP bar and starts a timer at
            // 60 (59 allowed for a tick).
            Assert.True(World.Until(() => user.Monster.IsBoos && Text("MonsterName") == user.Monster.Name && World.Find("HpBarInfo/Boss") != null));
            Assert.Matches("^(60|59)$", Text("Boss/Time/TimeNum"));
            // First throws when no source plays a clip ending in bossbg, which fails the test.
            AudioSource bossMusic = GameObject.Find("Sound").GetComponents<AudioSource>().First(s => s.clip != null && s.clip.name.EndsWith("bossbg"));
            Assert.True(bossMusic.isPlaying);
        }

        [Fact]
        public void AnAttackWithoutGoldIsRefusedAndReliefIsGiven()
        {
            UserState user = Start();
            // Zero server gold makes the next tap fail for lack of gold.
            user.Gold = 0;
            World.Do("tap body");
            Assert.True(Tipped("金币不足，无法攻击"));
            // The refusal opens the relief window offering 2000 gold; its tips carry the counts 1
            // and 3, and the balance then becomes exactly 2000.
            Assert.True(World.Until(() => World.Find("Window_ReliefGold") != null));
            Assert.Equal("金币 X 2000", Text("Window_ReliefGold/Gold"));
            Assert.Contains("当前已领</color><color=#FFFF00> 1 </color>", Text("Window_ReliefGold/Tips"));
            Assert.Contains("今日可领</color><color=#FFFF00> 3 </color>", Text("Window_ReliefGold/Tips"));
            Assert.True(World.Until(() => Gold() == 2000));
            World.Do("click Window_ReliefGold/BtnClose");
        }

        [Fact]
        public void HeroInfoAndTheBatteryAndCannonWindowsChangeTheTeam()
        {
            UserState user = Start();
            // Tapping the seated hero opens its info window with its name and in-battle state.
            World.Do("tap Hero1(Clone)");
            Assert.True(World.Until(() => World.Find("Window_HeroInfos") != null));
            Assert.Equal("Hero1", Text("Window_HeroInfos/Name"));
            Assert.Equal("已上阵", Text("Window_HeroInfos/State"));
            World.Do("click Window_HeroInfos/BtnClose");

            World.Do("click BatteryButton");
            Assert.True(World.Until(() => World.Find("Window_Battery") != null));
            // Hero 3 starts locked.
            Assert.Equal("未解锁", Text("Window_Battery/List/Hero3/State"));
            World.Do("click Hero2/InBattleButton");
            Assert.True(World.Until(() => Text("Window_Battery/List/Hero2/State") == "已上阵"));
            Assert.True(World.Until(() => World.Find("HeroET/Hero2(Clone)") != null));
            // Two seated heroes double the reward label.
            Assert.Equal((user.Monster.Level * 10 * 2).ToString(), Text("Function/GoldCoin/Sum"));
            long gold = user.Gold;
            // Unlocking hero 3 costs 5000 gold; hero 4's unlock is then refused with a tip and it
            // stays locked.
            World.Do("click Hero3/UnLockButton");
            Assert.True(World.Until(() => Text("Window_Battery/List/Hero3/State") == "未上阵" && user.Gold == gold - 5000));
            World.Do("click Hero4/UnLockButton");
            Assert.True(Tipped("金币不足，无法解锁"));
            Assert.Equal("未解锁", Text("Window_Battery/List/Hero4/State"));
            // Clicking BatteryButton again closes the window.
            World.Do("click BatteryButton");
            Assert.True(World.Until(() => World.Find("Window_Battery") == null));

            World.Do("click CannonMultipleButton");
            Assert.True(World.Until(() => World.Find("Window_CannonMultiple") != null));
            Assert.Equal("10倍 已装备", Text("Content/Item1/DmgText"));
            World.Do("click Content/Item3");
            // Equipping item 3 makes the multiple 50, so the label becomes level times 50 times
            // two heroes; item 1 loses its equipped mark and the current weapon becomes "12".
            Assert.True(World.Until(() => Text("Function/GoldCoin/Sum") == (user.Monster.Level * 50 * 2).ToString()));
            Assert.Equal("50倍 已装备", Text("Content/Item3/DmgText"));
            Assert.Equal("10倍", Text("Content/Item1/DmgText"));
            Assert.Equal("12", BatteryComponent.Instance.CurrentWeapon);
            World.Do("click CannonMultipleButton");
            Assert.True(World.Until(() => World.Find("Window_CannonMultiple") == null));
        }

        [Fact]
        public void ASixthListedHeroIsSeatedAndNoMoreThanFiveSit()
        {
            UserState user = Start();
            // Every listed hero is unlocked and a sixth entry, using Hero1's prefab and already in
            // battle, is added on the server; logging in again makes the client load this list.
            foreach (BatteryInfo battery in user.Batteries)
            {
                battery.IsUnLock = true;
            }
            user.Batteries.Add(new BatteryInfo { BatteryId = 6, PrefabPath = "Hero1", IsUnLock = true, IsInBattle = true });
            World.Login(user.Account);
            World.Frames(0.2f);
            Assert.Equal(2, Heroes()); // hero 6, sixth in the list, seated beside hero 1
            World.Do("click BatteryButton");
            Assert.True(World.Until(() => World.Find("Window_Battery") != null));
            foreach (int id in new[] { 2, 3, 4, 5 }) // hero 5 finds all five seats taken
            {
                World.Do("click Hero" + id + "/InBattleButton");
                Assert.True(World.Until(() => Text("Window_Battery/List/Hero" + id + "/State") == "已上阵"));
            }
            World.Frames(0.2f);
            // Heroes 1, 6, 2, 3 and 4 fill the five seats; hero 5 is marked in battle but gets no
            // model.
            Assert.Equal(5, Heroes());
            World.Do("click BatteryButton");
        }

        [Fact]
        public void AnAttackOnABossWhoseTimeRanOutBringsAManualRefresh()
        {
            UserState user = Start();
            user.AddItem(GameLogic.ItemSummonBoss, 2);
            World.Do("click PocketButton");
            Assert.True(World.Until(() => Text("BossButton/Num") == "2"));
            World.Do("click MainButton");
            World.Do("click BossButton");
            Assert.True(World.Until(() => user.Monster.IsBoos && Text("MonsterName") == user.Monster.Name));
            long boss = user.Monster.MonsterId;
            // A deadline of now means the next tap arrives after the boss's time is up.
            user.BossDeadline = System.DateTime.UtcNow; // the boss leaves
            World.Do("tap body");
            Assert.True(Tipped("怪物已离开"));
            // The replacement must be a normal monster announced through the manual-refresh
            // listener.
            Assert.True(World.Until(() => user.Monster != null && !user.Monster.IsBoos && Text("MonsterName") == user.Monster.Name
                && DataListenerServer.GetService("ManualRefreshMonster").GetData<RepeatedField<Monster>>(Msg.ManualRefreshMonster)?.Any(m => m.MonsterId == user.Monster.MonsterId) == true));
            Assert.NotEqual(boss, user.Monster.MonsterId);

            World.Do("click BossButton"); // the first boss's timer must not count this one's time too
            Assert.True(World.Until(() => user.Monster.IsBoos && Text("MonsterName") == user.Monster.Name));
            // After three seconds a fresh 60-second timer reads 56 to 58; a timer that also
            // counted the first boss would read lower.
            World.Frames(3);
            Assert.InRange(int.Parse(Text("Boss/Time/TimeNum")), 56, 58);
        }

        [Fact]
        public void ARefusedEquipShowsTheServersMessage()
        {
            Start();
            World.Do("click BatteryButton");
            Assert.True(World.Until(() => World.Find("Window_Battery") != null));
            World.Do("click Hero1/InBattleButton"); // the only hero in battle
            // The server refuses to take the last hero out of battle, its message is shown as a
            // tip, and the state stays unchanged.
            Assert.True(Tipped("至少需要一名英雄上阵"));
            Assert.Equal("已上阵", Text("Window_Battery/List/Hero1/State"));
            World.Do("click MainButton");
        }
    }
}
