/*
 * Reacts to Actor_ReliefRewardInfo in three steps. It shows the Win_Relief window on the top layer
 * and hands that window the message through a WinMsg.ReliefGold UI message. It then publishes
 * false under Msg.AutoAttackChange.
 */
using System;
using BDFramework.DataListener;
using BDFramework.UFlux;
using BDFramework.UI;
using ETModel;

namespace ETHotfix
{

    [MessageHandler]
    public class Actor_ReliefRewardInfo_Handler : AMHandler<Actor_ReliefRewardInfo>
    {
        protected override async ETTask Run(Session session, Actor_ReliefRewardInfo message)
        {
            UIManager.Inst.ShowWindow(WinEnum.Win_Relief, true, UILayer.Top);

            UIMessageData reliefMessage = new UIMessageData(WinMsg.ReliefGold, message);
            UIManager.Inst.SendMessage(WinEnum.Win_Relief, reliefMessage);


            // This value goes to the custom listener service, not the proto one, and it is a plain
            // bool rather than a message.
            DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange);
            DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange, false);
            await ETTask.CompletedTask;
        }
    }
}
