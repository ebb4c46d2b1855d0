/*
 * Lets the player buy a charge product. A ShowChargeInfo or ShowDiscountChargeInfo message fills
 * Data and the labels, and the buy button sends Actor_PayNewOrder with the chosen pay type. A
 * successful order is saved in PlayerPrefs under a per-user key, and then its pay URL is opened.
 * On return from the background, the saved id drives a coroutine that queries the order once a
 * second, at most five times, while OnQueryChargeOrder sets the two flags the coroutine reads to
 * choose between a failure tip and a user data refresh.
 */
using BDFramework.Mgr;
using BDFramework.UFlux;
using BDFramework.UI;
using BDFramework.DataListener;
using ETModel;
using UnityEngine;
using UnityEngine.UI;

namespace ETHotfix
{
    [UI((int) WinEnum.Win_Pay, "Windows/UFlux/Pay/Window_Pay")]
    public class Window_Pay : AWindow
    {
        [TransformPath("Head/btnClose")] private Button CloseBtn;

        [TransformPath("Body/ProductName")] private Text ProductTitle;
        [TransformPath("Body/RMB")] private Text ProductPrice;
        [TransformPath("Body/ProductGood")] private Text ProductInfo;

        [TransformPath("Body/PayList/1")] private Toggle AlipayH5Toggle;
        [TransformPath("Body/PayList/2")] private Toggle AlipayToggle;
        [TransformPath("Body/PayList/3")] private Toggle WechatToggle;

        [TransformPath("Footer/BuyBtn")] private Button BuyButton;

        /// <summary>
        /// Loading overlay shown while an order is created and confirmed. It is hidden on order
        /// failure, on failed confirmation and on Open.
        /// </summary>
        [TransformPath("PayLoad")]
        private Transform PayLoadTrans;

        /// <summary>
        /// Product record being bought. It is null until a show message arrives, and the buy button
        /// refuses to send while it is null.
        /// </summary>
        private ChargeModel.Charge Data;


        public Window_Pay(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            //关闭按键
            CloseBtn.onClick.AddListener((() =>
            {
                Close();
            }));

            //添加支付回掉
            DataListenerTools.AddListener<Actor_PayNewOrder>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.PayNewOrder, (p =>
                {
                    // Only a successful order saves its id and leaves the loading overlay up,
                    // because confirmation happens later, after the player returns from the
                    // external pay page.
                    if (p.Error == ErrorCode.ERR_Success)
                    {
                        //请求支付
                        try
                        {
                            // Exceptions from this Java call are swallowed, so a failure there
                            // cannot stop the order id from being saved or the pay URL from
                            // opening.
                            LoginHelper.CallJavaFunc("setPayEventRequest", p.OrderId, Data.name,
                                "alipay", "CNY", Data.price.ToString(), Data.gold.ToString());
                        }
                        catch (System.Exception)
                        {
                        }
                        // The key includes the user id, so each account keeps its own pending
                        // order; OnExitBackGroundHotFix looks for exactly this key.
                        PlayerPrefs.SetString("LastChargeOrderId_" + UserComponent.Instance.User.UserId, p.OrderId);
                        Application.OpenURL(p.PayUrl);
                        return;
                    }
                    PayLoadTrans.gameObject.SetActive(false);
                    FlyingComponent.Instance.ShowTips(p.Message);
                }));


            //购买按键
            BuyButton.onClick.AddListener((() =>
            {
                if (Data == null)
                {
                    FlyingComponent.Instance.ShowTips("数据错误！");
                    return;
                }

                // The toggles are checked in order and the first one that is on wins; if none is
                // on, the click does nothing. The first two both request "H5Alipay", and the third
                // requests "H5Wechat".
                if (AlipayH5Toggle.isOn)
                {
                    PayLoadTrans.gameObject.SetActive(true);
                    var packet = new Actor_PayNewOrder();
                    packet.GoodId = Data.Id;
                    packet.PayType = "H5Alipay";
                    SessionComponent.Instance.Session.Send(packet);
                }
                else if (AlipayToggle.isOn)
                {
                    PayLoadTrans.gameObject.SetActive(true);
                    //发送支付命令
                    var packet = new Actor_PayNewOrder();
                    packet.GoodId = Data.Id;
                    packet.PayType = "H5Alipay";
                    SessionComponent.Instance.Session.Send(packet);
                }
                else if (WechatToggle.isOn)
                {
                    PayLoadTrans.gameObject.SetActive(true);
                    var packet = new Actor_PayNewOrder();
                    packet.GoodId = Data.Id;
                    packet.PayType = "H5Wechat";
                    SessionComponent.Instance.Session.Send(packet);
                }
            }));

