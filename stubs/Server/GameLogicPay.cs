// Stand-in for the game's server: paying. The server config (pay platform addresses, VIP tiers),
// the user's charge record, first charge, and orders made in the pay platform stand-in, whose gold
// is credited once when a query finds the order paid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using ETHotfix;

namespace Server
{
    public partial class UserState
    {
        public int TotalCharge; // yuan
        public List<int> DayBuyChargeGoods = new List<int>();
        public List<int> WeekBuyChargeGoods = new List<int>();
        public DateTime DayBuyDay;
        public DateTime WeekBuyMonday;
        public HashSet<string> CreditedOrders = new HashSet<string>();
        public bool FirstChargeRewardGot;
    }

    public partial class GameLogic
    {
        public const int ErrNoProduct = 500101;
        public const int ErrPayType = 500102;
        public const int ErrGiftBought = 500103;
        public const int ErrNoOrder = 500104;
        public const long FirstChargeRewardGold = 50000;

        // VIP tiers by total charge in yuan: the level is the last tier priced strictly below it.
        public static readonly VipData[] VipTiers =
        {
            new VipData { Level = 1, Price = 0 }, new VipData { Level = 2, Price = 30 }, new VipData { Level = 3, Price = 100 },
            new VipData { Level = 4, Price = 300 }, new VipData { Level = 5, Price = 600 }, new VipData { Level = 6, Price = 1000 },
            new VipData { Level = 7, Price = 2000 }, new VipData { Level = 8, Price = 5000 }, new VipData { Level = 9, Price = 10000 },
        };

        private PayPlatform pay;

        public PayPlatform Pay
        {
            get
            {
                lock (gate)
                {
                    return pay ??= new PayPlatform(settings);
                }
            }
        }

        public static int VipLevel(int totalCharge)
        {
            int level = 0;
            foreach (VipData tier in VipTiers)
            {
                if (totalCharge <= tier.Price)
                {
                    break;
                }
                level = tier.Level;
            }
            return level;
        }

        partial void LobbyTotalCharge(UserState user, ref int total)
        {
            total = user.TotalCharge;
        }

        partial void OnLoggedInPay(UserState user, List<IMessage> output)
        {
            Actor_GetServerConfig config = new Actor_GetServerConfig
            {
                GameId = Pay.GameId, ListAddress = Pay.ListAddress, OrderAddress = Pay.OrderAddress,
            };
            config.VipInfo.AddRange(VipTiers.Select(t => t.Clone()));
            config.MonsterInfos.AddRange(MonsterKinds.Select(k => new MonsterConfigData()));
            output.Add(config);
            output.Add(ChargeDetails(user));
        }

        partial void DispatchPay(UserState user, IMessage message, List<IMessage> output, ref bool handled)
        {
            if (handled)
            {
                return;
            }
            switch (message)
            {
                case Actor_GetUserChargeDetails _:
                    output.Add(ChargeDetails(user));
                    break;
                case Actor_GetUserFirstCharge _:
                    // Answered only when there is something to show: charged and unclaimed, or claimed.
                    if (user.FirstChargeRewardGot)
                    {
                        output.Add(new Actor_GetUserFirstChargeReward());
                    }
                    else if (user.TotalCharge > 0)
                    {
                        output.Add(new Actor_GetUserFirstCharge());
                    }
                    break;
                case Actor_GetUserFirstChargeReward _:
                    // A claim before any charge gets no answer; the reward is paid once.
                    if (user.TotalCharge > 0)
                    {
                        if (!user.FirstChargeRewardGot)
                        {
                            user.FirstChargeRewardGot = true;
                            user.Gold += FirstChargeRewardGold;
                        }
                        output.Add(new Actor_GetUserFirstChargeReward());
                    }
                    break;
                case Actor_PayNewOrder m:
                    output.Add(PayNewOrder(user, m));
                    break;
                case Actor_QueryChargeOrder m:
                    output.Add(QueryChargeOrder(user, m));
                    break;
                default:
                    return;
            }
            handled = true;
        }

