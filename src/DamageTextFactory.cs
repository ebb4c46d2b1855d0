/*
 * Shows floating damage numbers from one pool, made on first use, that holds up to 30 text
 * objects. Each call spawns a copy under the pool, sets its text, tweens it upward and returns it
 * to the pool after one second.
 */
using System.Collections;
using BDFramework.ResourceMgr;
using DG.Tweening;
using Lean.Pool;
using TMPro;
using UnityEngine;

namespace ETHotfix
{
	public class DamageTextFactory
	{
		private static DamageTextFactory damageTextFactory;

		public static DamageTextFactory Inst
		{
			get
			{
				if (damageTextFactory == null)
				{
					damageTextFactory = new DamageTextFactory();
				}
				return damageTextFactory;
			}
		}

		//缓存池
		private LeanGameObjectPool leanGameObjectPool;

		/// <summary>
		/// 显示伤害数字
		/// </summary>
		public void ShowDamageText(string damage, bool isCrit, bool isOneKill)
		{
			if (leanGameObjectPool == null)
			{
				leanGameObjectPool = new GameObject("DamageTextPool").AddComponent<LeanGameObjectPool>();
				leanGameObjectPool.Prefab = BResources.Load<GameObject>("Map/DamageText/DamageText");
				leanGameObjectPool.Capacity = 30;
				// With Recycle on, a spawn beyond the 30 reuses the oldest copy that is still
				// showing instead of failing.
				leanGameObjectPool.Recycle = true;
			}

			GameObject go = leanGameObjectPool.Spawn(Vector3.zero, Quaternion.identity, leanGameObjectPool.transform);
			// The one-kill prefix wins over the crit prefix: with isOneKill and isCrit both true,
			// only the one-kill label shows.
			go.GetComponent<TextMeshPro>().text = isOneKill ? "秒杀 " + damage : isCrit ? "暴击 " + damage : damage;
			// DOMoveY takes a target, not an offset, so the text rises from y 0 to y 1 over one
			// second and matches the one-second Recycle wait.
			go.transform.DOMoveY(1f, 1f).SetEase(Ease.OutCirc);
			IEnumeratorTool.StartCoroutine(Recycle(go));
		}

		IEnumerator Recycle(GameObject go)
		{
			yield return new WaitForSeconds(1f);
			leanGameObjectPool.Despawn(go);
		}
	}
}
