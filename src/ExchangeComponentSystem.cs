/*
 * Caches exchange info pushed by the server. Awake subscribes to the AllExchangeInfo message.
 * GetExchangeInfo sends the request whose reply fills ExchangeInfos. Lookups by item id then
 * search that cached field.
 */
using System.Linq;
using BDFramework.DataListener;
using ETModel;
using Google.Protobuf.Collections;
using UnityEngine;

namespace ETHotfix
{
	[ObjectSystem]
	public class ExchangeComponentSystem : AwakeSystem<ExchangeComponent>
	{
		public override void Awake(ExchangeComponent self)
		{
			self.Awake();
		}
	}

	/// <summary>
	/// 兑换信息组件 
	/// </summary>
	public class ExchangeComponent:Component
	{
		public static ExchangeComponent Instance;
		
		public RepeatedField<ExchangeInfo> ExchangeInfos;
		public void Awake()
		{
			Instance = this;
			//监听兑换信息
			DataListenerTools.AddListener<Actor_ExchangeInfo>(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AllExchangeInfo, (p) => {
				ExchangeInfos = p.ExchangeInfos;
			});
		}

		public void GetExchangeInfo()
		{
			Actor_ExchangeInfo request = new Actor_ExchangeInfo();
			SessionComponent.Instance.Session.Send(request);
		}

		/// <summary>
		/// 通过道具id查找道具兑换信息
		/// </summary>
		/// <param name="itemId"></param>
		/// <returns></returns>
		public ExchangeInfo GetExchangeInfoByItemId(long itemId)
		{
			// The field is null until the first reply arrives. Find returns null when no entry
			// carries the item id.
			return ExchangeInfos.ToList().Find((o) =>
			{
				return o.ItemInfo.ItemId == itemId;
			});

		}
    }
}
