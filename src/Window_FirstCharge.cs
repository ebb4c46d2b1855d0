/*
 * Shows the product whose name holds [首充] and switches between three states: buy, claim and
 * claimed. Open resets the window to the buy state and asks the server with
 * Actor_GetUserFirstCharge. A UserFirstCharge answer switches it to claim, and a
 * UserFirstChargeReward answer switches it to claimed. Buying opens Win_Pay on the top layer with
 * the product, and claiming sends the reward request and sets isClaiming, so a success tip shows
 * only when a reward answer follows a click here.
 */
using BDFramework.DataListener;
using BDFramework.UFlux;
using BDFramework.UI;
using ETModel;
using UnityEngine.UI;

namespace ETHotfix
{
    /// <summary>
    /// 超值首充: the [首充] product to buy; once the server says the first charge is made
    /// (UserFirstCharge) the reward can be claimed, and its answer (UserFirstChargeReward) marks it taken.
    /// </summary>
    [UI((int)WinEnum.Win_FirstCharge, "Windows/UFlux/FirstCharge/Window_FirstCharge")]
    public class Window_FirstCharge : AWindow
    {
        [TransformPath("BtnClose")] private Button BtnClose;
        [TransformPath("Product")] private Text ProductText;
        [TransformPath("BtnBuy")] private Button BtnBuy;
        [TransformPath("BtnBuy/Text")] private Text BtnBuyText;
        [TransformPath("BtnGet")] private Button BtnGet;
        [TransformPath("Got")] private Text GotText;

        /// <summary>
        /// Set on each Open; it is null when the charge data was not fetched or no product name
        /// contains [首充].
        /// </summary>
        private ChargeModel.Charge Data;
        //是否在等待领取结果
        private bool isClaiming;

        public Window_FirstCharge(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            BtnClose.onClick.AddListener(Close);
            BtnBuy.onClick.AddListener(() =>
            {
                // Data is null until Open finds the product, so the buy button only shows a tip
                // that the data is still loading.
                if (Data == null)
                {
                    FlyingComponent.Instance.ShowTips("数据拉取中，请稍后重试");
                    return;
                }
                UIManager.Inst.ShowWindow(WinEnum.Win_Pay, true, UILayer.Top);
                // ShowPayInfo has the same value as ShowChargeInfo, so Win_Pay handles it under
                // either name.
                UIManager.Inst.SendMessage(WinEnum.Win_Pay, new UIMessageData(WinMsg.ShowPayInfo, Data));
            });
            BtnGet.onClick.AddListener(() =>
            {
                // Set before sending, so the answer already sees it.
                isClaiming = true;
                SessionComponent.Instance.Session.Send(new Actor_GetUserFirstChargeReward());
            });
            //已首充,可领取
            DataListenerTools.AddListener<Actor_GetUserFirstCharge>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.UserFirstCharge, p => ShowState(false, true, false));
            //已领取
            DataListenerTools.AddListener<Actor_GetUserFirstChargeReward>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.UserFirstChargeReward, p =>
                {
                    ShowState(false, false, true);
                    // A reward answer that did not follow a click here still switches the state
                    // but shows no tip.
                    if (isClaiming)
                    {
                        isClaiming = false;
                        FlyingComponent.Instance.ShowTips("首充奖励领取成功");
                    }
                });
        }

        /// <summary>
        /// Each flag shows or hides one node, and every caller passes exactly one true.
        /// </summary>
        private void ShowState(bool canBuy, bool canGet, bool got)
        {
            BtnBuy.gameObject.SetActive(canBuy);
            BtnGet.gameObject.SetActive(canGet);
            GotText.gameObject.SetActive(got);
            // The text is emptied when the claimed node is hidden.
            GotText.text = got ? "首充奖励已领取" : "";
        }

        public override void Open()
        {
            base.Open();
            Data = null;
            if (ChargeComponent.Instance.IsGetDataSuccess)
            {
                // List.Find returns the first product whose name contains the tag, or null when
                // none does.
                Data = ChargeComponent.Instance.GameChargeModel.data.Find(p => p.name.Contains("[首充]"));
            }
            // For example, name "[首充]6元礼包" with gold 60000 gives "6元礼包：60000金币，首充再送额外金币". With no
            // product, both texts are empty.
            ProductText.text = Data == null ? "" : $"{Data.name.Replace("[首充]", "")}：{Data.gold}金币，首充再送额外金币";
            BtnBuyText.text = Data == null ? "" : Data.price + "元";
            // The window stays in the buy state until one of the two answers arrives.
            ShowState(true, false, false);
            // 服务器只在已首充时回复
            SessionComponent.Instance.Session.Send(new Actor_GetUserFirstCharge());
        }
    }
}
