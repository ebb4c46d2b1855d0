/*
 * Shows a floating multiplier number that arcs away and then hides. ShowCannonMultiple turns each
 * character into a TextMeshPro sprite tag. It then spawns a text object from the pool that
 * CannonMultipleComponent built, and caches both the component and the pool on first use. It then
 * starts the FlyTo tween and a coroutine that deactivates the object 1.5 seconds later. Access
 * goes through the lazily created Inst singleton.
 */
using System;
using System.Collections;
using System.Text;
using DG.Tweening;
using ETModel;
using Lean.Pool;
using TMPro;
using UnityEngine;

namespace ETHotfix
{
	public class CannonMultipleFactory
	{
		private static CannonMultipleFactory cannonMultipleFactory;

		public static CannonMultipleFactory Inst
		{
			get
			{
				if (cannonMultipleFactory == null)
				{
					cannonMultipleFactory = new CannonMultipleFactory();
				}
				return cannonMultipleFactory;
			}
		}
        
		private CannonMultipleComponent cannonMultipleComponent;
		//缓存池
		private LeanGameObjectPool leanGameObjectPool;

		public void Init()
		{
        
		}
		
		/// <summary>
		/// 显示炮加成
		/// </summary>
		/// <param name="info"></param>
		public void ShowCannonMultiple(string info)
		{
			StringBuilder numInfo = new StringBuilder();
			// Each character becomes its own sprite tag, so "12" yields "<sprite=1><sprite=2>".
			foreach (char item in info)
			{
				numInfo.Append("<sprite=" + item + ">");
			}
			if(cannonMultipleComponent == null)
				cannonMultipleComponent = Game.Scene.GetComponent<CannonMultipleComponent>();
			if (leanGameObjectPool == null)
			{
				leanGameObjectPool = cannonMultipleComponent.GameObject.GetComponent<LeanGameObjectPool>();
			}

			// Spawns under the pool's own transform at the origin, so the arc starts from the
			// pool's position.
			GameObject go = leanGameObjectPool.Spawn(Vector3.zero, Quaternion.identity, leanGameObjectPool.transform);

			go.GetComponent<TextMeshPro>().text = numInfo.ToString();
			RectTransform cannonMultipleInfoRect = go.GetComponent<RectTransform>();

			FlyTo(go.transform);
			IEnumeratorTool.StartCoroutine(Recycle(cannonMultipleInfoRect.gameObject));
		}

		public void FlyTo(Transform transform)
		{
			System.Random ran = new System.Random();
			// Next(1, 100) excludes 100, so RandKey ranges from 0.01 to 0.99.
			float RandKey = ran.Next(1, 100) / 100f;
			Debug.Log(RandKey);
			float posX = 0f;
			// Keys up to 0.5 send the text right and larger keys send it left. For example, 0.3
			// gives posX 1.1 and 0.7 gives posX -1.5.
			if (RandKey <= 0.5f)
			{
				posX = 0.8f + RandKey;
			}
			else
			{
				posX = -0.8f - RandKey;
			}

			float TimeX = 1f;
			float posY = 3f + RandKey;

			float startPos = transform.position.y;
			Sequence seq = DOTween.Sequence();
			seq.Append(transform.DOMoveX(posX, TimeX).SetEase(Ease.Linear));
			// Y climbs to posY (3 + RandKey) for half a second, then falls back to its start
			// height, forming a one-second arc.
			seq.Insert(0, transform.DOMoveY(posY, TimeX / 2).SetEase(Ease.OutCirc));
			seq.Insert(TimeX / 2, transform.DOMoveY(startPos, TimeX / 2).SetEase(Ease.InCirc));
		}
		
		/// <summary>
		/// Waits 1.5 seconds, which is past the one-second arc, then deactivates the object rather
		/// than despawning it through the pool.
		/// </summary>
		static IEnumerator Recycle(GameObject ob)
		{
			yield return new WaitForSeconds(1.5f);
			ob.SetActive(false);
		}
	}
}
