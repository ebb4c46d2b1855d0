/*
 * Stores each Actor_ExchangeItem reply whole under Msg.ExchangeItem on the proto listener service,
 * with AddData for the key called before SetData.
 */
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
	[MessageHandler]
	public class Actor_ExchangeItem_Handler : AMHandler<Actor_ExchangeItem>
	{
		protected override async ETTask Run(Session session, Actor_ExchangeItem message)
		{
			DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.ExchangeItem);
			DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.ExchangeItem, message);
			await ETTask.CompletedTask;
		}
	}
}
