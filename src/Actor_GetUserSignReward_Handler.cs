/*
 * Stores each Actor_GetSignReward message under Msg.SignReward in the proto data listener service.
 * The key is added first, then the message is set as its value.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

    [MessageHandler]
    public class Actor_GetUserSignReward_Handler : AMHandler<Actor_GetSignReward>
    {
        protected override async ETTask Run(Session session,Actor_GetSignReward message)
        {
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.SignReward);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.SignReward,message);
            await ETTask.CompletedTask;
        }
    }
}
