// Stand-in for the game's server: the battle (maps, heroes, cannon multiples, monsters, attacks,
// items, boss, relief) on small fixed tables.
using System;
using System.Collections.Generic;
using System.Linq;
using ETHotfix;

namespace Server
{
    public partial class GameLogic
    {
        public const long DamagePerCost = 10;    // a hit's damage is the attack's cost times this
        public const long SwordTimes = 20;       // the sword hits as hard as this many attacks
        public const int KillsForBoss = 10;      // kills that fill the boss progress
        public const int BossLiveTime = 60;      // seconds
        public const int FrenzySeconds = 30;
        public const int FreezeSeconds = 10;
        public const long ItemSword = 3;
        public const long ItemFrenzy = 101;
        public const long ItemFreeze = 102;
        public const long ItemSummonBoss = 103;

        private static readonly LobbyMapInfo[] Maps =
        {
            new LobbyMapInfo { Id = 1, MapName = "幽暗森林" },
            new LobbyMapInfo { Id = 2, MapName = "熔岩峡谷" },
            new LobbyMapInfo { Id = 3, MapName = "冰封王座" },
        };

        private static readonly (string Prefab, string Name, int Level, long Hp)[] MonsterKinds =
        {
            ("Monsters/Monster1", "小恶魔", 2, 200),
            ("Monsters/Monster2", "骷髅兵", 5, 400),
            ("Monsters/Monster3", "石巨人", 10, 1000),
        };

        private static readonly (string Prefab, string Name, int Level, long Hp) BossKind = ("Monsters/Boss1", "魔王", 50, 4000);

        // The monster kinds (indexes into MonsterKinds) each map spawns, by map id - 1.
        private static readonly int[][] MapMonsters = { new[] { 0, 1 }, new[] { 1, 2 }, new[] { 0, 1, 2 } };

        // Heroes: those that cost nothing start unlocked; hero 1 starts in battle.
        private static readonly (long Id, string Prefab, long UnlockGold)[] BatteryTable =
        {
            (1, "Hero1", 0), (2, "Hero2", 0), (3, "Hero3", 5000), (4, "Hero4", 20000), (5, "Hero5", 50000),
        };

        // Cannon multiples: the level multiplies cost, damage and reward; cannon 1 starts equipped.
        private static readonly (long Id, long Level, bool Unlocked)[] CannonTable =
        {
            (1, 10, true), (2, 20, true), (3, 50, true), (4, 100, false), (5, 200, false),
        };

        private static readonly long[] DropItems = { ItemFrenzy, ItemFreeze, ItemSword, ItemSummonBoss };

        private static void InitBattle(UserState user)
        {
            foreach (var b in BatteryTable)
            {
                user.Batteries.Add(new BatteryInfo { BatteryId = b.Id, PrefabPath = b.Prefab, IsUnLock = b.UnlockGold == 0, IsInBattle = b.Id == 1 });
            }
            foreach (var c in CannonTable)
            {
                user.Cannons.Add(new CannonMultipleInfo
                {
                    CannonMultipleId = c.Id, Level = c.Level, Effect = (1000 + c.Id).ToString(), PrefabPath = (9 + c.Id).ToString(),
                    IsUnLock = c.Unlocked, IsEquip = c.Id == 1,
                });
            }
        }

        public static int InBattleCount(UserState user)
        {
            return user.Batteries.Count(b => b.IsInBattle && b.IsUnLock);
        }

        public static long CannonLevel(UserState user)
        {
            return user.Cannons.FirstOrDefault(c => c.IsEquip)?.Level ?? 10;
        }

        /// <summary>
        /// Gold one attack costs: the equipped cannon's level times the heroes in battle.
        /// </summary>
        public static long AttackCost(UserState user)
        {
            return CannonLevel(user) * InBattleCount(user);
        }

        /// <summary>
        /// Gold a kill pays, as Window_Main shows it: level x cannon level x heroes in battle.
        /// </summary>
        public static long KillReward(UserState user, Monster monster)
        {
            return monster.Level * CannonLevel(user) * InBattleCount(user);
        }