        private static Actor_GetUserChargeDetails ChargeDetails(UserState user)
        {
            RollChargeDays(user);
            Actor_GetUserChargeDetails details = new Actor_GetUserChargeDetails { TotalCharge = user.TotalCharge };
            details.DayBuyChargeGoods.AddRange(user.DayBuyChargeGoods);
            details.WeekBuyChargeGoods.AddRange(user.WeekBuyChargeGoods);
            return details;
        }

        // The daily gifts bought start again each day, the weekly ones each Monday.
        private static void RollChargeDays(UserState user)
        {
            DateTime today = DateTime.Today;
            DateTime monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            if (user.DayBuyDay != today)
            {
                user.DayBuyDay = today;
                user.DayBuyChargeGoods.Clear();
            }
            if (user.WeekBuyMonday != monday)
            {
                user.WeekBuyMonday = monday;
                user.WeekBuyChargeGoods.Clear();
            }
        }

        private Actor_PayNewOrder PayNewOrder(UserState user, Actor_PayNewOrder request)
        {
            Actor_PayNewOrder answer = new Actor_PayNewOrder { GoodId = request.GoodId, PayType = request.PayType };
            ChargeModel.Charge product = PayPlatform.FindProduct(request.GoodId);
            RollChargeDays(user);
            if (product == null)
            {
                (answer.Error, answer.Message) = (ErrNoProduct, "商品不存在");
            }
            else if (request.PayType != "H5Alipay" && request.PayType != "H5Wechat")
            {
                (answer.Error, answer.Message) = (ErrPayType, "不支持的支付方式");
            }
            else if (product.name.Contains("[日礼包]") && user.DayBuyChargeGoods.Contains(product.Id)
                || product.name.Contains("[周礼包]") && user.WeekBuyChargeGoods.Contains(product.Id))
            {
                (answer.Error, answer.Message) = (ErrGiftBought, "该礼包已购买");
            }
            else
            {
                PayOrder order = Pay.NewOrder(user.UserId, product.Id, request.PayType);
                answer.OrderId = order.OrderId;
                answer.PayUrl = Pay.PayUrl(order.OrderId);
            }
            return answer;
        }

        private Actor_QueryChargeOrder QueryChargeOrder(UserState user, Actor_QueryChargeOrder request)
        {
            Actor_QueryChargeOrder answer = new Actor_QueryChargeOrder { OrderId = request.OrderId };
            PayOrder order = Pay.FindOrder(request.OrderId);
            if (order == null || order.UserId != user.UserId)
            {
                (answer.Error, answer.Message) = (ErrNoOrder, "订单不存在");
                return answer;
            }
            answer.Result = Pay.IsPaid(order.OrderId);
            if (answer.Result && user.CreditedOrders.Add(order.OrderId))
            {
                answer.Gold = Credit(user, PayPlatform.FindProduct(order.GoodId));
            }
            return answer;
        }

        // A paid product: its gold and items (the pig, cat and cards by GameLogicLobby.cs), the
        // charge total and VIP level, the gift limits. Returns the gold it gave.
        private long Credit(UserState user, ChargeModel.Charge product)
        {
            long goldBefore = user.Gold;
            user.Gold += product.gold;
            OnLobbyGoodPaid(user, product.Id);
            if (!string.IsNullOrEmpty(product.expand))
            {
                foreach (List<long> pair in JsonSerializer.Deserialize<List<List<long>>>(product.expand).Where(p => p.Count == 2))
                {
                    user.AddItem(pair[0], pair[1]);
                }
            }
            user.TotalCharge += (int)Math.Round(product.price);
            user.VIP = VipLevel(user.TotalCharge);
            RollChargeDays(user);
            if (product.name.Contains("[日礼包]"))
            {
                user.DayBuyChargeGoods.Add(product.Id);
            }
            if (product.name.Contains("[周礼包]"))
            {
                user.WeekBuyChargeGoods.Add(product.Id);
            }
            return user.Gold - goldBefore;
        }
    }
}
