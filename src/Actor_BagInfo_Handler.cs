using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
	[MessageHandler]
	public class Actor_BagInfo_Handler : AMHandler<Actor_BagInfo>
	{
		protected override async ETTask Run(Session session, Actor_BagInfo message)
		{
			// Only the items are stored: the bag listeners take the RepeatedField<ItemInfo>.
			DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AllBagInfo);
			DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AllBagInfo, message.ItemInfos);
			await ETTask.CompletedTask;
		}
	}
}
