using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
	[MessageHandler]
	public class Actor_UpdateUserGold_Handler : AMHandler<Actor_UpdateUserGold>
	{
		protected override async ETTask Run(Session session, Actor_UpdateUserGold message)
		{
			// Stored whole on its own service, where UserComponent and Window_Lobby read it.
			DataListenerService service = DataListenerServer.GetService("UpdateGold");
			DataListenerTools.AddData(service, Msg.UpdateGold);
			DataListenerTools.SetData(service, Msg.UpdateGold, message);
			await ETTask.CompletedTask;
		}
	}
}
