/*
 * Stores each Actor_GetSign message under the Msg.Sign key of the proto data listener service. The
 * key is added before the message is assigned to it.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

    [MessageHandler]
    public class Actor_GetUserSign_Handler : AMHandler<Actor_GetSign>
    {
        protected override async ETTask Run(Session session,Actor_GetSign message)
        {
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.Sign);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.Sign,message);
            await ETTask.CompletedTask;
        }
    }
}