        private static G2C_GetLobbyMapInfo GetLobbyMapInfo()
        {
            G2C_GetLobbyMapInfo answer = new G2C_GetLobbyMapInfo();
            answer.LobbyMaps.AddRange(Maps.Select(m => m.Clone()));
            return answer;
        }

        private void StartMatch(UserState user, C2G_StartMatch request, List<IMessage> output)
        {
            if (!Maps.Any(m => m.Id == request.MapId))
            {
                output.Add(new G2C_StartMatch { Error = ErrMap, Message = "地图不存在" });
                return;
            }
            user.MapId = request.MapId;
            G2C_StartMatch answer = new G2C_StartMatch();
            answer.BatteryInfos.AddRange(user.Batteries.Select(b => b.Clone()));
            answer.CannonMultipleInfos.AddRange(user.Cannons.Select(c => c.Clone()));
            output.Add(answer);
            output.Add(new Actor_NewMonster { Monsters = { Spawn(user, false) } });
            // The bag and the red-packet progress too: the item buttons show their counts, and
            // the lobby's red-packet bar, which every attack redraws, needs the progress and the
            // cannon list the answer gave.
            output.Add(BagInfo(user));
            output.Add(RedPocketProgress(user));
        }

        /// <summary>
        /// Replaces the user's monster with a new one and returns a copy for the client.
        /// </summary>
        private Monster Spawn(UserState user, bool boss)
        {
            int[] kinds = MapMonsters[user.MapId - 1];
            var kind = boss ? BossKind : MonsterKinds[kinds[random.Next(kinds.Length)]];
            Monster monster = new Monster
            {
                MonsterId = ++lastMonsterId, Level = kind.Level, Name = kind.Name, PrefabName = kind.Prefab, HP = kind.Hp,
                IsBoos = boss, LiveTime = boss ? BossLiveTime : 0,
            };
            if (user.Monster != null)
            {
                user.LastMonsterId = user.Monster.MonsterId;
            }
            user.Monster = monster;
            user.MonsterHpLeft = monster.HP;
            user.BossDeadline = DateTime.UtcNow.AddSeconds(monster.LiveTime);
            return monster.Clone();
        }

        /// <summary>
        /// A boss whose time is up leaves; the next attack then answers ErrNoMonster.
        /// </summary>
        private static void ExpireBoss(UserState user)
        {
            if (user.Monster != null && user.Monster.IsBoos && DateTime.UtcNow > user.BossDeadline)
            {
                user.LastMonsterId = user.Monster.MonsterId;
                user.Monster = null;
            }
        }

        private bool BossAlive(UserState user)
        {
            ExpireBoss(user);
            return user.Monster != null && user.Monster.IsBoos;
        }

        /// <summary>
        /// Actor_NewMonster comes when the client's monster has died: a new one unless the user
        /// already has one (a manual refresh or a boss came first). Actor_ManualRefreshMonster
        /// always replaces it.
        /// </summary>
        private void RefreshMonster(UserState user, bool manual, List<IMessage> output)
        {
            ExpireBoss(user);
            if (user.MapId == 0 || (!manual && user.Monster != null))
            {
                return;
            }
            Monster monster = Spawn(user, false);
            output.Add(manual ? new Actor_ManualRefreshMonster { Monsters = { monster } } : new Actor_NewMonster { Monsters = { monster } });
        }

        private void Attack(UserState user, List<IMessage> output)
        {
            ExpireBoss(user);
            if (user.Monster == null)
            {
                // The id of the monster the client last saw, so that one answers with a refresh.
                output.Add(new Actor_AttackMonster { Error = ErrNoMonster, Message = "怪物已离开，正在寻找新的怪物", MonsterId = user.LastMonsterId });
                return;
            }
            long cost = AttackCost(user);
            if (user.Gold < cost)
            {
                output.Add(new Actor_AttackMonster { Error = ErrGoldNotEnough, Message = "金币不足，无法攻击", MonsterId = user.Monster.MonsterId });
                GiveRelief(user, output);
                return;
            }
            user.Gold -= cost;
            bool crit = random.Next(100) < settings.CritPercent;
            output.Add(Hit(user, cost * DamagePerCost * (crit ? 2 : 1), crit));
        }

