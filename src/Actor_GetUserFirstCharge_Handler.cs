/*
 * Puts each received Actor_GetUserFirstCharge message under the Msg.UserFirstCharge key of the
 * proto data listener service. The key is added before the message is set as its value.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

    [MessageHandler]
    public class Actor_GetUserFirstCharge_Handler : AMHandler<Actor_GetUserFirstCharge>
    {
        protected override async ETTask Run(Session session,Actor_GetUserFirstCharge message)
        {
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.UserFirstCharge);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.UserFirstCharge,message);
            await ETTask.CompletedTask;
        }
    }
}
