/*
 * Entity tying a cannon-multiple GameObject to itself: Awake stores the object and attaches a
 * ComponentView pointing back at this entity.
 */
using ETModel;
using UnityEngine;
namespace ETHotfix
{
	[HideInHierarchy]
	public sealed class CannonMultiple:Entity
	{
		public void Awake(GameObject gameObject)
		{
			GameObject = gameObject;
			GameObject.AddComponent<ComponentView>().Component = this;
		}

		public override void Dispose()
		{
			if (IsDisposed)
			{
				return;
			}
			base.Dispose();
		}
	}
}
