/*
 * Stores every Actor_GlobalMessage under the Msg.GlobalMessage key of the proto data listener
 * service. The key is added before the message is set as its value.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

    [MessageHandler]
    public class Actor_GlobalMessage_Handler : AMHandler<Actor_GlobalMessage>
    {
        protected override async ETTask Run(Session session,Actor_GlobalMessage message)
        {
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.GlobalMessage);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.GlobalMessage, message);
            await ETTask.CompletedTask;
        }
    }
}
