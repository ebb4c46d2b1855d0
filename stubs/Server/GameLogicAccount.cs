// Stand-in for the game's server: accounts and log in (account and password, tourist voucher,
// WeChat code and token).
using System.Linq;
using ETHotfix;

namespace Server
{
    public partial class GameLogic
    {
        private G2C_Login Login(Client client, C2G_Login request)
        {
            string token = request.Token ?? "";
            UserState user;
            string answerToken = "";
            switch (request.LoginType)
            {
                case 0:
                    if (string.IsNullOrEmpty(request.Account) || string.IsNullOrEmpty(request.Password))
                    {
                        return Refuse(ErrEmptyLogin, "账号或密码不能为空");
                    }
                    user = users.FirstOrDefault(u => u.Account == request.Account);
                    if (user == null)
                    {
                        user = NewUser(request.Account);
                        user.Account = request.Account;
                        user.Password = request.Password;
                    }
                    else if (user.Password != request.Password)
                    {
                        return Refuse(ErrWrongPassword, "密码错误");
                    }
                    break;
                case LoginType.Tourist:
                    if (token == "")
                    {
                        return Refuse(ErrEmptyLogin, "游客凭证不能为空");
                    }
                    user = users.FirstOrDefault(u => u.Voucher == token);
                    if (user == null)
                    {
                        user = NewUser(null);
                        user.NickName = "游客" + user.UserId;
                        user.Voucher = token;
                    }
                    answerToken = token;
                    break;
                case LoginType.WechatCode:
                    if (token == "")
                    {
                        return Refuse(ErrEmptyLogin, "微信授权码不能为空");
                    }
                    user = users.FirstOrDefault(u => u.WechatCode == token);
                    if (user == null)
                    {
                        user = NewUser(null);
                        user.NickName = "微信用户" + user.UserId;
                        user.WechatCode = token;
                        // A WeChat user has an avatar, which the pay platform's HTTP serves.
                        user.Icon = Pay.AvatarAddress;
                    }
                    // Each log in by code answers a new token; the old one stops working.
                    user.WechatToken = "wx" + random.NextInt64().ToString("x16");
                    answerToken = user.WechatToken;
                    break;
                case LoginType.WeChat:
                    user = token == "" ? null : users.FirstOrDefault(u => u.WechatToken == token);
                    if (user == null)
                    {
                        return Refuse(ErrBadToken, "登录已失效，请重新微信授权");
                    }
                    answerToken = token;
                    break;
                default:
                    return Refuse(ErrLoginType, "不支持的登录方式");
            }
            client.User = user;
            // The log in answer carries the totals, so nothing is pushed for earlier changes.
            user.GoldChanged = false;
            user.RedDiamondChanged = false;
            return new G2C_Login { User = user.ToUser(), Token = answerToken };
        }

        private static G2C_Login Refuse(int error, string message)
        {
            return new G2C_Login { Error = error, Message = message };
        }

        private UserState NewUser(string nickName)
        {
            UserState user = new UserState
            {
                UserId = ++lastUserId,
                NickName = nickName,
                Gold = settings.StartGold,
                RedDiamond = settings.StartRedDiamond,
            };
            InitBattle(user);
            users.Add(user);
            return user;
        }
    }
}
