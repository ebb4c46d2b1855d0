/*
 * Stores each incoming Actor_GetUserFirstChargeReward message, unchanged, under
 * Msg.UserFirstChargeReward in the proto data listener service. The key is added first and then
 * given the message as its value.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

    [MessageHandler]
    public class Actor_GetUserFirstChargeReward_Handler : AMHandler<Actor_GetUserFirstChargeReward>
    {
        protected override async ETTask Run(Session session,Actor_GetUserFirstChargeReward message)
        {
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.UserFirstChargeReward);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.UserFirstChargeReward,message);
            await ETTask.CompletedTask;
        }
    }
}
