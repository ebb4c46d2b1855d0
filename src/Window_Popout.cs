/*
 * One popout is reused for several messages. Each handler sets the text and the OK action,
 * replacing whatever the previous message set. Only the offline notice binds that same action to
 * the close button as well. Both buttons close the window first and then run their action, if
 * there is one.
 */
using BDFramework.ScreenView;
using BDFramework.UFlux;
using BDFramework.UI;
using Game;
using UnityEngine.UI;

namespace ETHotfix
{
    /// <summary>
    /// One popout for every notice: a text, and an OK button whose action depends on the message
    /// it was last sent; for the offline notice the close button does that action too.
    /// </summary>
    [UI((int)WinEnum.Win_Popout, "Windows/UFlux/Popout/Window_Popout")]
    public class Window_Popout : AWindow
    {
        [TransformPath("Content")] public Text Content;
        [TransformPath("BtnOk")] public Button BtnOk;
        [TransformPath("BtnClose")] public Button BtnClose;

        /// <summary>
        /// Both actions are replaced on every message; closeAction stays null except after
        /// OffLineInfo.
        /// </summary>
        private System.Action okAction;
        private System.Action closeAction;

        public Window_Popout(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            BtnClose.onClick.AddListener(() =>
            {
                // The window closes first, and a null action means the button only closes it.
                Close();
                closeAction?.Invoke();
            });
            BtnOk.onClick.AddListener(() =>
            {
                Close();
                okAction?.Invoke();
            });
        }

        private void Show(string text, System.Action action, bool onClose = false)
        {
            Content.text = text;
            okAction = action;
            // OffLineInfo passes true, so both close and OK navigate to Login; every other message
            // passes false, and close does nothing more.
            closeAction = onClose ? action : null;
        }

        [UIMessage((int)WinMsg.OffLineInfo)]
        private void OffLineInfo(UIMessageData data)
        {
            Show("与服务器的连接已断开，请重新登录", () => ScreenViewManager.Inst.MainLayer.BeginNavTo(ScreenViewEnum.Login), true);
        }

        [UIMessage((int)WinMsg.CustomMessage)]
        private void CustomMessage(UIMessageData data)
        {
            // The message carries the text itself, and OK only closes.
            Show(data.GetData<string>(), null);
        }

        [UIMessage((int)WinMsg.ItemInfoMessage)]
        private void ItemInfoMessage(UIMessageData data)
        {
            // The item id comes as text, and int.Parse throws if it is not a number. For example,
            // "101" with 3 in the bag shows "狂暴卡 X 3".
            int itemId = int.Parse(data.GetData<string>());
            Show(Window_Get.ItemName(itemId) + " X " + BagComponent.Instance.GetItemNumByItemId(itemId), null);
        }

        [UIMessage((int)WinMsg.ExchangeMessage)]
        private void ExchangeMessage(UIMessageData data)
        {
            ExchangeInfo info = data.GetData<ExchangeInfo>();
            // For example, Num 50 gives "是否花费50红钻兑换" followed by the exchange name; OK sends an
            // exchange of one.
            Show("是否花费" + info.Num + "红钻兑换" + info.ExchangeName + "？", () =>
                SessionComponent.Instance.Session.Send(new Actor_ExchangeItem { ExchangeId = info.ExchangeId, ExchangeNum = 1 }));
        }

        [UIMessage((int)WinMsg.CunQianBox)]
        private void CunQianBox(UIMessageData data)
        {
            Actor_GetUserCunQianBoxInfo info = data.GetData<Actor_GetUserCunQianBoxInfo>();
            // The product is found by the box's good id, and that product is both priced in the
            // text and handed to Win_Pay.
            ChargeModel.Charge charge = ChargeComponent.Instance.GetChargeByGoodId(info.GoodId);
            Show("存钱罐已存" + info.Gold + "金币，" + charge.price + "元即可砸开全部领取", () =>
            {
                UIManager.Inst.ShowWindow(WinEnum.Win_Pay, true, UILayer.Top);
                UIManager.Inst.SendMessage(WinEnum.Win_Pay, new UIMessageData(WinMsg.ShowPayInfo, charge));
            });
        }
    }
}
