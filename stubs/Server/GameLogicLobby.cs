// Stand-in for the game's server: the lobby windows' answers (exchange, mails, sign-in, online
// rewards, ZhaoCai cat, CunQian pig, week and month cards, red packets, tasks, ranking, global
// messages) on small fixed tables. Currency and bag changes are pushed after the request like the others.
using System;
using System.Collections.Generic;
using System.Linq;
using ETHotfix;

namespace Server
{
    public partial class UserState
    {
        // Exchange: how many of each offer were taken on ExchangeDay.
        public DateTime ExchangeDay;
        public Dictionary<long, int> ExchangeTaken = new Dictionary<long, int>();
        public List<ProtoUserMail> Mails;
        // Sign-in: days signed in the current seven-day cycle and the day of the last one.
        public int SignDays;
        public DateTime LastSignDay;
        // Online: this log in, the last request seen, seconds of earlier sessions today, days
        // that reached FullDaySeconds, and the tiers taken ((Type, Index); type 1 resets daily).
        public DateTime LoginTime;
        public DateTime LastSeen;
        public DateTime OnlineDay;
        public int OnlineBefore;
        public int FullOnlineDays;
        public DateTime FullDayCounted;
        public HashSet<(int, int)> OnlineTaken = new HashSet<(int, int)>();
        // ZhaoCai cat (bought through pay, GoodId 1002): its points grow one per hit.
        public bool ZhaoCaiBought;
        public long ZhaoCaiValue;
        public DateTime ZhaoCaiNext;
        // CunQian pig (broken through pay, GoodId 1001): fills with the attacks, up to its limit.
        public long PigGold = 5000;
        public DateTime PigDay;
        public int PigBroken;
        // Cards (GoodId 1003 week, 1004 month): bought until the day held, last daily claim.
        public DateTime WeekCardUntil;
        public DateTime MonthCardUntil;
        public DateTime WeekCardTaken;
        public DateTime MonthCardTaken;
        public bool WeekCardEverBought;
        public bool MonthCardEverBought;
        // Red packets: the harm toward the tiers, in attack-cost units (damage / DamagePerCost).
        public long RedPocketHarm;
        // Tasks: today's counts and the tasks taken.
        public DateTime TaskDay;
        public int TaskHits;
        public int TaskKills;
        public int TaskExchanges;
        public HashSet<int> TasksTaken = new HashSet<int>();
        public long Liveness;
    }

    public partial class GameLogic
    {
        public const int ErrExchange = 400101;
        public const int ErrRedDiamondNotEnough = 400102;
        public const int ErrStock = 400103;
        public const int ErrVip = 400104;
        public const int ErrSign = 400201;
        public const int ErrOnline = 400301;
        public const int ErrZhaoCai = 400401;
        public const int ErrCard = 400501;

        public const int GoodPig = 1001;
        public const int GoodZhaoCai = 1002;
        public const int GoodWeekCard = 1003;
        public const int GoodMonthCard = 1004;

        public const int ZhaoCaiSeconds = 4 * 3600;   // between two cat claims
        public const long ZhaoCaiGold = 5000;
        public const long ZhaoCaiCost = 50;           // cat points a claim takes
        public const int FullDaySeconds = 1800;       // online time that counts a full day

        // Offers: gold (item id 1) and props (item id 4, the prop tab) of Window_Exchange, and the
        // single cards (item ids 101, 102) Window_BuyItem looks up. Grant is what the bag or the
        // gold gets per exchange; a stock above 10 shows as unlimited.
        private static readonly (long Id, string Name, long ShowItem, long ShowNum, long Price, int Stock, int Vip, long Grant, long GrantNum)[] Offers =
        {
            (1, "1万金币", 1, 10000, 100, 99, 0, 1, 10000),
            (2, "3万金币", 1, 30000, 280, 99, 0, 1, 30000),
            (3, "10万金币", 1, 100000, 900, 5, 0, 1, 100000),
            (4, "30万金币", 1, 300000, 2600, 3, 1, 1, 300000),
            (5, "100万金币", 1, 1000000, 8500, 2, 3, 1, 1000000),
            (6, "500万金币", 1, 5000000, 40000, 1, 6, 1, 5000000),
            (101, "狂暴卡x5", 4, 5, 90, 99, 0, ItemFrenzy, 5),
            (102, "冰冻卡x5", 4, 5, 90, 99, 0, ItemFreeze, 5),
            (103, "圣剑x3", 4, 3, 120, 10, 0, ItemSword, 3),
            (104, "召唤令牌", 4, 1, 200, 3, 2, ItemSummonBoss, 1),
            (201, "狂暴卡", ItemFrenzy, 1, 20, 99, 0, ItemFrenzy, 1),
            (202, "冰冻卡", ItemFreeze, 1, 20, 99, 0, ItemFreeze, 1),
        };

