using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

	[MessageHandler]
	public class Actor_GetUserRank_Handler : AMHandler<Actor_GetUserRank>
	{
		protected override async ETTask Run(Session session, Actor_GetUserRank message)
		{
            // Rank push; the key is added first, then the full message is set for the rank window.
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.Rank);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.Rank, message);
            await ETTask.CompletedTask;
		}
	}
}
