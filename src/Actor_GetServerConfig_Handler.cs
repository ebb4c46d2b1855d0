/*
 * Keeps the Actor_GetServerConfig message itself on the proto listener service, under a key of the
 * same name; AddData for it precedes SetData.
 */
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
	[MessageHandler]
	public class Actor_GetServerConfig_Handler : AMHandler<Actor_GetServerConfig>
	{
		protected override async ETTask Run(Session session, Actor_GetServerConfig message)
		{
			DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.Actor_GetServerConfig);
			DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.Actor_GetServerConfig, message);
			await ETTask.CompletedTask;
		}
	}
}