        /// <summary>
        /// Takes the damage off the user's monster; a kill pays the reward, fills the boss
        /// progress (normal monsters) and may drop an item into the bag.
        /// </summary>
        private Actor_AttackMonster Hit(UserState user, long damage, bool crit)
        {
            Monster monster = user.Monster;
            bool fullHp = user.MonsterHpLeft == monster.HP;
            user.MonsterHpLeft = Math.Max(0, user.MonsterHpLeft - damage);
            Actor_AttackMonster answer = new Actor_AttackMonster
            {
                MonsterId = monster.MonsterId, Damage = damage, IsCrit = crit, MonsterHp = monster.HP, MonsterVariationHp = user.MonsterHpLeft,
            };
            if (user.MonsterHpLeft == 0)
            {
                answer.IsDead = true;
                answer.IsOneKill = fullHp;
                answer.Gold = KillReward(user, monster);
                user.Gold += answer.Gold;
                if (!monster.IsBoos)
                {
                    user.BossProgress = Math.Min(KillsForBoss, user.BossProgress + 1);
                }
                if (random.Next(100) < settings.DropPercent)
                {
                    long itemId = DropItems[random.Next(DropItems.Length)];
                    user.AddItem(itemId, 1);
                    answer.DropItems.Add(new ItemInfo { ItemId = itemId, Num = 1 });
                }
                user.LastMonsterId = monster.MonsterId;
                user.Monster = null;
            }
            answer.BossActionPercent = (double)user.BossProgress / KillsForBoss;
            LobbyOnHit(user, answer); // red packets, cat, pig, tasks (GameLogicLobby.cs)
            return answer;
        }

        /// <summary>
        /// While relief remains today, a user refused for lack of gold is given some.
        /// </summary>
        private void GiveRelief(UserState user, List<IMessage> output)
        {
            if (user.ReliefDay != DateTime.Today)
            {
                user.ReliefDay = DateTime.Today;
                user.ReliefCount = 0;
            }
            if (user.ReliefCount >= settings.ReliefMaxCount)
            {
                return;
            }
            user.ReliefCount++;
            user.Gold += settings.ReliefGold;
            output.Add(new Actor_ReliefRewardInfo { Gold = settings.ReliefGold, TodayGetCount = user.ReliefCount, TodayMaxCount = settings.ReliefMaxCount });
        }

        /// <summary>
        /// The boss button: once the kills have filled the progress, a boss comes.
        /// </summary>
        private void AttackBossMonster(UserState user, List<IMessage> output)
        {
            if (user.MapId == 0 || user.BossProgress < KillsForBoss || BossAlive(user))
            {
                return;
            }
            user.BossProgress = 0;
            output.Add(new Actor_NewMonster { Monsters = { Spawn(user, true) } });
        }

        private void UseItem(UserState user, Actor_UseItem request, List<IMessage> output)
        {
            ExpireBoss(user);
            long itemId = request.ItemId;
            Actor_UseItem answer = new Actor_UseItem { ItemId = itemId, Num = 1 };
            output.Add(answer);
            string refusal = null;
            int error = ErrItemNotEnough;
            if (!DropItems.Contains(itemId))
            {
                refusal = "道具不存在";
            }
            else if (user.ItemNum(itemId) < 1)
            {
                refusal = "道具不足";
            }
            else if (itemId == ItemSword && user.Monster == null)
            {
                (error, refusal) = (ErrNoMonster, "当前没有怪物");
            }
            else if (itemId == ItemSummonBoss && user.MapId == 0)
            {
                (error, refusal) = (ErrMap, "请先进入地图");
            }
            else if (itemId == ItemSummonBoss && BossAlive(user))
            {
                (error, refusal) = (ErrBoss, "BOSS已经出现");
            }
            if (refusal != null)
            {
                answer.Error = error;
                answer.Message = refusal;
                return;
            }
            user.AddItem(itemId, -1);
            switch (itemId)
            {
                case ItemFrenzy:
                    answer.Value = FrenzySeconds;
                    answer.Message = "狂暴卡使用成功";
                    break;
                case ItemFreeze:
                    answer.Value = FreezeSeconds;
                    answer.Message = "冰冻卡使用成功";
                    if (BossAlive(user))
                    {
                        user.BossDeadline = user.BossDeadline.AddSeconds(FreezeSeconds);
                    }
                    break;
                case ItemSword:
                    answer.Message = "圣剑使用成功";
                    output.Add(Hit(user, AttackCost(user) * DamagePerCost * SwordTimes, false));
                    break;
                case ItemSummonBoss:
                    answer.Value = BossLiveTime;
                    answer.Message = "BOSS召唤成功";
                    output.Add(new Actor_NewMonster { Monsters = { Spawn(user, true) } });
                    break;
            }
        }