        // Sign-in rewards of days 1..7 (item id, count): 1 gold, 2 red diamonds.
        private static readonly (long Item, long Num)[][] SignTable =
        {
            new[] { (1L, 1000L) }, new[] { (1L, 2000L) }, new[] { (2L, 50L) }, new[] { (1L, 3000L) },
            new[] { (1L, 4000L) }, new[] { (2L, 100L) }, new[] { (1L, 10000L), (2L, 200L), (ItemFrenzy, 2L) },
        };

        // Online tiers: type 1 by seconds online today (indexes 1..3, in order), type 2 by full
        // days (indexes 4..6).
        private static readonly (int Type, int Index, int Time, long Item, long Num)[] OnlineTable =
        {
            (1, 1, 60, 1, 500), (1, 2, 600, 2, 20), (1, 3, FullDaySeconds, ItemFrenzy, 1),
            (2, 4, 1, 1, 5000), (2, 5, 3, 2, 100), (2, 6, 7, ItemSummonBoss, 1),
        };

        private static readonly (int Type, long GoodId, long Gold, long DayGold, long DayItem, long DayItemNum, int Price, int FirstPrice, int Days)[] CardTable =
        {
            (1, GoodWeekCard, 60000, 10000, ItemFrenzy, 1, 30, 18, 7),
            (2, GoodMonthCard, 300000, 20000, ItemFreeze, 2, 98, 68, 30),
        };

        // Red packets: the harm each tier needs and its red-diamond range.
        private static readonly (long Condition, long Min, long Max)[] RedPocketTable =
        {
            (200, 500, 1500), (1000, 2000, 6000), (3000, 8000, 20000),
        };

        // Daily tasks: what they count, the target and the rewards (5 = liveness).
        private static readonly (int Id, string Name, int Target, (long Item, long Num)[] Rewards)[] TaskTable =
        {
            (1, "攻击怪物50次", 50, new[] { (1L, 2000L), (5L, 10L) }),
            (2, "击杀怪物10只", 10, new[] { (2L, 20L), (5L, 20L) }),
            (3, "完成每日签到", 1, new[] { (1L, 1000L), (5L, 10L) }),
            (4, "兑换一次道具或金币", 1, new[] { (ItemFrenzy, 1L), (5L, 10L) }),
        };

        private static readonly string[] Notices =
        {
            "欢迎来到游戏！每日签到、在线时长都有丰厚奖励哦~",
            "攻击怪物积攒红包进度，满足条件即可领取红钻红包！",
            "红钻可以在兑换商城兑换金币和道具。",
        };

        private readonly Queue<string> globalNews = new Queue<string>();
        private int noticeIndex;

        // The user's total charge, which the pay area knows (left 0 when it does not say).
        partial void LobbyTotalCharge(UserState user, ref int total);

        partial void OnLoggedInLobby(UserState user, List<IMessage> output)
        {
            DateTime now = DateTime.Now;
            if (user.LoginTime != default)
            {
                // The earlier session counts up to the last request seen in it.
                RollOnlineDay(user);
                user.OnlineBefore += (int)Math.Max(0, (user.LastSeen - SessionStart(user)).TotalSeconds);
            }
            user.LoginTime = user.LastSeen = now;
            if (user.Mails == null)
            {
                string time = now.ToString("yyyy-MM-dd HH:mm");
                user.Mails = new List<ProtoUserMail>
                {
                    new ProtoUserMail { MailId = 1, Type = 0, Title = "欢迎来到游戏", Description = "每日签到、在线奖励和红包等你来拿，祝你游戏愉快！", Time = time },
                    new ProtoUserMail { MailId = 2, Type = 0, Title = "系统维护公告", Description = "服务器将于每周一凌晨维护一小时，维护期间无法登录。", Time = time },
                    new ProtoUserMail { MailId = 3, Type = 1, Title = "来自好友的问候", Description = "一起来打怪吧！", Time = time },
                };
            }
            // The offers, which Window_BuyItem reads before any window asks for them.
            output.Add(ExchangeInfo(user));
        }

