/*
 * Stores each Actor_OnkeyGetTaskReward message under Msg.OnekeyGetTaskReward in the proto data
 * listener service. The key is added before the message is set as its value.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

	[MessageHandler]
	public class Actor_OnekeyGetTaskReward_Handler : AMHandler<Actor_OnkeyGetTaskReward>
	{
		protected override async ETTask Run(Session session, Actor_OnkeyGetTaskReward message)
		{
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.OnekeyGetTaskReward);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.OnekeyGetTaskReward, message);
            await ETTask.CompletedTask;
        }
	}
}
