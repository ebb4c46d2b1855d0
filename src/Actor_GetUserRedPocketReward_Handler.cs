/*
 * Handles Actor_GetRedPocket by storing the whole message under Msg.RedPocketReward in the proto
 * data listener service. The key is added before its value is set.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

    [MessageHandler]
    public class Actor_GetUserRedPocketReward_Handler : AMHandler<Actor_GetRedPocket>
    {
        protected override async ETTask Run(Session session,Actor_GetRedPocket message)
        {
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.RedPocketReward);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.RedPocketReward,message);
            await ETTask.CompletedTask;
        }
    }
}