        partial void DispatchLobby(UserState user, IMessage message, List<IMessage> output, ref bool handled)
        {
            user.LastSeen = DateTime.Now;
            OnlineSeconds(user); // counts a full day as soon as it is reached
            string bag = BagText(user);
            handled = true;
            switch (message)
            {
                case Actor_ExchangeInfo _:
                    output.Add(ExchangeInfo(user));
                    break;
                case Actor_ExchangeItem m:
                    output.Add(Exchange(user, m));
                    break;
                case Actor_GetUserMail _:
                    output.Add(new Actor_GetUserMail { Mails = { user.Mails.Select(m => m.Clone()) } });
                    break;
                case Actor_GetSign _:
                    output.Add(SignInfo(user));
                    break;
                case Actor_GetSignReward m:
                    output.Add(SignReward(user, m));
                    break;
                case Actor_OnlineRewardData _:
                    output.Add(OnlineData(user));
                    break;
                case Actor_GetOnlineReward m:
                    output.Add(OnlineReward(user, m));
                    break;
                case Actor_GetUserZhaoCaiInfo _:
                    output.Add(ZhaoCaiInfo(user));
                    break;
                case Actor_GetZhaoCaiReward _:
                    output.Add(ZhaoCaiReward(user));
                    break;
                case Actor_GetUserCunQianBoxInfo _:
                    output.Add(PigInfo(user));
                    break;
                case Actor_GetUserCardInfo _:
                    output.Add(CardInfo(user));
                    break;
                case Actor_GetUserCardReward m:
                    output.Add(CardReward(user, m));
                    break;
                case Actor_GetRedPocketProgress _:
                    output.Add(RedPocketProgress(user));
                    break;
                case Actor_GetRedPocket m:
                    output.Add(RedPocket(user, m));
                    break;
                case Actor_GetUserTask _:
                    output.Add(Tasks(user));
                    break;
                case Actor_OnkeyGetTaskReward _:
                    output.Add(OnekeyTaskReward(user));
                    break;
                case Actor_GetUserRank _:
                    output.Add(Ranks());
                    break;
                default:
                    handled = false;
                    return;
            }
            if (BagText(user) != bag)
            {
                output.Add(BagInfo(user));
            }
        }

        private static string BagText(UserState user)
        {
            return string.Join(",", user.Bag.Select(i => i.ItemId + ":" + i.Num));
        }

        /// <summary>
        /// The battle's hook: each hit fills the red packets, the cat, the pig and the tasks.
        /// </summary>
        private void LobbyOnHit(UserState user, Actor_AttackMonster hit)
        {
            user.LastSeen = DateTime.Now;
            user.RedPocketHarm += hit.Damage / DamagePerCost;
            if (user.ZhaoCaiBought)
            {
                user.ZhaoCaiValue++;
            }
            user.PigGold = Math.Min(PigLimit(user), user.PigGold + hit.Damage / 20);
            RollTasks(user);
            user.TaskHits++;
            user.TaskKills += hit.IsDead ? 1 : 0;
        }

