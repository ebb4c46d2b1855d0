/*
 * Stores each Actor_GetUserTask message under Msg.Task in the proto data listener service. The key
 * is added before the message is set.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

	[MessageHandler]
	public class Actor_GetUserTask_Handler : AMHandler<Actor_GetUserTask>
	{
		protected override async ETTask Run(Session session, Actor_GetUserTask message)
		{
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.Task);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.Task, message);
            await ETTask.CompletedTask;
		}
	}
}