            // SDK background events drive the offline timeout and the order recheck below.
            Single<SdkMgr>.Ins.GameSdkMgr.OnEnterBackGround += OnEnterBackGroundHotFix;
            Single<SdkMgr>.Ins.GameSdkMgr.OnExitBackGround += OnExitBackGroundHotFix;
            Single<SdkMgr>.Ins.GameSdkMgr.OnAliPayCallback += OnAliPayCallbackHotFix;

            DataListenerTools.AddListener<Actor_QueryChargeOrder>(
                DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.QueryChargeOrder, OnQueryChargeOrder);
        }

        private void OnAliPayCallbackHotFix(string obj)
        {
            Debug.Log("收到支付宝支付回调");
        }

        private void OnQueryChargeOrder(Actor_QueryChargeOrder obj)
        {
            if (obj.Error == ErrorCode.ERR_Success)
            {
                // An answer with Error success but Result false changes neither flag, so the
                // polling coroutine keeps querying until its five tries run out.
                if (obj.Result)
                {
                    PlayerPrefs.DeleteKey("LastChargeOrderId_" + UserComponent.Instance.User.UserId);
                    IsInGetChargeState = false;
                    LastChargeState = true;

                    // A positive Gold value is appended to the success tip; zero or less shows the
                    // plain success tip.
                    if (obj.Gold > 0)
                    {
                        FlyingComponent.Instance.ShowTips("充值成功！获得" + obj.Gold + "金币");
                    }
                    else
                    {
                        FlyingComponent.Instance.ShowTips("充值成功！");
                    }

                    var havaEventStr = "";
                    if (UserComponent.Instance.User.IsTodayUser)
                    {
                        havaEventStr = "new";
                    }
                    else
                    {
                        havaEventStr = "unnew";
                    }

                    // Reports the confirmed order using the price from Data, the product currently
                    // shown, rather than a price from the query answer.
                    LoginHelper.CallJavaFunc("setPayEventSuccess", obj.OrderId,
                        "alipay", "CNY", Data.price.ToString(), havaEventStr);
                    //RMB,arpu，arppu值，总收入数据提交,是否新增用户数据提交
                    SessionComponent.Instance.Session.Send(new Actor_GetUserChargeDetails());
                    //是否触发首充奖励
                    SessionComponent.Instance.Session.Send(new Actor_GetUserFirstCharge());
                    //发送招财数据
                    SessionComponent.Instance.Session.Send(new Actor_GetUserZhaoCaiInfo());
                    //发送存钱罐数据
                    SessionComponent.Instance.Session.Send(new Actor_GetUserCunQianBoxInfo());
                    //发送高倍卡数据
                    SessionComponent.Instance.Session.Send(new Actor_GetUserCardInfo());
                }
            }
            else
            {
                // Any error answer stops polling and marks the charge as not confirmed.
                IsInGetChargeState = false;
                LastChargeState = false;
            }
        }

        private void OnExitBackGroundHotFix()
        {
            // Worked example: returning 45 seconds after the background event, or with a disposed
            // session, closes this window and shows the offline popup instead of checking the
            // order. At 30 seconds with a live session, the order check runs. If the enter event
            // never fired, EnterBackGroundTime is DateTime.MinValue and the first branch is taken.
            if ((System.DateTime.Now - EnterBackGroundTime).TotalSeconds >= 40 ||
                SessionComponent.Instance.Session.IsDisposed)
            {
                Debug.Log("已掉线，弹窗");
                Close();
                ManagerBase<UIManager, UIAttribute>.Inst.ShowWindow(WinEnum.Win_Popout, true, UILayer.Top);
                UIMessageData data = new UIMessageData(WinMsg.OffLineInfo, "");
                ManagerBase<UIManager, UIAttribute>.Inst.SendMessage(WinEnum.Win_Popout, data);
                return;
            }

            if (PlayerPrefs.HasKey("LastChargeOrderId_" + UserComponent.Instance.User.UserId))
            {
                var chargeOrderId = PlayerPrefs.GetString("LastChargeOrderId_" + UserComponent.Instance.User.UserId);
                // Sets the polling flag to true and the result to false before starting, so the
                // coroutine runs until an answer clears the flag.
                IsInGetChargeState = true;
                LastChargeState = false;
                IEnumeratorTool.StartCoroutine(QueryChargeOrderIEnumerator(chargeOrderId));
            }
        }

