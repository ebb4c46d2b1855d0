/*
 * Handles Actor_OnlineRewardData by storing the whole message under Msg.OnlineRewardData in the
 * proto data listener service. The key is added first, then set.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

	[MessageHandler]
	public class Actor_OnlineRewardData_Handler : AMHandler<Actor_OnlineRewardData>
	{
		protected override async ETTask Run(Session session, Actor_OnlineRewardData message)
		{
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.OnlineRewardData);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.OnlineRewardData, message);
            await ETTask.CompletedTask;
        }
	}
}
