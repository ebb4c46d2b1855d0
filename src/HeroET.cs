/*
 * Entity attached under a given parent. Child exposes its first child transform, and Dispose
 * destroys that child immediately after the base entity is disposed.
 */
using UnityEngine;

namespace ETHotfix
{
	/// <summary>
	/// 渔场实体对象
	/// </summary>
	public sealed class HeroET : Entity
	{
		private BatteryInfo batteryInfo;

		public Transform Child => GameObject.transform.GetChild(0);

		public void Awake(Transform parent)
		{
			// Passing true keeps the world position while changing the parent.
			GameObject.transform.SetParent(parent, true);
		}

		public override void Dispose()
		{
			if (IsDisposed)
			{
				return;
			}
			base.Dispose();
			Transform transform = GameObject.transform.GetChild(0);
			if (transform != null)
			{
				Object.DestroyImmediate(transform.gameObject);
			}
		}
	}
}
