/*
 * Puts each Actor_ExchangeInfo push, unchanged, under Msg.AllExchangeInfo on the proto listener
 * service; AddData runs for the key ahead of SetData.
 */
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
	[MessageHandler]
	public class Actor_ExchangeInfo_Handler : AMHandler<Actor_ExchangeInfo>
	{
		protected override async ETTask Run(Session session, Actor_ExchangeInfo message)
		{
			DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AllExchangeInfo);
			DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AllExchangeInfo, message);
			await ETTask.CompletedTask;
		}
	}
}
