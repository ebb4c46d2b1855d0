/*
 * Stores an Actor_GetUserCardInfo push whole under Msg.GetCardInfo on the proto listener service,
 * calling AddData for the key before SetData.
 */
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
	[MessageHandler]
	public class Actor_GetUserCardInfo_Handler : AMHandler<Actor_GetUserCardInfo>
	{
		protected override async ETTask Run(Session session, Actor_GetUserCardInfo message)
		{
			DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.GetCardInfo);
			DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.GetCardInfo, message);
			await ETTask.CompletedTask;
		}
	}
}
