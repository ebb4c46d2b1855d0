/*
 * Stores the latest Actor_AttackMonster push on the proto listener service under
 * Msg.AttackMonster, calling AddData for that key before SetData stores the message.
 */
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
	[MessageHandler]
	public class Actor_AttackMonster_Handler : AMHandler<Actor_AttackMonster>
	{
		protected override async ETTask Run(Session session, Actor_AttackMonster message)
		{
			DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AttackMonster);
			DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AttackMonster, message);
			await ETTask.CompletedTask;
		}
	}
}
