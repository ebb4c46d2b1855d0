// Stand-in for the game's server: the users held in memory and the dispatch of each message to
// its answer. The areas are in GameLogicAccount.cs (log in, user info) and GameLogicBattle.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using ETHotfix;

namespace Server
{
    /// <summary>
    /// One user's state. Gold and RedDiamond remember that they changed, so the server pushes
    /// the new totals after the request that changed them.
    /// </summary>
    public partial class UserState
    {
        private long gold;
        private long redDiamond;

        public long UserId;
        public string Account;
        public string Password;
        public string Voucher;
        public string WechatCode;
        public string WechatToken;
        public string NickName;
        public int VIP;
        public string Icon = "";
        public DateTime CreatedDay = DateTime.Today;

        public bool GoldChanged;
        public bool RedDiamondChanged;

        public long Gold
        {
            get { return gold; }
            set { GoldChanged |= gold != value; gold = value; }
        }

        public long RedDiamond
        {
            get { return redDiamond; }
            set { RedDiamondChanged |= redDiamond != value; redDiamond = value; }
        }

        // Bag, heroes and cannon multiples, in the order the client is given them.
        public List<ItemInfo> Bag = new List<ItemInfo>();
        public List<BatteryInfo> Batteries = new List<BatteryInfo>();
        public List<CannonMultipleInfo> Cannons = new List<CannonMultipleInfo>();

        // Battle: the map of the match (0 = none), the one monster being fought and its HP left.
        public int MapId;
        public Monster Monster;
        public long MonsterHpLeft;
        public long LastMonsterId;
        public DateTime BossDeadline;
        public int BossProgress; // kills toward the boss, 0..KillsForBoss
        public DateTime ReliefDay;
        public int ReliefCount;

        public long ItemNum(long itemId)
        {
            ItemInfo item = Bag.FirstOrDefault(i => i.ItemId == itemId);
            return item == null ? 0 : item.Num;
        }

        public void AddItem(long itemId, long num)
        {
            ItemInfo item = Bag.FirstOrDefault(i => i.ItemId == itemId);
            if (item == null)
            {
                item = new ItemInfo { ItemId = itemId };
                Bag.Add(item);
            }
            item.Num += num;
            if (item.Num <= 0)
            {
                Bag.Remove(item);
            }
        }

        public User ToUser()
        {
            return new User
            {
                UserId = UserId, Gold = Gold, RedDiamond = RedDiamond, VIP = VIP, NickName = NickName ?? "",
                Icon = Icon ?? "", IsTodayUser = CreatedDay == DateTime.Today,
            };
        }
    }

    public partial class GameLogic
    {
        public const int ErrNotLoggedIn = 200001;
        public const int ErrEmptyLogin = 200101;
        public const int ErrWrongPassword = 200102;
        public const int ErrBadToken = 200103;
        public const int ErrLoginType = 200104;
        public const int ErrGoldNotEnough = 300101;
        public const int ErrNoMonster = 300102; // the client answers it with Actor_ManualRefreshMonster
        public const int ErrItemNotEnough = 300103;
        public const int ErrBattery = 300104;
        public const int ErrCannon = 300105;
        public const int ErrMap = 300106;
        public const int ErrBoss = 300107;

        /// <summary>
        /// The logic's view of one connection: the user logged in on it, if any.
        /// </summary>
        public class Client
        {
            public readonly int Id;
            public UserState User;

            public Client(int id)
            {
                Id = id;
            }
        }

        private readonly object gate = new object();
        private readonly ServerSettings settings;
        private readonly Random random;
        private readonly List<UserState> users = new List<UserState>();
        private long lastUserId = 10000;
        private long lastMonsterId;

        public GameLogic(ServerSettings settings)
        {
            this.settings = settings;
            random = new Random(settings.Seed);
        }

        public UserState FindUser(string account)
        {
            lock (gate)
            {
                return users.FirstOrDefault(u => u.Account == account);
            }
        }

