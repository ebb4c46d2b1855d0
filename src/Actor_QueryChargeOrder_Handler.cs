/*
 * Handles Actor_QueryChargeOrder by storing the message under the Msg.QueryChargeOrder key of the
 * proto data listener service. The key is added before the value is set.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

    [MessageHandler]
    public class Actor_QueryChargeOrder_Handler : AMHandler<Actor_QueryChargeOrder>
    {
        protected override async ETTask Run(Session session,Actor_QueryChargeOrder message)
        {
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.QueryChargeOrder);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.QueryChargeOrder,message);
            await ETTask.CompletedTask;
        }
    }
}
