/*
 * Manages a battle line of up to five hero seats. Awake sets the singleton and starts an
 * asynchronous load of the seat prefab, which becomes five BatterySeat entities. It also listens
 * for attack and weapon-change data. The BatteryLoadAll and BatteryInBattle events drive
 * LoadAllBattery, InBattle and UnInBattle, which create or dispose HeroET entities and record each
 * one's seat index in heroETs. The current weapon is shared by all placed heroes and is applied to
 * new ones. Placing heroes needs the seat load to have finished first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BDFramework.DataListener;
using BDFramework.ResourceMgr;
using BDFramework.UFlux;
using BDFramework.UI;
using Google.Protobuf.Collections;
using Lean.Pool;
using ETModel;
using UnityEngine;
using Assets.HeroEditor4D.Common.CharacterScripts;

namespace ETHotfix
{
	[ObjectSystem]
	public class BatteryComponentSystem : AwakeSystem<BatteryComponent>
	{
		public override void Awake(BatteryComponent self)
		{
			self.Awake();
		}
	}

	public class BatteryComponent : Component
	{
        #region 字段

        /// <summary>
        /// Five entries, one per seat. Only its Count is read, and that limits GetFreeSeat's search
        /// to seats 0 through 4.
        /// </summary>
        private List<int> heroIndexs = new List<int>() { 0 ,1 ,2 ,3 ,4 };

        /// <summary>
        /// Seat entities keyed 0 through 4 by child index in the seat prefab. The map stays empty
        /// until InitBatterySeat's load callback runs, so indexing it before then throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<long, BatterySeat> idBatterys = new Dictionary<long, BatterySeat>();

        /// <summary>
        /// Maps each placed hero to the seat index it occupies; GetFreeSeat reads these values to
        /// find a free seat.
        /// </summary>
        private readonly Dictionary<HeroET, int> heroETs=new Dictionary<HeroET, int>();

        /// <summary>
        /// Root of the instantiated seat prefab. It is null until the load callback runs and is
        /// kept inactive until LoadAllBattery first shows it.
        /// </summary>
        private GameObject batterySeatsObj;
        //对象池
        public Dictionary<long, LeanGameObjectPool> leanGameObjectPool = new Dictionary<long, LeanGameObjectPool>();

        #endregion

        #region 属性
        /// <summary>
        /// Set in Awake and reset to null in Dispose.
        /// </summary>
        public static BatteryComponent Instance { get; private set; }

        /// <summary>
        /// Prefab name under Prefabs/CannonMultiple/. It starts at "1" and changes only after a
        /// HeroChangeWeapon prefab loads successfully.
        /// </summary>
        public string CurrentWeapon = "1";
        /// <summary>
        /// Looked up from CurrentWeapon. Its PrefabPath picks the weapon sprite for heroes placed
        /// later; if it is null, heroes fall back to prefab "10".
        /// </summary>
        public CannonMultipleInfo CurrentCannonMultipleInfo;

        #endregion

        public void Awake()
        {
            Instance = this;
            InitBatterySeat();
             
             // On any AttackMonster data, each placed hero that has a Child plays its attack
             // animation. The payload itself is ignored.
             DataListenerTools.AddListener(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AttackMonster, (i) =>
             {
                 foreach (KeyValuePair<HeroET, int> keyValue in heroETs)
                 {
                     if (keyValue.Key.Child != null)
                     {
                         keyValue.Key.Child.GetComponent<CharacterAnimation>().Attack();
                     }
                 }
             });
            // Loads the named weapon prefab. Only if it exists does this record the path, copy its
            // sprite onto every hero's PrimaryWeapon renderer and refresh
            // CurrentCannonMultipleInfo. A missing prefab leaves all of them unchanged.
            DataListenerTools.AddListener(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.HeroChangeWeapon, (path) =>
            {
                BResources.AsyncLoad<GameObject>("Prefabs/CannonMultiple/" + path, (spr) =>
                {
                    if (spr != null)
                    {
                        CurrentWeapon = path.ToString();
                        foreach (KeyValuePair<HeroET, int> keyValue in heroETs)
                        {
                            Transform child = keyValue.Key.Child;
                            if (child != null)
                            {
                                child.Find("Back/UpperBody/ArmR/HandR/PrimaryWeapon").GetComponent<SpriteRenderer>().sprite = spr.GetComponent<SpriteRenderer>().sprite;
                            }
                        }
                        CurrentCannonMultipleInfo = MapHelper.GetCannonMultipleInfoByWeapon(CurrentWeapon);
                    }
                });
            });
            // Initial lookup for the default weapon, so heroes placed before any weapon change use
            // its info.
            CurrentCannonMultipleInfo = MapHelper.GetCannonMultipleInfoByWeapon(CurrentWeapon);

        }

        /// <summary>
        /// Clears the seat map and loads the seat prefab asynchronously. The callback instantiates
        /// the prefab at (0, 0.5, 0) under this component's GameObject, hides it, and wraps its
        /// first five children as seats 0 through 4. The prefab needs at least five children, or
        /// GetChild throws.
        /// </summary>
        private void InitBatterySeat()
        {
            idBatterys.Clear();
            BResources.AsyncLoad<GameObject>("Map/Battery/Batterys", (prefabBatterySeat) =>
            {
                
                batterySeatsObj = UnityEngine.Object.Instantiate(prefabBatterySeat, new Vector3(0, 0.5f, 0), Quaternion.identity, GameObject.transform);
                batterySeatsObj.SetActive(false);
                for (int i = 0; i < 5; i++)
                {
                    BatterySeat batterySeat = ComponentFactory.Create<BatterySeat, GameObject>(batterySeatsObj.transform.GetChild(i).gameObject);
                    idBatterys.Add(i, batterySeat);
                }
            });
        }

		/// <summary>
		/// Returns early if already disposed. Otherwise it disposes every seat, disables and
		/// immediately destroys each LeanGameObjectPool, clears both maps and resets the singleton.
		/// </summary>
		public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            base.Dispose();

            foreach (BatterySeat batterySeat in idBatterys.Values)
            {
                batterySeat.Dispose();
            }

            foreach (LeanGameObjectPool l in leanGameObjectPool.Values)
            {
                l.enabled = false;
                UnityEngine.Object.DestroyImmediate(l);
            }
            idBatterys.Clear();
            leanGameObjectPool.Clear();

            Instance = null;
        }

        /// <summary>
        /// Resolves the battery's info by id through MapHelper. It then places the hero when
        /// isInBattle is true and removes it otherwise.
        /// </summary>
        public void EquipBattery(int batteryId,bool isInBattle)
        {
            BatteryInfo battery = MapHelper.GetBatteryInfo(batteryId);
            if (isInBattle)
            {
                InBattle(battery);
            }
            else
            {
                UnInBattle(battery);
            }
        }
        /// <summary>
        /// 初始化进入你的场景所有战车
        /// </summary>
        /// <param name="batteries"></param>
        public void LoadAllBattery(RepeatedField<BatteryInfo> batteries)
        {
            // The seat root stays hidden until the first full load shows it.
            if (!batterySeatsObj.activeSelf)
            {
                batterySeatsObj.SetActive(true);
            }
            // Heroes are placed on seat i by their position in the list, so the list order decides
            // the seats. An entry past the fifth takes the lowest free seat.
            for (int i = 0; i < batteries.Count; i++)
            {
                var battery = batteries[i];

                // Only batteries that are both in battle and unlocked get a hero. For example, if
                // entry 1 is locked, seat 1 stays empty and entry 2 still goes to seat 2.
                if (battery.IsInBattle && battery.IsUnLock)
                {
                    int seat = idBatterys.ContainsKey(i) ? i : GetFreeSeat();
                    var prefabBattery = Resources.Load<GameObject>("Heros/" + battery.PrefabPath);
                    // The HeroET takes the battery id as its entity id, which is how UnInBattle
                    // finds it later.
                    var heroET = ComponentFactory.CreateWithId<HeroET, Transform>(battery.BatteryId, GameObject.transform);
                    heroET.GameObject.transform.position = idBatterys[seat].RoleTransf.position;
                    // The hero prefab is reparented under the HeroET at local zero, so it stands
                    // on the seat's Battery transform position.
                    GameObject go = UnityEngine.Object.Instantiate(prefabBattery, GameObject.transform);
                    go.transform.SetParent(heroET.GameObject.transform);
                    go.transform.localPosition = Vector3.zero;
                    heroETs.Add(heroET,seat);

                    // If no CannonMultipleInfo is known, the weapon falls back to prefab "10". The
                    // sprite is swapped in when the asynchronous load returns; a missing prefab
                    // keeps the hero's own weapon sprite.
                    var weaponPath = "10";
                    if (CurrentCannonMultipleInfo != null)
                    {
                        weaponPath = CurrentCannonMultipleInfo.PrefabPath;
                    }

                    BResources.AsyncLoad<GameObject>("Prefabs/CannonMultiple/" + weaponPath, (spr) =>
                    {
                        if (spr != null)
                        {
                            go.transform.Find("Back/UpperBody/ArmR/HandR/PrimaryWeapon").GetComponent<SpriteRenderer>().sprite = spr.GetComponent<SpriteRenderer>().sprite;
                        }
                    });
                    // A click that does not land on UI opens Win_HeroInfos on the center layer and
                    // sends it this entry's BatteryInfo. UnInBattle clears this handler.
                    go.GetComponent<CharacterClick>().OnMouseClick = () =>
                    {
                        if (UITool.IsClickUI())
                            return;
                        UIManager.Inst.ShowWindow(WinEnum.Win_HeroInfos, true, UILayer.Center);
                        UIMessageData mdHeroInfos = new UIMessageData(WinMsg.ShowHeroInfos, battery);
                        UIManager.Inst.SendMessage(WinEnum.Win_HeroInfos, mdHeroInfos);
                    };
                }
            }
        }

        /// <summary>
        /// Places one hero on the lowest free seat. It does nothing once five heroes are placed, or
        /// when the battery is not both in battle and unlocked. It neither shows the seat root nor
        /// sets a click handler.
        /// </summary>
        public void InBattle(BatteryInfo battery)
        {
            if(heroETs.Count >= 5)
            {
                return;
            }
            // GetFreeSeat only reads heroETs, so computing the seat before the eligibility check
            // has no side effect.
            int index = GetFreeSeat();
            if (battery.IsInBattle && battery.IsUnLock)
            {
                var heroET = ComponentFactory.CreateWithId<HeroET, Transform>(battery.BatteryId, GameObject.transform);
                heroET.GameObject.transform.position = idBatterys[index].RoleTransf.position;
                var prefabBattery = Resources.Load<GameObject>("Heros/" + battery.PrefabPath);
                GameObject go = UnityEngine.Object.Instantiate(prefabBattery, GameObject.transform);
                go.transform.SetParent(heroET.GameObject.transform);
                go.transform.localPosition = Vector3.zero;

                var weaponPath = "10";
                if (CurrentCannonMultipleInfo != null)
                {
                    weaponPath = CurrentCannonMultipleInfo.PrefabPath;
                }

                BResources.AsyncLoad<GameObject>("Prefabs/CannonMultiple/" + weaponPath, (spr) =>
                {
                    if (spr != null)
                    {
                        go.transform.Find("Back/UpperBody/ArmR/HandR/PrimaryWeapon").GetComponent<SpriteRenderer>().sprite = spr.GetComponent<SpriteRenderer>().sprite;
                    }
                });
                // The seat counts as taken only once this entry is added, which affects later
                // GetFreeSeat calls.
                heroETs.Add(heroET,index);
            }
        }

        /// <summary>
        /// Returns the lowest index from 0 to 4 that is not among heroETs' values. For example,
        /// with seats 0 and 2 taken it returns 1. It returns 0 when all five seats are taken.
        /// </summary>
        private int GetFreeSeat()
        {
            int seat = 0;
            for (int i = 0; i < heroIndexs.Count; i++)
            {
                if (!heroETs.Values.Contains(i))
                {
                    seat = i;
                    break;
                }
            }
            return seat;
        }

        /// <summary>
        /// Finds the placed hero whose entity id equals the battery id. It removes that hero from
        /// heroETs, which frees its seat for GetFreeSeat, then clears its click handler and
        /// disposes it. If no such hero is placed, it logs an error. The hero's Child must be set,
        /// because its CharacterClick is read.
        /// </summary>
        public void UnInBattle(BatteryInfo battery)
        {
            var hero = heroETs.Keys.ToList().Find((o) => { return o.Id == battery.BatteryId; });
            if (hero != null)
            {
                if (heroETs.TryGetValue(hero, out int index))
                {
                    heroETs.Remove(hero);
                    hero.Child.GetComponent<CharacterClick>().OnMouseClick = null;
                    hero.Dispose();
                }
            }
            else
            {
                UnityEngine.Debug.LogError("下阵没找到英雄");
            }

        }

        /// <summary>
        /// Returns null for an unknown seat id instead of throwing.
        /// </summary>
        public BatterySeat GetBattery(long id)
        {
            idBatterys.TryGetValue(id, out BatterySeat batterySeat);
            return batterySeat;
        }

        public void RemoveBattery(long id)
        {
            idBatterys.TryGetValue(id, out BatterySeat b);
            idBatterys.Remove(id);
            if (b != null)
            {
                b.Dispose();
            }
        }

        /// <summary>
        /// Drops the seat from the map but leaves its disposal to the caller.
        /// </summary>
        public void RemoveBatteryNoDispose(long id)
        {
            idBatterys.Remove(id);
        }

        /// <summary>
        /// Counts seats, not placed heroes. It is 0 until the seat prefab has loaded.
        /// </summary>
        public int Count
        {
            get
            {
                return idBatterys.Count;
            }
        }

        /// <summary>
        /// Returns a copy, so later changes to the map do not affect the returned array.
        /// </summary>
        public BatterySeat[] GetAllBattery()
        {
            return idBatterys.Values.ToArray();
        }

        public void UnLockBattery(int batteryId, bool isUnLock)
        {
            idBatterys.TryGetValue(batteryId, out BatterySeat battery);
        }
        /// <summary>
        /// Only sends the request; no local state changes here.
        /// </summary>
        public void SendUnLock(int batteryId, bool isUnLock)
        {
            Actor_BatteryUnLock request = new Actor_BatteryUnLock() { BatteryId = batteryId, IsUnLock = isUnLock };
            SessionComponent.Instance.Session.Send(request);
        }
	}

    /// <summary>
    /// Routes BatteryInBattle events, carrying a battery id and an in-battle flag, to the scene's
    /// BatteryComponent.
    /// </summary>
    [Event("BatteryInBattle")]
    public class BatteryEquipEvent_NotifyWatcher : AEvent<int,bool>
    {
        public override void Run(int batteryId,bool isInBattle)
        {
            Game.Scene.GetComponent<BatteryComponent>().EquipBattery(batteryId, isInBattle);
        }
    }

    /// <summary>
    /// Routes BatteryLoadAll events to LoadAllBattery after logging the entry count. The list order
    /// fixes each hero's seat.
    /// </summary>
    [Event("BatteryLoadAll")]
    public class BatteryLoadAllEvent_NotifyWatcher : AEvent<RepeatedField<BatteryInfo>>
    {
        public override void Run(RepeatedField<BatteryInfo> batterys)
        {
            BDebug.Log($"BatteryLoadAllEvent_NotifyWatcher:{batterys.Count}");
            Game.Scene.GetComponent<BatteryComponent>().LoadAllBattery(batterys);
        }
    }

    /// <summary>
    /// Forwards BatteryUnLock events to UnLockBattery.
    /// </summary>
    [Event("BatteryUnLock")]
    public class BatteryUnLockEvent_NotifyWatcher : AEvent<int,bool>
    {
        public override void Run(int batteryId, bool isUnLock)
        {
            Game.Scene.GetComponent<BatteryComponent>().UnLockBattery(batteryId, isUnLock);
        }
    }
}
