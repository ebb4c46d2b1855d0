/*
 * Plays flying UI effects: text tips, coins and item drops travelling to HUD targets. Awake builds
 * three pools on the component's GameObject, for text, coins and items. Text methods spawn a tip
 * and hand it to the Win_Flying window through a UI message. The coin and item methods tween
 * pooled objects along DOTween paths and despawn them when each path ends. Multi-object effects
 * run as coroutines that stagger spawns, and the item coroutine refreshes the bag when it
 * finishes. CoinTrans and the three item targets must be assigned before the matching effect runs.
 */
using System.Collections;
using System.Collections.Generic;
using BDFramework.DataListener;
using BDFramework.UFlux;
using BDFramework.UI;
using DG.Tweening;
using ETModel;
using Google.Protobuf.Collections;
using Lean.Pool;
using UnityEngine;
using UnityEngine.UI; 

namespace ETHotfix {

	[ObjectSystem]
	public class FlyingComponentSystem : AwakeSystem<FlyingComponent>
	{
		public override void Awake(FlyingComponent self)
		{
			self.Awake();
		}
	}
	
    public class FlyingComponent:Component
    {
	    public static FlyingComponent Instance { get; private set; }
	    
	    /// <summary>
	    /// 提示缓存池
	    /// </summary>
	    public LeanGameObjectPool center2TopPool;
	    /// <summary>
	    /// 金币缓存池
	    /// </summary>
	    public LeanGameObjectPool leanCoinObjPool;
	    /// <summary>
	    /// 物品缓存池
	    /// </summary>
	    public LeanGameObjectPool leanItemObjPool;

	    /// <summary>
	    /// 掉落金币飞的对象
	    /// </summary>
	    public Transform CoinTrans;
	    
	    /// <summary>
	    /// 掉落狂暴道具飞的对象
	    /// </summary>
	    public Transform KuangBaoTrans;
	    
	    /// <summary>
	    /// 掉落冰冻道具飞的对象
	    /// </summary>
	    public Transform BingDongTrans;
	    
	    
	    /// <summary>
	    /// 掉落令牌道具飞的对象
	    /// </summary>
	    public Transform LingPaiTrans;

	    public void Awake()
		{
			Instance = this;
			// Each pool is disabled while configured and re-enabled afterwards. Preload 20 creates
			// clones up front. With Recycle on, reaching 30 reuses a spawned clone instead of
			// growing.
			this.center2TopPool = GameObject.AddComponent<LeanGameObjectPool>();
			this.center2TopPool.enabled = false;
			string showTipsObjPath = "Windows/UFlux/Flying/FlyingTextItem";
			this.center2TopPool.Prefab = BDFramework.ResourceMgr.BResources.Load<GameObject>(showTipsObjPath);
			this.center2TopPool.Notification = LeanGameObjectPool.NotificationType.IPoolable;
			this.center2TopPool.Preload = 20;
			this.center2TopPool.Capacity = 30;
			this.center2TopPool.Recycle = true;
			this.center2TopPool.Persist = false;
			this.center2TopPool.Stamp = false;
			this.center2TopPool.Warnings = false;
			this.center2TopPool.enabled = true;
			
			
			leanCoinObjPool = GameObject.AddComponent<LeanGameObjectPool>();
			leanCoinObjPool.enabled = false;
			string coinName = "Items/gold";
			leanCoinObjPool.Prefab = BDFramework.ResourceMgr.BResources.Load<GameObject>(coinName);
			leanCoinObjPool.Notification = LeanGameObjectPool.NotificationType.IPoolable;
			leanCoinObjPool.Preload = 20;
			leanCoinObjPool.Capacity = 30;
			leanCoinObjPool.Recycle = true;
			leanCoinObjPool.Persist = false;
			leanCoinObjPool.Stamp = false;
			leanCoinObjPool.Warnings = false;
			leanCoinObjPool.enabled = true;
			
			
			leanItemObjPool = GameObject.AddComponent<LeanGameObjectPool>();
			leanItemObjPool.enabled = false;
			string itemName = "Items/item";
			leanItemObjPool.Prefab = BDFramework.ResourceMgr.BResources.Load<GameObject>(itemName);
			leanItemObjPool.Notification = LeanGameObjectPool.NotificationType.IPoolable;
			leanItemObjPool.Preload = 20;
			leanItemObjPool.Capacity = 30;
			leanItemObjPool.Recycle = true;
			leanItemObjPool.Persist = false;
			leanItemObjPool.Stamp = false;
			leanItemObjPool.Warnings = false;
			leanItemObjPool.enabled = true;
		}
		
		
		
		
		public void ShowCenter2Top(string info)
		{
			// The spawned text is passed inside the message, so the Win_Flying window decides how
			// it moves and when it is released.
			GameObject flying = center2TopPool.Spawn(Vector3.zero, Quaternion.identity);
			flying.transform.Find("Text").GetComponent<Text>().text = info;
			flying.transform.Find("Text").GetComponent<Text>().color = Color.white;

			UIMessageData data = new UIMessageData(WinMsg.FlyingText4Center2Top, flying);
			BDFramework.Mgr.ManagerBase<BDFramework.UFlux.UIManager, BDFramework.UFlux.UIAttribute>.Inst.SendMessage(WinEnum.Win_Flying, data);
		}
		
		
		public void ShowTips(string info)
		{
			GameObject flying = center2TopPool.Spawn(Vector3.zero, Quaternion.identity);
			flying.transform.Find("Text").GetComponent<Text>().text = info;
			flying.transform.Find("Text").GetComponent<Text>().color = Color.white;

			// Same setup as ShowCenter2Top, but sent under the Tips message.
			UIMessageData data = new UIMessageData(WinMsg.Tips, flying);
			BDFramework.Mgr.ManagerBase<BDFramework.UFlux.UIManager, BDFramework.UFlux.UIAttribute>.Inst.SendMessage(WinEnum.Win_Flying, data);
		}
		
		
		
