/*
 * Awake system that forwards the framework's awake call to ItemGetComponent.Awake.
 */
using BDFramework.DataListener;
using ETModel;
using Google.Protobuf.Collections;


namespace ETHotfix {
	[ObjectSystem]
	public class ItemGetComponentSystem : AwakeSystem<ItemGetComponent>
	{
		public override void Awake(ItemGetComponent self)
		{
			self.Awake();
		}
	}
}
