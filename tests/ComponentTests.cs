/*
 * Checks single client components after a fresh login, either by pushing server messages straight
 * through the hotfix event dispatcher on the current session or by calling component methods
 * directly. The red packet test also overwrites MapHelper's hero and cannon lists, which shape the
 * per-shot damage, so its counts follow from those lists and the pushed harm.
 */
using System.Linq;
using ETHotfix;
using Google.Protobuf.Collections;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Hotfix.Tests
{
    /// <summary>
    /// The rules of the first commit's components, fed the way the program feeds them: pushed
    /// messages through the dispatcher.
    /// </summary>
    public class ComponentTests
    {
        private static void Push(object message)
        {
            // Dispatches as if the message had arrived on the logged-in session, so
            // SessionComponent must already hold a session.
            ETHotfix.Game.EventSystem.Dispatch(SessionComponent.Instance.Session.session, message);
        }

        private static void LoggedInWithHeroes()
        {
            World.Login(World.NewAccount());
            // Waits until the hero list is stored and the first battery object exists.
            Assert.True(World.Until(() => MapHelper.BatteryInfos != null && World.Find("Battery1") != null));
        }

        [Fact]
        public void BagCountsFollowThePushedBagAndLocalChanges()
        {
            World.Login(World.NewAccount());
            // The pushed bag sets the counts; an item missing from it reads 0.
            Push(new Actor_BagInfo { ItemInfos = { new ItemInfo { ItemId = 101, Num = 2 } } });
            Assert.Equal(2, BagComponent.Instance.GetItemNumByItemId(101));
            Assert.Equal(0, BagComponent.Instance.GetItemNumByItemId(102));

            // Local changes add to the counts: item 101 goes 2 + 3 - 4 = 1, and 102 goes from
            // absent to 1.
            BagComponent.Instance.ItemNumChange(101, 3);
            BagComponent.Instance.ItemNumChange(102, 1);
            BagComponent.Instance.ItemNumChange(101, -4);
            Assert.Equal(1, BagComponent.Instance.GetItemNumByItemId(101));
            Assert.Equal(1, BagComponent.Instance.GetItemNumByItemId(102));
        }

        [Fact]
        public void RedPacketTiersAndShotsFromThePushedProgress()
        {
            LoggedInWithHeroes();
            // Two heroes in battle with a level-10 cannon: 20 damage a shot.
            MapHelper.BatteryInfos = new RepeatedField<BatteryInfo>
            {
                new BatteryInfo { BatteryId = 1, IsInBattle = true, IsUnLock = true },
                new BatteryInfo { BatteryId = 2, IsInBattle = true, IsUnLock = true },
            };
            MapHelper.CannonMultipleInfos = new RepeatedField<CannonMultipleInfo> { new CannonMultipleInfo { Level = 10, IsEquip = true } };
            // Harm 150 lies between the 100 and 200 tiers.
            Actor_GetRedPocketProgress progress = new Actor_GetRedPocketProgress { UserHarm = 150 };
            foreach (long condition in new long[] { 100, 200, 500 })
            {
                progress.RedPocketConfig.Add(new RedPocketConfigData { RedPocketCodition = condition, RedDiamondRewards = { 1000, 2000 } });
            }
            Push(progress);

            RedPacketComponent red = RedPacketComponent.Instance;
            // Tier 0 can be claimed, tier 1 cannot.
            Assert.Equal(0, red.GetCanGetRedPacketIndex());
            Assert.True(red.IsIndexRedPacketCanGet(0));
            Assert.False(red.IsIndexRedPacketCanGet(1));
            Assert.Equal(3, red.GetNeedAttackCount());        // 50 left at 20 a shot: 3, not 2
            // To tier 2: (500 - 150) / 20 = 17.5, rounded up to 18.
            Assert.Equal(18, red.GetNeedAttackCount(2));

            red.Progress.UserHarm = 600;                       // past every tier
            Assert.Equal(2, red.GetCanGetRedPacketIndex());
            Assert.Equal(0, red.GetNeedAttackCount());         // clamped, not -5
            // The indexed form is not clamped: (500 - 600) / 20 = -5.
            Assert.Equal(-5, red.GetNeedAttackCount(2));

            MapHelper.CannonMultipleInfos = new RepeatedField<CannonMultipleInfo>(); // none equipped: 10 a hero, as an attack counts
            red.Progress.UserHarm = 150;
            Assert.Equal(3, red.GetNeedAttackCount());
            Assert.Equal(18, red.GetNeedAttackCount(2));
        }

        [Fact]
        public void CoinsOfABurstKeepTheirPathWhenAnotherBurstStarts()
        {
            World.Login(World.NewAccount());
            FlyingComponent flying = FlyingComponent.Instance;
            Vector3 target = flying.CoinTrans.position;
            // A four-coin burst starts 100 units left of the target, then a single coin starts
            // 1000 units below it.
            flying.ShowCoins(target + new Vector3(-100, 0, 0), 4);
            flying.ShowCoins(target + new Vector3(0, -1000, 0), 1);
            World.Frames(0.3f); // the second burst's coin is past halfway by now
            // For one second no coin may be more than 500 below the target; the second burst's
            // coin is already past halfway, and the first burst's coins start only 100 to the
            // side, so a coin down there has left its own path.
            for (int i = 0; i < 20; i++)
            {
                Assert.DoesNotContain(Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>()), t => t.name == "gold(Clone)" && t.position.y < target.y - 500);
                World.Frames(0.05f);
            }
        }

        [Fact]
        public void ItemGetSumsRepeatedIds()
        {
            World.Login(World.NewAccount());
            // Item 101 appears twice, with 2 and 3, and is shown once with 5, ahead of item 102.
            ItemGetComponent.Instance.ShowItemGet(new RepeatedField<ItemInfo>
            {
                new ItemInfo { ItemId = 101, Num = 2 }, new ItemInfo { ItemId = 102, Num = 1 }, new ItemInfo { ItemId = 101, Num = 3 },
            });
            Assert.Equal("狂暴卡 X 5\n冰冻卡 X 1", World.Find("Window_Get/Content").GetComponent<Text>().text);
            World.Do("click Window_Get/BtnClose");
        }
    }
}