        /// <summary>
        /// Shared between OnQueryChargeOrder and the polling coroutine. The first flag means
        /// polling should continue, and the second records whether an answer confirmed payment.
        /// </summary>
        bool IsInGetChargeState;
        bool LastChargeState;

        private System.Collections.IEnumerator QueryChargeOrderIEnumerator(string orderid)
        {
            //订单重试5次
            int count = 0;
            // The flag is read after each one-second wait, so an answer that arrives during the
            // wait ends the loop at the next check. At most five queries go out, over about five
            // seconds.
            while (IsInGetChargeState && count < 5)
            {
                //查询订单
                var packet = new Actor_QueryChargeOrder();
                packet.OrderId = orderid;
                SessionComponent.Instance.Session.Send(packet);

                yield return new UnityEngine.WaitForSeconds(1);
                count++;
            }

            // A series starts as not paid, so five queries with no paid answer end as unpaid.
            if (!LastChargeState)
            {
                FlyingComponent.Instance.ShowTips("充值数据获取失败或已被取消");
                PayLoadTrans.gameObject.SetActive(false);
            }
            else
            {
                // Registers and then sets ReGetUserInfo on the custom listener service with an
                // empty payload, removes the saved order and closes the window.
                DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer,
                    Msg.ReGetUserInfo);
                DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer,
                    Msg.ReGetUserInfo, "", true);
                PlayerPrefs.DeleteKey("LastChargeOrderId_" + UserComponent.Instance.User.UserId);
                Close();
            }
        }

        private System.DateTime EnterBackGroundTime;

        private void OnEnterBackGroundHotFix()
        {
            EnterBackGroundTime = System.DateTime.Now;
        }

        [UIMessage((int) WinMsg.ShowChargeInfo)]
        public void ShowInfo(UIMessageData data)
        {
            Data = data.GetData<ChargeModel.Charge>();
            if (Data != null)
            {
                ProductTitle.text = Data.name;
                ProductPrice.text = Data.price + "元";
                ProductInfo.text = Data.gold > 0 ? ("商品详情：" + Data.gold + "金币") : "";
                // Each show resets the pay selection to the first option.
                AlipayH5Toggle.isOn = true;
            }
        }

        [UIMessage((int) WinMsg.ShowDiscountChargeInfo)]
        public void ShowDiscountInfo(UIMessageData data)
        {
            // Expects "goodId|price". For "12|6", good 12 is looked up in ChargeComponent and "6元"
            // is shown, while the order is later sent with the good id and pay type. Any other
            // number of parts is ignored, and a non-numeric id makes int.Parse throw.
            var dataString = data.GetData<string>();
            var splitDatas = dataString.Split( '|');
            if (splitDatas.Length != 2)
            {
                return;
            }

            //购买信息 折扣后的价格
            Data = ChargeComponent.Instance.GetChargeByGoodId(int.Parse(splitDatas[0]));
            if (Data != null)
            {
                ProductTitle.text = Data.name;
                ProductPrice.text = splitDatas[1] + "元";
                ProductInfo.text = Data.gold > 0 ? ("商品详情：" + Data.gold + "金币") : "";
                AlipayH5Toggle.isOn = true;
            }
        }

        public override void Open()
        {
            base.Open();
            PayLoadTrans.gameObject.SetActive(false);
            // Opening discards any pending order id from an earlier visit, so a return from the
            // background only rechecks orders created after this opening.
            PlayerPrefs.DeleteKey("LastChargeOrderId_" + UserComponent.Instance.User.UserId);
        }
    }
}