        /// <summary>
        /// Handles one message from a client and returns what to send back, in order: the answer
        /// first (with the request's RpcId), then the pushes.
        /// </summary>
        public List<IMessage> Handle(Client client, IMessage message)
        {
            lock (gate)
            {
                List<IMessage> output = new List<IMessage>();
                Dispatch(client, message, output);
                if (message is IRequest request && output.Count > 0 && output[0] is IResponse response)
                {
                    response.RpcId = request.RpcId;
                }
                UserState user = client.User;
                if (user != null && user.GoldChanged)
                {
                    user.GoldChanged = false;
                    output.Add(new Actor_UpdateUserGold { AllGold = user.Gold });
                }
                if (user != null && user.RedDiamondChanged)
                {
                    user.RedDiamondChanged = false;
                    output.Add(new Actor_UpdateUserRedDiamond { AllRedDiamond = user.RedDiamond });
                }
                return output;
            }
        }

        private void Dispatch(Client client, IMessage message, List<IMessage> output)
        {
            switch (message)
            {
                case C2G_Heartbeat _:
                    return;
                case C2G_Login login:
                    output.Add(Login(client, login));
                    if (((G2C_Login)output[0]).Error == 0)
                    {
                        OnLoggedInLobby(client.User, output);
                        OnLoggedInPay(client.User, output);
                    }
                    return;
            }
            UserState user = client.User;
            if (user == null)
            {
                // Requests are refused; anything else from a connection with no user is dropped.
                if (message is IRequest && ResponseOf(message) is IResponse refusal)
                {
                    refusal.Error = ErrNotLoggedIn;
                    refusal.Message = "请先登录";
                    output.Add(refusal);
                }
                return;
            }
            switch (message)
            {
                case A1001_GetUserInfo_C2G _:
                    output.Add(new A1001_GetUserInfo_G2C { User = user.ToUser() });
                    break;
                case C2G_GetLobbyMapInfo _:
                    output.Add(GetLobbyMapInfo());
                    break;
                case C2G_StartMatch m:
                    StartMatch(user, m, output);
                    break;
                case Actor_AttackMonster _:
                    Attack(user, output);
                    break;
                case Actor_NewMonster _:
                    RefreshMonster(user, false, output);
                    break;
                case Actor_ManualRefreshMonster _:
                    RefreshMonster(user, true, output);
                    break;
                case Actor_UseItem m:
                    UseItem(user, m, output);
                    break;
                case Actor_AttackBossMonster _:
                    AttackBossMonster(user, output);
                    break;
                case Actor_BagInfo _:
                    output.Add(BagInfo(user));
                    break;
                case Actor_BatteryEquip m:
                    output.Add(BatteryEquip(user, m));
                    break;
                case Actor_BatteryUnLock m:
                    output.Add(BatteryUnLock(user, m));
                    break;
                case Actor_CannonMultipleEquip m:
                    output.Add(CannonMultipleEquip(user, m));
                    break;
                default:
                    bool handled = false;
                    DispatchLobby(user, message, output, ref handled);
                    DispatchPay(user, message, output, ref handled);
                    break;
            }
        }

        // The lobby windows' answers (GameLogicLobby.cs) and the pay ones (GameLogicPay.cs).
        partial void OnLoggedInLobby(UserState user, List<IMessage> output);
        partial void OnLoggedInPay(UserState user, List<IMessage> output);
        partial void DispatchLobby(UserState user, IMessage message, List<IMessage> output, ref bool handled);
        partial void DispatchPay(UserState user, IMessage message, List<IMessage> output, ref bool handled);

        /// <summary>
        /// A new response of a request's type by name (C2G_X -> G2C_X, X_C2G -> X_G2C), or null.
        /// </summary>
        private static IMessage ResponseOf(IMessage request)
        {
            string name = request.GetType().Name;
            name = name.StartsWith("C2G_") ? "G2C_" + name.Substring(4) : name.Replace("_C2G", "_G2C");
            Type type = request.GetType().Assembly.GetType(request.GetType().Namespace + "." + name);
            return type == null ? null : (IMessage)Activator.CreateInstance(type);
        }
    }
}