        private static Actor_BagInfo BagInfo(UserState user)
        {
            Actor_BagInfo answer = new Actor_BagInfo();
            answer.ItemInfos.AddRange(user.Bag.Select(i => i.Clone()));
            return answer;
        }

        private static Actor_BatteryEquip BatteryEquip(UserState user, Actor_BatteryEquip request)
        {
            BatteryInfo battery = user.Batteries.FirstOrDefault(b => b.BatteryId == request.BatteryId);
            Actor_BatteryEquip answer = new Actor_BatteryEquip { BatteryId = request.BatteryId, IsInBattle = battery != null && battery.IsInBattle };
            string refusal = battery == null ? "英雄不存在"
                : !battery.IsUnLock ? "英雄未解锁"
                : !request.IsInBattle && battery.IsInBattle && InBattleCount(user) == 1 ? "至少需要一名英雄上阵"
                : null;
            if (refusal != null)
            {
                answer.Error = ErrBattery;
                answer.Message = refusal;
                return answer;
            }
            battery.IsInBattle = request.IsInBattle;
            answer.IsInBattle = battery.IsInBattle;
            return answer;
        }

        /// <summary>
        /// Unlocking a hero costs the gold of its row; a hero cannot be locked again.
        /// </summary>
        private static Actor_BatteryUnLock BatteryUnLock(UserState user, Actor_BatteryUnLock request)
        {
            BatteryInfo battery = user.Batteries.FirstOrDefault(b => b.BatteryId == request.BatteryId);
            Actor_BatteryUnLock answer = new Actor_BatteryUnLock { BatteryId = request.BatteryId, IsUnLock = battery != null && battery.IsUnLock };
            long price = BatteryTable.FirstOrDefault(b => b.Id == request.BatteryId).UnlockGold;
            if (battery == null || !request.IsUnLock)
            {
                answer.Error = ErrBattery;
                answer.Message = battery == null ? "英雄不存在" : "英雄不能再上锁";
                return answer;
            }
            if (!battery.IsUnLock)
            {
                if (user.Gold < price)
                {
                    answer.Error = ErrGoldNotEnough;
                    answer.Message = "金币不足，无法解锁";
                    return answer;
                }
                user.Gold -= price;
                battery.IsUnLock = true;
            }
            answer.IsUnLock = true;
            return answer;
        }

        private static Actor_CannonMultipleEquip CannonMultipleEquip(UserState user, Actor_CannonMultipleEquip request)
        {
            CannonMultipleInfo cannon = user.Cannons.FirstOrDefault(c => c.CannonMultipleId == request.CannonMultipleId);
            Actor_CannonMultipleEquip answer = new Actor_CannonMultipleEquip { CannonMultipleId = request.CannonMultipleId };
            if (cannon == null || !cannon.IsUnLock)
            {
                answer.Error = ErrCannon;
                answer.Message = cannon == null ? "炮倍不存在" : "炮倍未解锁";
                return answer;
            }
            foreach (CannonMultipleInfo c in user.Cannons)
            {
                c.IsEquip = c == cannon;
            }
            answer.CannonMultipleInfo = cannon.Clone();
            return answer;
        }
    }
}
