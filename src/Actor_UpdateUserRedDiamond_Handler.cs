using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
	[MessageHandler]
	public class Actor_UpdateUserRedDiamond_Handler : AMHandler<Actor_UpdateUserRedDiamond>
	{
		protected override async ETTask Run(Session session, Actor_UpdateUserRedDiamond message)
		{
			// Stored whole on its own service, where UserComponent and Window_Lobby read it.
			DataListenerService service = DataListenerServer.GetService("UpdateRedDiamond");
			DataListenerTools.AddData(service, Msg.UpdateRedDiamond);
			DataListenerTools.SetData(service, Msg.UpdateRedDiamond, message);
			await ETTask.CompletedTask;
		}
	}
}
