/*
 * Awake system that forwards the framework's awake call, with its GameObject argument, to
 * CannonMultiple.Awake.
 */
using ETModel;
using UnityEngine;

namespace ETHotfix
{
	[ObjectSystem]
	public class CannonMultipleAwakeSystem : AwakeSystem<CannonMultiple, GameObject>
	{
		public override void Awake(CannonMultiple self, GameObject gameObject)
		{
			self.Awake(gameObject);
		}
	}
}
