/*
 * Keeps a registry of CannonMultiple entities keyed by id and a pooled prefab for cannon-multiple
 * display objects. Awake publishes the component through Instance and builds the pool on the
 * component's GameObject. CannonMultipleFactory later finds that pool through the same GameObject.
 * Lookups, removals and snapshots all go through the private dictionary. Dispose tears down every
 * registered entity and clears Instance.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;
using UnityEngine;
namespace ETHotfix
{
	//炮倍数组件
	[ObjectSystem]
	public class CannonMultipleComponentSystem : AwakeSystem<CannonMultipleComponent>
	{
		public override void Awake(CannonMultipleComponent self)
		{
			self.Awake();
		}
	}

	public class CannonMultipleComponent : Component
	{
		private readonly Dictionary<long, CannonMultiple> idCannonMultiples = new Dictionary<long, CannonMultiple>();
		public Lean.Pool.LeanGameObjectPool lgp;

		public static CannonMultipleComponent Instance { get; private set; }

		public void Awake()
		{
			Instance = this;
			// The pool is disabled while its prefab and settings are assigned and enabled again at
			// the end. With Recycle on, reaching the capacity of 30 reuses an already spawned
			// clone instead of creating another. Preload 0 means no clones are made up front.
			lgp = GameObject.AddComponent<Lean.Pool.LeanGameObjectPool>();
			lgp.enabled = false;
			string cannonMultipleName = "Map/CannonMultiple/CannonMultiple";
			lgp.Prefab = BDFramework.ResourceMgr.BResources.Load<GameObject>(cannonMultipleName);
			lgp.Notification = Lean.Pool.LeanGameObjectPool.NotificationType.IPoolable;
			lgp.Preload = 0;
			lgp.Capacity = 30;
			lgp.Recycle = true;
			lgp.Persist = false;
			lgp.Stamp = false;
			lgp.Warnings = false;
			lgp.enabled = true;
		}

		public override void Dispose()
		{
			if (IsDisposed)
			{
				return;
			}
			base.Dispose();
			
			// Each registered entity is disposed before the dictionary is emptied. Instance is
			// reset so later callers cannot reach a disposed component.
			foreach (CannonMultiple cannonMultiple in this.idCannonMultiples.Values)
			{
				cannonMultiple.Dispose();
			}
			this.idCannonMultiples.Clear();
			Instance = null;
		}
        
		/// <summary>
		/// 佩戴或装备操作
		/// </summary>
		/// <param name="cannonMultipleId"></param>
		/// <param name="isEquip"></param>
		public void Equip(int cannonMultipleId,bool isEquip)
		{
			CannonMultiple cannonMultiple;
			idCannonMultiples.TryGetValue(cannonMultipleId, out cannonMultiple);
		}
		
		/// <summary>
		/// 是否解锁
		/// </summary>
		/// <param name="cannonMultipleId"></param>
		/// <param name="isUnLock"></param>
		public void UnLock(int cannonMultipleId,bool isUnLock)
		{
			CannonMultiple cannonMultiple;
			idCannonMultiples.TryGetValue(cannonMultipleId, out cannonMultiple);
		}
        
		/// <summary>
		/// 根据id获取CannonMultiple
		/// </summary>
		/// <param name="id"></param>
		public CannonMultiple Get(long id)
		{
			this.idCannonMultiples.TryGetValue(id, out CannonMultiple cannonMultiple);
			return cannonMultiple;
		}
        
		/// <summary>
		/// 根据id删除CannonMultiple
		/// </summary>
		/// <param name="id"></param>
		public void Remove(long id)
		{
			// The entry is read before it is removed, so it can still be disposed afterwards. An
			// unknown id leaves cannonMultiple null, and the ?. call skips disposal.
			CannonMultiple cannonMultiple;
			idCannonMultiples.TryGetValue(id, out cannonMultiple);
			this.idCannonMultiples.Remove(id);
			cannonMultiple?.Dispose();
		}

		/// <summary>
		/// Removes the entry without disposing it, so the caller becomes responsible for the
		/// entity's lifetime.
		/// </summary>
		public void RemoveNoDispose(long id)
		{
			this.idCannonMultiples.Remove(id);
		}
		
		/// <summary>
		/// 获取Bag中实体的数量
		/// </summary>
		public int Count
		{
			get
			{
				return this.idCannonMultiples.Count;
			}
		}

		/// <summary>
		/// Returns a copied array, so callers can Remove entries while looping over the result.
		/// </summary>
		public CannonMultiple[] GetAll()
		{
			return this.idCannonMultiples.Values.ToArray();
		}
	}
}
