/*
 * Creates the two named listener services other components subscribe to: one for server messages,
 * one for client-side events. It must awake before components that register listeners during their
 * own Awake.
 */
using ETModel;
using BDFramework.DataListener;

namespace ETHotfix
{
	[ObjectSystem]
	public class DataListenerComponentSystem : AwakeSystem<DataListenerComponent>
	{
		public override void Awake(DataListenerComponent self)
		{
			self.Awake();
		}
	}

	/// <summary>
	/// 数据监听服务 
	/// </summary>
	public class DataListenerComponent:Component
	{
		public static DataListenerComponent Instance { get; private set; }
        
		public DataListenerService ProtoDataListenerServer;
		public DataListenerService CustomDataListenerServer;
        
		public void Awake()
		{
			Instance = this;
			ProtoDataListenerServer = DataListenerServer.Create ("ProtoDataListenerServer");
			CustomDataListenerServer = DataListenerServer.Create ("CustomDataListenerServer");
		}
	}
}
