/*
 * Each Actor_GetOnlineReward message is set whole under Msg.GetOnlineReward on the proto listener
 * service, after AddData has been called for that key.
 */
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
	[MessageHandler]
	public class Actor_GetOnlineReward_Handler : AMHandler<Actor_GetOnlineReward>
	{
		protected override async ETTask Run(Session session, Actor_GetOnlineReward message)
		{
			DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.GetOnlineReward);
			DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.GetOnlineReward, message);
			await ETTask.CompletedTask;
		}
	}
}
