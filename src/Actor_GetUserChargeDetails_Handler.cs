/*
 * Puts the whole Actor_GetUserChargeDetails message under Msg.UserChargeDetails on the proto
 * listener service; the key goes through AddData before SetData.
 */
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
	[MessageHandler]
	public class Actor_GetUserChargeDetails_Handler : AMHandler<Actor_GetUserChargeDetails>
	{
		protected override async ETTask Run(Session session, Actor_GetUserChargeDetails message)
		{
			DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.UserChargeDetails);
			DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.UserChargeDetails, message);
			await ETTask.CompletedTask;
		}
	}
}
