/*
 * Handles the Actor_GetUserCunQianBoxInfo message by storing the whole message under the
 * Msg.GetCunQianBoxReward key of the shared proto data listener service. The key is added before
 * its value is set.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

    [MessageHandler]
    public class Actor_GetUserCunQianBoxInfo_Handler : AMHandler<Actor_GetUserCunQianBoxInfo>
    {
        protected override async ETTask Run(Session session,Actor_GetUserCunQianBoxInfo message)
        {
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.GetCunQianBoxReward);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.GetCunQianBoxReward, message);
            await ETTask.CompletedTask;
        }
    }
}