		/// <summary>
		/// 物品飞行（单个飞）
		/// </summary>
		/// <param name="startPos"></param>
		/// <param name="items"></param>
		public void ShowItemDrops(Vector3 startPos, RepeatedField<ItemInfo> items)
		{
			IEnumeratorTool.StartCoroutine(OnShowItemDrops(startPos, items));
		}
		
		
		List<Vector3> pathItemPosts = new List<Vector3>();

		/// <summary>
		/// Spawns one item per entry and staggers them so the whole batch starts within about one
		/// second. With four items they start 0.25 s apart. An empty list skips the loop, so there
		/// is no division by zero, and the bag is still refreshed.
		/// </summary>
		IEnumerator OnShowItemDrops(Vector3 startPos, RepeatedField<ItemInfo> items)
		{
			Vector3 seatItemStartPos = new Vector3(startPos.x, startPos.y, 0);

			for (int i = 0; i < items.Count; i++)
			{
				GameObject itemObj = leanItemObjPool.Spawn(seatItemStartPos, Quaternion.identity);
				
				// The icon loads asynchronously. It replaces the sprite on this item's clone once
				// it arrives, possibly while the item is already moving.
				BDFramework.ResourceMgr.BResources.AsyncLoad<GameObject>("Prefabs/Items/" + items[i].ItemId, (spr) =>
				{
					if(spr != null)
					{
						itemObj.transform.Find("icon").GetComponent<SpriteRenderer>().sprite = spr.GetComponent<SpriteRenderer>().sprite;
					}
				});
				// pathItemPosts is a shared field reset on each pass. ToArray below copies it
				// within the same pass, before the next wait.
				pathItemPosts.Clear();
				pathItemPosts.Add(seatItemStartPos);
				// Only ids 101, 102 and 103 get a target point. Any other id leaves the path
				// holding just the start point.
				if (items[i].ItemId == 101)
				{
					pathItemPosts.Add(KuangBaoTrans.transform.position);
				}
				else if (items[i].ItemId == 102)
				{
					pathItemPosts.Add(BingDongTrans.transform.position);
				}
				else if (items[i].ItemId == 103)
				{
					pathItemPosts.Add(LingPaiTrans.transform.position);
				}
				
				Sequence seq = DOTween.Sequence();
				seq.Append(itemObj.transform.DOPath(pathItemPosts.ToArray(), 1, PathType.CatmullRom, PathMode.Sidescroller2D)); //路劲的时间
				seq.AppendCallback(() =>
				{
					leanItemObjPool.Despawn(itemObj);
				});
				yield return new WaitForSeconds(1.0f / items.Count);
			}
			//刷新背包
			BagComponent.Instance.GetBagInfos();
		}      
		
		
		/// <summary>
		/// 金币飞行（单个飞）
		/// </summary>
		/// <param name="startPos"></param>
		public void ShowCoin(Vector3 startPos)
		{
			// Sends one coin along a three-point curve to CoinTrans over 0.5 s. The middle point
			// sits 1 right of and 2 below the target, which bends the path.
			Debug.Log("CoinPostion-->"+CoinTrans.transform.position.ToString());
			Debug.Log("startPos-->"+startPos.ToString());
			// Z is forced to 0 so the path stays on the 2D plane.
			Vector3 seatCoinStartPos = new Vector3(startPos.x, startPos.y, 0);
			// Runs synchronously, so the buffer is copied before anything else can touch it.
			pathPosts.Clear();
			pathPosts.Add(seatCoinStartPos);
			pathPosts.Add(new Vector3(CoinTrans.position.x + 1, CoinTrans.position.y - 2, 0)); //画弧路劲的中点
			pathPosts.Add(CoinTrans.transform.position);
			
			GameObject coinObj = leanCoinObjPool.Spawn(seatCoinStartPos, Quaternion.identity);

			Sequence seq = DOTween.Sequence();
			seq.Append(coinObj.transform.DOPath(pathPosts.ToArray(), 0.5f, PathType.CatmullRom, PathMode.Sidescroller2D));//路劲的时间
			seq.AppendCallback(() =>
			{
				leanCoinObjPool.Despawn(coinObj);
			});
		}      
		
