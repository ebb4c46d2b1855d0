/*
 * Each Actor_GetUserCardReward reply is stored unchanged under Msg.GetCardReward on the proto
 * listener service, with AddData called for the key first.
 */
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
	[MessageHandler]
	public class Actor_GetUserCardReward_Handler : AMHandler<Actor_GetUserCardReward>
	{
		protected override async ETTask Run(Session session, Actor_GetUserCardReward message)
		{
			DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.GetCardReward);
			DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.GetCardReward, message);
			await ETTask.CompletedTask;
		}
	}
}
