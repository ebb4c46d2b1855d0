/*
 * Handles Actor_GetZhaoCaiReward by storing the message under Msg.GetZhaoCaiReward in the proto
 * data listener service. The key is added first and then given the message.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

	[MessageHandler]
	public class Actor_GetZhaoCaiReward_Handler : AMHandler<Actor_GetZhaoCaiReward>
	{
		protected override async ETTask Run(Session session, Actor_GetZhaoCaiReward message)
		{
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.GetZhaoCaiReward);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.GetZhaoCaiReward, message);
            await ETTask.CompletedTask;
        }
	}
}
