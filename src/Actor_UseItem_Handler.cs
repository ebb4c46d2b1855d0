/*
 * Stores each Actor_UseItem message under Msg.UseItem in the proto data listener service. The key
 * is added before the message is set.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

	[MessageHandler]
	public class Actor_UseItem_Handler : AMHandler<Actor_UseItem>
	{
		protected override async ETTask Run(Session session, Actor_UseItem message)
		{
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.UseItem);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.UseItem, message);
            await ETTask.CompletedTask;

        }
	}
}