		/// <summary>
		/// 金币飞行（多个飞）
		/// </summary>
		/// <param name="startPos"></param>
		/// <param name="count"></param>
		public void ShowCoins(Vector3 startPos, int count)
		{
			IEnumeratorTool.StartCoroutine(OnShowCoins(startPos, count));
		}

		List<Vector3> pathPosts = new List<Vector3>();
		
		/// <summary>
		/// Spawns count coins spaced 0.5 / count seconds apart, so the last one starts within half
		/// a second. For count 5 they start 0.1 s apart. With count 0 only the sound plays.
		/// </summary>
		IEnumerator OnShowCoins(Vector3 startPos, int count)
		{
			Vector3 seatCoinStartPos = new Vector3(startPos.x, startPos.y, 0);

			// Each burst keeps its own path, since it is read again after every wait.
			List<Vector3> pathPosts = new List<Vector3>();
			pathPosts.Add(seatCoinStartPos);
			pathPosts.Add(CoinTrans.transform.position);

			// Bursts of 8 or more coins play the gold clip with argument 0.3; smaller bursts play
			// the victory clip with 0.8.
			if(count >= 8)
                ETModel.SoundComponent.Instance.PlayClip("Prefabs/Audio/gold", 0.3f);
            else
                ETModel.SoundComponent.Instance.PlayClip("Prefabs/Audio/victory", 0.8f);
			for (int i = 0; i < count; i++)
			{
				GameObject coinObj = leanCoinObjPool.Spawn(seatCoinStartPos, Quaternion.identity);

				Sequence seq = DOTween.Sequence();
				seq.Append(coinObj.transform.DOPath(pathPosts.ToArray(), 0.5f, PathType.CatmullRom, PathMode.Sidescroller2D));//路劲的时间
				seq.AppendCallback(() =>
				{
					leanCoinObjPool.Despawn(coinObj);
				});
				yield return new WaitForSeconds(0.5f / count);
			}
		}

		/// <summary>
		/// Clears Instance so later callers do not reach a disposed component.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
            Instance = null;
		}

	}
}
