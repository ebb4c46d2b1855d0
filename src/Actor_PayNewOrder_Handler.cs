/*
 * Stores each Actor_PayNewOrder message under Msg.PayNewOrder in the proto data listener service.
 * The key is added before the message is assigned to it.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

    [MessageHandler]
    public class Actor_PayNewOrder_Handler : AMHandler<Actor_PayNewOrder>
    {
        protected override async ETTask Run(Session session,Actor_PayNewOrder message)
        {
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.PayNewOrder);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.PayNewOrder,message);
            await ETTask.CompletedTask;
        }
    }
}
