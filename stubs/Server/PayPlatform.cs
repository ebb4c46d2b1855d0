// Stand-in for the pay platform, the billing service the game sells through: on loopback HTTP it
// answers ChargeComponent's product list (a POST whose md5 sign it checks) and each order's pay
// page, and the avatar image the game server gives WeChat users as Icon; the game server makes orders
// in it and asks whether they are paid. Orders stay unpaid: nothing but a test's own call to MarkPaid
// pays one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Web;
using ETHotfix;

namespace Server
{
    public class PayOrder
    {
        public string OrderId;
        public long UserId;
        public int GoodId;
        public string PayType;
        public bool Paid;
    }

    public class PayPlatform
    {
        // The products; the name's tag groups them ([商城] shop, [日礼包] daily, [周礼包] weekly,
        // [首充] first charge). 1001..1004 are the pig, cat, week card and month card of the welfare
        // window, whose gold the lobby's logic gives; the cat is the shop's 1-yuan product.
        // expand: [item id, count] pairs.
        public static readonly List<ChargeModel.Charge> Products = new List<ChargeModel.Charge>
        {
            Product(1001, "[存钱罐]存钱罐", 6, 0, null, "砸开存钱罐，领取存下的金币"),
            Product(1002, "[商城]招财猫", 1, 0, null, "激活招财猫"),
            Product(1003, "[周卡]周卡", 30, 0, null, "7天每日领取金币和道具"),
            Product(1004, "[月卡]月卡", 98, 0, null, "30天每日领取金币和道具"),
            Product(2001, "[首充]首充礼包", 6, 60000, null, "首次充值，额外领取首充奖励"),
            Product(2101, "[商城]6万金币", 6, 60000, null, "6万金币"),
            Product(2102, "[商城]33万金币", 30, 330000, null, "33万金币"),
            Product(2103, "[商城]118万金币", 98, 1180000, null, "118万金币"),
            Product(2201, "[日礼包]每日礼包", 3, 50000, "[[101,2],[102,2],[103,1]]", "每日限购一次"),
            Product(2202, "[日礼包]每日豪华礼包", 12, 200000, "[[101,5],[102,5],[103,2]]", "每日限购一次"),
            Product(2301, "[周礼包]每周礼包", 18, 300000, "[[101,10],[102,10],[103,5]]", "每周限购一次"),
            Product(2302, "[周礼包]每周豪华礼包", 45, 800000, "[[101,20],[102,20],[103,10]]", "每周限购一次"),
        };

        // A 16x16 one-colour PNG.
        private static readonly byte[] Avatar = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAIAAACQkWg2AAAAFklEQVR42mOw6b1CEmIY1TCqYfhqAAD4CZ0QYvrQpgAAAABJRU5ErkJggg==");

        private static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly ServerSettings settings;
        private readonly object gate = new object();
        private readonly Dictionary<string, PayOrder> orders = new Dictionary<string, PayOrder>();
        private HttpListener listener;
        private int port;
        private long lastOrder;

        public PayPlatform(ServerSettings settings)
        {
            this.settings = settings;
            SignKey = settings.PaySignKey;
        }

        public string GameId => settings.PayGameId;

        /// <summary>
        /// The key the list request's sign is made with (the client's own copy must match).
        /// </summary>
        public string SignKey { get; set; }

        public string ListAddress => Base + "list";
        public string OrderAddress => Base + "order";
        public string AvatarAddress => Base + "avatar.png";
        private string Base => $"http://{IPAddress.Loopback}:{port}/";

        /// <summary>
        /// Listens on the settings' PayPort (0 = a free port, kept for a later restart); returns it.
        /// </summary>
        public int Start()
        {
            if (port == 0)
            {
                port = settings.PayPort;
            }
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            HttpListener current = new HttpListener();
            current.Prefixes.Add(Base);
            current.Start();
            listener = current;
            new Thread(() => Serve(current)) { IsBackground = true, Name = "pay platform" }.Start();
            return port;
        }

        public void Stop()
        {
            listener?.Close();
            listener = null;
        }

        public static ChargeModel.Charge FindProduct(int goodId)
        {
            return Products.FirstOrDefault(p => p.Id == goodId);
        }

        public PayOrder NewOrder(long userId, int goodId, string payType)
        {
            lock (gate)
            {
                PayOrder order = new PayOrder
                {
                    OrderId = $"{DateTime.Now:yyyyMMddHHmmss}{++lastOrder:D6}", UserId = userId, GoodId = goodId, PayType = payType,
                };
                orders.Add(order.OrderId, order);
                return order;
            }
        }

        public string PayUrl(string orderId)
        {
            return OrderAddress + "?id=" + Uri.EscapeDataString(orderId);
        }

        public PayOrder FindOrder(string orderId)
        {
            lock (gate)
            {
                orders.TryGetValue(orderId ?? "", out PayOrder order);
                return order;
            }
        }

        public bool IsPaid(string orderId)
        {
            lock (gate)
            {
                return orders.TryGetValue(orderId ?? "", out PayOrder order) && order.Paid;
            }
        }

        /// <summary>
        /// Pays an order, as the buyer finishing the pay page would. Only tests call this.
        /// </summary>
        public void MarkPaid(string orderId)
        {
            lock (gate)
            {
                orders[orderId].Paid = true;
            }
        }

        /// <summary>
        /// The list request's sign: md5 of channelId, ts, gameId and key, in that order, lowercase hex.
        /// </summary>
        public static string Sign(string channelId, string ts, string gameId, string key)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes($"channelId={channelId}&ts={ts}&gameId={gameId}&key={key}"));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        private static ChargeModel.Charge Product(int id, string name, double price, int gold, string expand, string desc)
        {
            return new ChargeModel.Charge { Id = id, name = name, price = price, gold = gold, expand = expand, productDesc = desc, remark = "" };
        }

        private void Serve(HttpListener current)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e) when (e is IOException || e is HttpListenerException || e is ObjectDisposedException)
                {
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.Trim('/');
            if (path == "list" && request.HttpMethod == "POST")
            {
                string body;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                var form = HttpUtility.ParseQueryString(body);
                string sign = Sign(form["channelId"], form["ts"], form["gameId"], SignKey);
                if (form["gameId"] != GameId || !string.Equals(form["sign"], sign, StringComparison.OrdinalIgnoreCase))
                {
                    Reply(context, 403, "application/json", JsonSerializer.Serialize(new ChargeModel { code = 0, msg = "签名错误" }, json));
                    return;
                }
                Reply(context, 200, "application/json", JsonSerializer.Serialize(new ChargeModel { code = 1, data = Products }, json));
                return;
            }
            if (path == "avatar.png")
            {
                Reply(context, 200, "image/png", Avatar);
                return;
            }
            PayOrder order = path == "order" ? FindOrder(request.QueryString["id"]) : null;
            if (order == null)
            {
                Reply(context, 404, "text/plain", "not found");
                return;
            }
            ChargeModel.Charge product = FindProduct(order.GoodId);
            Reply(context, 200, "text/html", $"<html><body><h1>订单 {order.OrderId}</h1><p>{product.name} {product.price}元 "
                + $"({order.PayType})</p><p>{(IsPaid(order.OrderId) ? "已支付" : "待支付")}</p></body></html>");
        }

        private static void Reply(HttpListenerContext context, int status, string type, string text)
        {
            Reply(context, status, type + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        private static void Reply(HttpListenerContext context, int status, string type, byte[] bytes)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