        /// <summary>
        /// What a paid good of the lobby gives (called by the pay area when an order is paid);
        /// false when the good is not one of the lobby's.
        /// </summary>
        public bool OnLobbyGoodPaid(UserState user, int goodId)
        {
            lock (gate)
            {
                DateTime today = DateTime.Today;
                switch (goodId)
                {
                    case GoodPig:
                        RollPig(user);
                        user.Gold += user.PigGold;
                        user.PigGold = 0;
                        user.PigBroken++;
                        return true;
                    case GoodZhaoCai:
                        user.ZhaoCaiBought = true;
                        return true;
                    case GoodWeekCard:
                    case GoodMonthCard:
                        var card = CardTable.First(c => c.GoodId == goodId);
                        bool week = goodId == GoodWeekCard;
                        DateTime until = week ? user.WeekCardUntil : user.MonthCardUntil;
                        until = (until >= today ? until : today.AddDays(-1)).AddDays(card.Days);
                        user.Gold += card.Gold;
                        if (week)
                        {
                            (user.WeekCardUntil, user.WeekCardEverBought) = (until, true);
                        }
                        else
                        {
                            (user.MonthCardUntil, user.MonthCardEverBought) = (until, true);
                        }
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The next global message: recent news first, else the notices in turn.
        /// </summary>
        public string NextGlobalMessage()
        {
            lock (gate)
            {
                return globalNews.Count > 0 ? globalNews.Dequeue() : Notices[noticeIndex++ % Notices.Length];
            }
        }

        // Adds a reward to the user: 1 gold, 2 red diamonds, 5 liveness, else the bag.
        private static void Give(UserState user, long itemId, long num)
        {
            switch (itemId)
            {
                case 1:
                    user.Gold += num;
                    break;
                case 2:
                    user.RedDiamond += num;
                    break;
                case 5:
                    user.Liveness += num;
                    break;
                default:
                    user.AddItem(itemId, num);
                    break;
            }
        }

        private static void RollExchange(UserState user)
        {
            if (user.ExchangeDay != DateTime.Today)
            {
                user.ExchangeDay = DateTime.Today;
                user.ExchangeTaken.Clear();
            }
        }

        private static Actor_ExchangeInfo ExchangeInfo(UserState user)
        {
            RollExchange(user);
            Actor_ExchangeInfo answer = new Actor_ExchangeInfo();
            foreach (var o in Offers)
            {
                answer.ExchangeInfos.Add(new ExchangeInfo
                {
                    ExchangeId = o.Id, ExchangeName = o.Name, ItemInfo = new ItemInfo { ItemId = o.ShowItem, Num = o.ShowNum },
                    Num = o.Price, Stock = o.Stock - user.ExchangeTaken.GetValueOrDefault(o.Id), VipLimit = o.Vip,
                });
            }
            return answer;
        }

        private static Actor_ExchangeItem Exchange(UserState user, Actor_ExchangeItem request)
        {
            RollExchange(user);
            var offer = Offers.FirstOrDefault(o => o.Id == request.ExchangeId);
            Actor_ExchangeItem answer = new Actor_ExchangeItem { ExchangeId = request.ExchangeId, ExchangeNum = request.ExchangeNum };
            int taken = user.ExchangeTaken.GetValueOrDefault(offer.Id);
            (int error, string refusal) = offer.Id == 0 ? (ErrExchange, "兑换项不存在")
                : request.ExchangeNum <= 0 ? (ErrExchange, "兑换数量错误")
                : user.VIP < offer.Vip ? (ErrVip, "VIP" + offer.Vip + "才能兑换")
                : taken + request.ExchangeNum > offer.Stock ? (ErrStock, "今日兑换次数已用完")
                : user.RedDiamond < offer.Price * request.ExchangeNum ? (ErrRedDiamondNotEnough, "红钻不足，无法兑换")
                : (0, null);
            if (refusal != null)
            {
                answer.Error = error;
                answer.Message = refusal;
                return answer;
            }
            user.RedDiamond -= offer.Price * request.ExchangeNum;
            user.ExchangeTaken[offer.Id] = taken + request.ExchangeNum;
            Give(user, offer.Grant, offer.GrantNum * request.ExchangeNum);
            RollTasks(user);
            user.TaskExchanges++;
            answer.ItemInfo = new ItemInfo { ItemId = offer.Grant, Num = offer.GrantNum * request.ExchangeNum };
            answer.Message = "兑换成功！";
            return answer;
        }

        // After day 7 the cycle starts again the next day.
        private static void RollSign(UserState user)
        {
            if (user.SignDays >= SignTable.Length && user.LastSignDay != DateTime.Today)
            {
                user.SignDays = 0;
            }
        }

        private static Actor_GetSign SignInfo(UserState user)
        {
            RollSign(user);
            Actor_GetSign answer = new Actor_GetSign { DayCount = user.SignDays, IsGet = user.LastSignDay == DateTime.Today };
            foreach (var day in SignTable)
            {
                answer.SignConfigs.Add(new SignConfig { ItemRewards = { day.Select(r => new ItemInfo { ItemId = r.Item, Num = r.Num }) } });
            }
            return answer;
        }

        /// <summary>
        /// Only today's day is given: the day after those signed, once a day.
        /// </summary>
        private static Actor_GetSignReward SignReward(UserState user, Actor_GetSignReward request)
        {
            RollSign(user);
            Actor_GetSignReward answer = new Actor_GetSignReward { Day = request.Day };
            if (user.LastSignDay == DateTime.Today)
            {
                answer.Error = ErrSign;
                answer.Message = "今日已签到，明天再来吧";
                return answer;
            }
            if (request.Day != user.SignDays + 1)
            {
                answer.Error = ErrSign;
                answer.Message = "今天只能领取第" + (user.SignDays + 1) + "天的签到奖励";
                return answer;
            }
            user.SignDays++;
            user.LastSignDay = DateTime.Today;
            foreach (var r in SignTable[request.Day - 1])
            {
                Give(user, r.Item, r.Num);
                answer.SignRewards.Add(new ItemInfo { ItemId = r.Item, Num = r.Num });
            }
            return answer;
        }

        private static void RollOnlineDay(UserState user)
        {
            if (user.OnlineDay != DateTime.Today)
            {
                user.OnlineDay = DateTime.Today;
                user.OnlineBefore = 0;
                user.OnlineTaken.RemoveWhere(t => t.Item1 == 1);
            }
        }

        private static DateTime SessionStart(UserState user)
        {
            return user.LoginTime < DateTime.Today ? DateTime.Today : user.LoginTime;
        }

        /// <summary>
        /// Seconds online today: earlier sessions plus this one since its log in; a day that
        /// reaches FullDaySeconds counts once toward the full days.
        /// </summary>
        public static int OnlineSeconds(UserState user)
        {
            RollOnlineDay(user);
            int seconds = user.OnlineBefore + (int)Math.Max(0, (DateTime.Now - SessionStart(user)).TotalSeconds);
            if (seconds >= FullDaySeconds && user.FullDayCounted != DateTime.Today)
            {
                user.FullDayCounted = DateTime.Today;
                user.FullOnlineDays++;
            }
            return seconds;
        }

        private static Actor_OnlineRewardData OnlineData(UserState user)
        {
            Actor_OnlineRewardData answer = new Actor_OnlineRewardData { TodayOnlineTime = OnlineSeconds(user), FullDayOnlineTimeCount = user.FullOnlineDays };
            foreach (var t in OnlineTable)
            {
                answer.RewardDatas.Add(new OnlineRewardItem
                {
                    Type = t.Type, Index = t.Index, Time = t.Time, IsGet = user.OnlineTaken.Contains((t.Type, t.Index)),
                    Rewards = { new ItemInfo { ItemId = t.Item, Num = t.Num } },
                });
            }
            return answer;
        }

        private static Actor_GetOnlineReward OnlineReward(UserState user, Actor_GetOnlineReward request)
        {
            int seconds = OnlineSeconds(user);
            var tier = OnlineTable.FirstOrDefault(t => t.Type == request.Type && t.Index == request.Index);
            Actor_GetOnlineReward answer = new Actor_GetOnlineReward { Type = request.Type, Index = request.Index };
            string refusal = tier.Index == 0 ? "奖励不存在"
                : user.OnlineTaken.Contains((tier.Type, tier.Index)) ? "奖励已领取"
                : tier.Type == 1 && seconds < tier.Time ? $"在线时长不足，还需{(tier.Time - seconds + 59) / 60}分钟"
                : tier.Type != 1 && user.FullOnlineDays < tier.Time ? $"累计在线满{FullDaySeconds / 60}分钟的天数不足{tier.Time}天"
                : null;
            if (refusal != null)
            {
                answer.Error = ErrOnline;
                answer.Message = refusal;
                return answer;
            }
            user.OnlineTaken.Add((tier.Type, tier.Index));
            Give(user, tier.Item, tier.Num);
            answer.Rewards.Add(new ItemInfo { ItemId = tier.Item, Num = tier.Num });
            return answer;
        }

        private static Actor_GetUserZhaoCaiInfo ZhaoCaiInfo(UserState user)
        {
            int left = (int)Math.Ceiling(Math.Max(0, (user.ZhaoCaiNext - DateTime.Now).TotalSeconds));
            return new Actor_GetUserZhaoCaiInfo
            {
                BuyState = user.ZhaoCaiBought, CanGet = user.ZhaoCaiBought && left == 0, GetSurplusTime = left, Gold = ZhaoCaiGold,
                ZhaoCaiValue = user.ZhaoCaiValue, CostZhaoCaiValue = ZhaoCaiCost,
            };
        }

        private static Actor_GetZhaoCaiReward ZhaoCaiReward(UserState user)
        {
            Actor_GetUserZhaoCaiInfo info = ZhaoCaiInfo(user);
            TimeSpan left = TimeSpan.FromSeconds(info.GetSurplusTime);
            string refusal = !info.BuyState ? "请先激活招财猫"
                : !info.CanGet ? $"招财猫还需{(int)left.TotalHours}时{left.Minutes}分{left.Seconds}秒才能领取"
                : user.ZhaoCaiValue < ZhaoCaiCost ? $"招财值不足，还需{ZhaoCaiCost - user.ZhaoCaiValue}点"
                : null;
            if (refusal != null)
            {
                return new Actor_GetZhaoCaiReward { Error = ErrZhaoCai, Message = refusal };
            }
            user.ZhaoCaiValue -= ZhaoCaiCost;
            user.ZhaoCaiNext = DateTime.Now.AddSeconds(ZhaoCaiSeconds);
            user.Gold += ZhaoCaiGold;
            return new Actor_GetZhaoCaiReward { Gold = ZhaoCaiGold };
        }

        private static long PigLimit(UserState user)
        {
            return 200000L * (user.VIP + 1);
        }

        private static void RollPig(UserState user)
        {
            if (user.PigDay != DateTime.Today)
            {
                user.PigDay = DateTime.Today;
                user.PigBroken = 0;
            }
        }

        private Actor_GetUserCunQianBoxInfo PigInfo(UserState user)
        {
            RollPig(user);
            int total = 0;
            LobbyTotalCharge(user, ref total);
            return new Actor_GetUserCunQianBoxInfo
            {
                Gold = user.PigGold, LimitGold = PigLimit(user), TotalCharge = total, GoodId = GoodPig,
                TodayCanBuyCount = Math.Max(0, 1 + user.VIP / 3 - user.PigBroken),
            };
        }

        private static Actor_GetUserCardInfo CardInfo(UserState user)
        {
            Actor_GetUserCardInfo answer = new Actor_GetUserCardInfo();
            foreach (var c in CardTable)
            {
                bool week = c.Type == 1;
                answer.Datas.Add(new CardData
                {
                    Type = c.Type, Gold = c.Gold, DayGold = c.DayGold, DayItems = { new ItemInfo { ItemId = c.DayItem, Num = c.DayItemNum } },
                    IsNewer = !(week ? user.WeekCardEverBought : user.MonthCardEverBought),
                    BuyState = (week ? user.WeekCardUntil : user.MonthCardUntil) >= DateTime.Today,
                    GetState = (week ? user.WeekCardTaken : user.MonthCardTaken) == DateTime.Today,
                    CustomPrice = c.Price, FirstPrice = c.FirstPrice, GoodId = c.GoodId,
                });
            }
            return answer;
        }

        private static Actor_GetUserCardReward CardReward(UserState user, Actor_GetUserCardReward request)
        {
            CardData card = CardInfo(user).Datas.FirstOrDefault(c => c.Type == request.Type);
            Actor_GetUserCardReward answer = new Actor_GetUserCardReward { Type = request.Type };
            string name = request.Type == 1 ? "周卡" : "月卡";
            string refusal = card == null ? "卡不存在" : !card.BuyState ? "请先购买" + name : card.GetState ? name + "今日已领取" : null;
            if (refusal != null)
            {
                answer.Error = ErrCard;
                answer.Message = refusal;
                return answer;
            }
            if (request.Type == 1)
            {
                user.WeekCardTaken = DateTime.Today;
            }
            else
            {
                user.MonthCardTaken = DateTime.Today;
            }
            user.Gold += card.DayGold;
            answer.Gold = card.DayGold;
            foreach (ItemInfo item in card.DayItems)
            {
                Give(user, item.ItemId, item.Num);
                answer.Items.Add(item.Clone());
            }
            return answer;
        }

        private static Actor_GetRedPocketProgress RedPocketProgress(UserState user)
        {
            Actor_GetRedPocketProgress answer = new Actor_GetRedPocketProgress { UserHarm = user.RedPocketHarm };
            foreach (var t in RedPocketTable)
            {
                answer.RedPocketConfig.Add(new RedPocketConfigData { RedPocketCodition = t.Condition, RedDiamondRewards = { t.Min, t.Max } });
            }
            return answer;
        }

        /// <summary>
        /// A tier whose condition the harm has reached pays red diamonds in its range and the
        /// progress starts again; otherwise the answer is the progress as it is (the message has
        /// no error fields).
        /// </summary>
        private IMessage RedPocket(UserState user, Actor_GetRedPocket request)
        {
            int tier = request.RedPocketProgress;
            if (tier < 1 || tier > RedPocketTable.Length || user.RedPocketHarm < RedPocketTable[tier - 1].Condition)
            {
                return RedPocketProgress(user);
            }
            var t = RedPocketTable[tier - 1];
            long amount = t.Min + random.NextInt64(t.Max - t.Min + 1);
            user.RedPocketHarm = 0;
            user.RedDiamond += amount;
            globalNews.Enqueue($"恭喜玩家{user.NickName}领取了{amount}红钻红包！");
            while (globalNews.Count > 10)
            {
                globalNews.Dequeue();
            }
            return new Actor_GetRedPocket { RedPocketProgress = tier, RedPocket = amount };
        }

        private static void RollTasks(UserState user)
        {
            if (user.TaskDay != DateTime.Today)
            {
                user.TaskDay = DateTime.Today;
                user.TaskHits = user.TaskKills = user.TaskExchanges = 0;
                user.TasksTaken.Clear();
            }
        }

        private static int TaskProgress(UserState user, int taskId)
        {
            return taskId switch
            {
                1 => user.TaskHits,
                2 => user.TaskKills,
                3 => user.LastSignDay == DateTime.Today ? 1 : 0,
                _ => user.TaskExchanges,
            };
        }

        private static Actor_GetUserTask Tasks(UserState user)
        {
            RollTasks(user);
            Actor_GetUserTask answer = new Actor_GetUserTask();
            foreach (var t in TaskTable)
            {
                answer.Tasks.Add(new TaskInfo
                {
                    TaskId = t.Id, Name = t.Name, Progress = Math.Min(t.Target, TaskProgress(user, t.Id)), Target = t.Target,
                    IsGet = user.TasksTaken.Contains(t.Id), Rewards = { t.Rewards.Select(r => new ItemInfo { ItemId = r.Item, Num = r.Num }) },
                });
            }
            return answer;
        }

        /// <summary>
        /// Claims every finished task not yet taken today; the rewards are summed per item.
        /// </summary>
        private static Actor_OnkeyGetTaskReward OnekeyTaskReward(UserState user)
        {
            RollTasks(user);
            Dictionary<long, long> sum = new Dictionary<long, long>();
            foreach (var t in TaskTable.Where(t => !user.TasksTaken.Contains(t.Id) && TaskProgress(user, t.Id) >= t.Target))
            {
                user.TasksTaken.Add(t.Id);
                foreach (var r in t.Rewards)
                {
                    Give(user, r.Item, r.Num);
                    sum[r.Item] = sum.GetValueOrDefault(r.Item) + r.Num;
                }
            }
            return new Actor_OnkeyGetTaskReward { Rewards = { sum.Select(p => new ItemInfo { ItemId = p.Key, Num = p.Value }) } };
        }

        /// <summary>
        /// The ranking: the users by gold, most first, at most 10.
        /// </summary>
        private Actor_GetUserRank Ranks()
        {
            Actor_GetUserRank answer = new Actor_GetUserRank();
            foreach (UserState u in users.OrderByDescending(other => other.Gold).Take(10))
            {
                answer.Ranks.Add(new RankInfo { Rank = answer.Ranks.Count + 1, NickName = u.NickName ?? "", Gold = u.Gold });
            }
            return answer;
        }
    }
}
