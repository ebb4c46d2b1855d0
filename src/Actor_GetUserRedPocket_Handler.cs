/*
 * Handles Actor_GetRedPocketProgress by storing the message under the Msg.RedPocketProgress key of
 * the proto data listener service. The key is added before the value is set.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

    [MessageHandler]
    public class Actor_GetUserRedPocket_Handler : AMHandler<Actor_GetRedPocketProgress>
    {
        protected override async ETTask Run(Session session,Actor_GetRedPocketProgress message)
        {
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.RedPocketProgress);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.RedPocketProgress,message);
            await ETTask.CompletedTask;
        }
    }
}
