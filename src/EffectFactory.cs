/*
 * Plays an effect named under Prefabs/Effect. It keeps one pool per name, each made on first use
 * with room for 10, spawns a copy at the origin under that pool and despawns it after one second.
 */
using System.Collections;
using System.Collections.Generic;
using BDFramework.ResourceMgr;
using Lean.Pool;
using UnityEngine;

namespace ETHotfix
{
	public class EffectFactory
	{
		private static EffectFactory effectFactory;

		public static EffectFactory Inst
		{
			get
			{
				if (effectFactory == null)
				{
					effectFactory = new EffectFactory();
				}
				return effectFactory;
			}
		}

		//每种特效一个缓存池
		private readonly Dictionary<string, LeanGameObjectPool> pools = new Dictionary<string, LeanGameObjectPool>();

		/// <summary>
		/// 显示特效 Prefabs/Effect/{name}
		/// </summary>
		public void ShowEffect(string name)
		{
			// The first call with a name creates its pool; later calls with the same name reuse
			// it.
			if (!pools.TryGetValue(name, out LeanGameObjectPool pool))
			{
				pool = new GameObject("EffectPool_" + name).AddComponent<LeanGameObjectPool>();
				pool.Prefab = BResources.Load<GameObject>("Prefabs/Effect/" + name);
				pool.Capacity = 10;
				pool.Recycle = true;
				pools.Add(name, pool);
			}

			GameObject go = pool.Spawn(Vector3.zero, Quaternion.identity, pool.transform);
			IEnumeratorTool.StartCoroutine(Recycle(pool, go));
		}

		static IEnumerator Recycle(LeanGameObjectPool pool, GameObject go)
		{
			yield return new WaitForSeconds(1f);
			pool.Despawn(go);
		}
	}
}
