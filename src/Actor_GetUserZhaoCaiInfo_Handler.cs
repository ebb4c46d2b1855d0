/*
 * Handles Actor_GetUserZhaoCaiInfo by storing the whole message under Msg.ZhaoCaiInfo in the proto
 * data listener service. The key is added before its value is set.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

	[MessageHandler]
	public class Actor_GetUserZhaoCaiInfo_Handler : AMHandler<Actor_GetUserZhaoCaiInfo>
	{
		protected override async ETTask Run(Session session, Actor_GetUserZhaoCaiInfo message)
		{
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.ZhaoCaiInfo);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.ZhaoCaiInfo, message);
            await ETTask.CompletedTask;
        }
	}
}
