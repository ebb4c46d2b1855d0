/*
 * Keeps the monsters currently on screen, keyed by monster id, and reacts to server data pushed
 * through data listeners. Refresh messages destroy every tracked monster without rewards and spawn
 * new ones from prefab names. Attack responses shake the hit monster and, on death, start the coin
 * and drop sequence. An auto-attack flag and an item-driven attack period drive a coroutine loop
 * that keeps sending attack requests. Awake registers the listeners, InitAutoAttack starts the
 * loop, and Dispose stops it and empties the map.
 */
using ETModel;
using Lean.Pool;
using UnityEngine;
using System.Collections.Generic;
using BDFramework.DataListener;
using BDFramework.ResourceMgr;
using System.Threading;
using System.Collections;
using DG.Tweening;

namespace ETHotfix
{
    [ObjectSystem]
    public class MonsterComponentSystem : AwakeSystem<MonsterComponent>
    {
        public override void Awake(MonsterComponent self)
        {
            self.Awake();
        }
    }
    
    public class MonsterComponent : Component
    {
        public static MonsterComponent Instance { get; private set; }
        public LeanGameObjectPool lop;
        private bool IsAutoAttack = false;
        /// <summary>
        /// Holds the living monsters, keyed by MonsterId. An entry leaves this map when
        /// OnMonsterDead starts, before its death animation plays.
        /// </summary>
        private readonly Dictionary<long, MonsterET> idMonsters = new Dictionary<long, MonsterET>();
        private ETModel.TimerComponent AutoAttackTimer;
        private CancellationTokenSource tokenSource = new CancellationTokenSource();
        private CancellationToken cancelLogin;
        private int AutoAttackCoroutine;
        private int KuangBaoCoroutine;
        /// <summary>
        /// Attack periods are in milliseconds: 500 gives two requests a second and the boosted 125
        /// gives eight. currentAttackPeriod is the value AutoAttack reads.
        /// </summary>
        private int baseAttackPeriod = 500;
        private int KuangBaoAttackPeriod = 125;
        private int currentAttackPeriod = 500;
        public void Awake()
        {
            Instance = this;
            // The pool is added to this component's GameObject but left disabled.
            lop = GameObject.AddComponent<LeanGameObjectPool>();
            lop.enabled = false;
            #region 自动刷新怪物监听

            DataListenerTools.AddListener(DataListenerServer.Create("AutoRefreshMonster"), Msg.AutoRefreshMonster, (o)=> {
                // A refresh replaces all current monsters. isDead false means no coins and
                // an immediate destroy without a new-monster request.
                foreach (var monster in new List<MonsterET>(this.idMonsters.Values))
                {
                    IEnumeratorTool.StartCoroutine(OnMonsterDead(monster, false, IsAutoAttack));
                }
                Google.Protobuf.Collections.RepeatedField<Monster> data = o as Google.Protobuf.Collections.RepeatedField<Monster>;
                Debug.Log("收到自动刷新怪物消息。。。。Msg.AutoRefreshMonster:" + data.Count);
                foreach (var item in data)
                {
                    GameObject obj = BResources.Load<GameObject>(item.PrefabName);
                    Debug.Log("生成资源。。。。:" + obj);
                    GameObject monsterObj = UnityEngine.Object.Instantiate<GameObject>(obj);
                    // The server's MonsterId becomes the entity id, and the instantiated prefab is
                    // passed to MonsterET's Awake.
                    MonsterET monster = ComponentFactory.CreateWithId<MonsterET, GameObject>(item.MonsterId, monsterObj);
                    this.Add(monster, item);
                }
            }, -1);

            #endregion

            #region 手动刷新怪物监听

            DataListenerTools.AddListener(
                DataListenerServer.Create("ManualRefreshMonster"),
                Msg.ManualRefreshMonster, o=> {
                    // This does the same replacement as the automatic refresh, without the
                    // logging.
                    foreach (var monster in new List<MonsterET>(idMonsters.Values))
                    {
                        IEnumeratorTool.StartCoroutine(OnMonsterDead(monster, false, IsAutoAttack));
                    }
                
                    Google.Protobuf.Collections.RepeatedField<Monster> data = o as Google.Protobuf.Collections.RepeatedField<Monster>;
                
                    foreach (Monster item in data)
                    {
                        var monsterObj = UnityEngine.Object.Instantiate<GameObject>(BResources.Load<GameObject>(item.PrefabName));
                
                        MonsterET monster = ComponentFactory.CreateWithId<MonsterET, GameObject>(item.MonsterId, monsterObj);
                        this.Add(monster, item);
                    }
                }, -1);

            #endregion

            #region 攻击怪物监听

            DataListenerTools.AddListener(
                DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.AttackMonster,
                (Actor_AttackMonster response) => {
                    // MonsterET instances listen to this same message for damage text. This
                    // handler only covers shake and death, and it ignores ids no longer in the
                    // map, such as a monster that is already dying.
                    if (response.Error == ErrorCode.ERR_Success)
                    {
                        if (idMonsters.TryGetValue(response.MonsterId, out MonsterET monster))
                        {
                            monster.Shake();

                            if (response.IsDead)
                            {
                                IEnumeratorTool.StartCoroutine(OnMonsterDead(monster, true, IsAutoAttack));

                                // The drops fly from the monster's position.
                                if (response.DropItems != null && response.DropItems.Count > 0)
                                {
                                    FlyingComponent.Instance.ShowItemDrops(monster.MonsterObj.transform.position, response.DropItems);
                                }
                            }
                        }
                    }
                });

            #endregion

            #region 状态监听
            DataListenerTools.AddListener(
                DataListenerComponent.Instance.CustomDataListenerServer,
                Msg.AutoAttackChange, 
                    (state) => {
                        // MonsterET writes this when an attack fails, and also when a death
                        // animation pauses and then resumes auto attack. AutoAttack checks it on
                        // every pass.
                        IsAutoAttack = (bool)state;
                    });
            #endregion

            #region 使用狂暴道具监听

            DataListenerTools.AddListener(
                DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.UseItem,
                (Actor_UseItem useItem) => {
                    if (useItem.Error != ErrorCode.ERR_Success)
                    {
                        return;
                    }

                    // Item 101 switches to the fast period. Stopping the earlier timer first means
                    // a second use restarts the full duration, in seconds from useItem.Value,
                    // instead of the old timer cutting the boost short.
                    if (useItem.ItemId == 101)
                    {
                        currentAttackPeriod = KuangBaoAttackPeriod;
                        IEnumeratorTool.StopCoroutine(KuangBaoCoroutine);
                        KuangBaoCoroutine = IEnumeratorTool.StartCoroutine(OnCloseKuangBaoState((int)useItem.Value));
                    }
                });

            #endregion
        }

        public void InitAutoAttack()
        {
            // Stopping the previous loop keeps repeated calls from running two attack loops at
            // once.
            IEnumeratorTool.StopCoroutine(AutoAttackCoroutine);
            AutoAttackCoroutine = IEnumeratorTool.StartCoroutine(AutoAttack());
        }

        private IEnumerator OnCloseKuangBaoState(int time)
        {
            // After the given number of seconds the period falls back to 500 ms.
            yield return new WaitForSeconds(time);
            currentAttackPeriod = baseAttackPeriod;
        }

        /// <summary>
        /// 自动攻击
        /// </summary>
        private IEnumerator AutoAttack()
        {
            // This loops until the coroutine is stopped. When auto attack is off it still wakes
            // each period and skips sending.
            while (true)
            {
                if (IsAutoAttack)
                {
                    Actor_AttackMonster request = new Actor_AttackMonster();
                    SessionComponent.Instance.Session.Send(request);
                    ETModel.SoundComponent.Instance.PlayClip("Prefabs/Audio/attack", 0.3f);
                }
                // The period is read after each pass, so a boost or its end takes effect from the
                // next interval. For example, 500 / 1000f gives a 0.5 second wait.
                yield return new WaitForSeconds(currentAttackPeriod / 1000f);
            }
        }

        /// <summary>
        /// 怪物死亡
        /// </summary>
        /// <returns></returns>
        private IEnumerator OnMonsterDead(MonsterET monster, bool isDead = true, bool isAutoAttack = false)
        {
            // Clearing the click handler and removing the entry first keeps a dying monster from
            // being clicked or matched by later attack responses.
            monster.characterClick.OnMouseClick = null;
            idMonsters.Remove(monster.MonsterId);

            //抛出金币
            if (isDead)
            {
                // Gives one coin per five levels plus one, clamped to the range 2 to 15. Level 3
                // gives 1, which is raised to 2. Level 42 gives 9. Level 80 gives 17, which is
                // capped at 15.
                int coins = monster.MonsterLevel / 5 + 1;
                if (coins < 2)
                {
                    coins = 2;
                }
                if (coins > 15)
                {
                    coins = 15;
                }

                FlyingComponent.Instance.ShowCoins(monster.MonsterObj.transform.position, coins);
            }

            // MonsterET destroys its object and disposes itself, at once when isDead is false and
            // after the Dead animation otherwise.
            monster.PlayDeadAnim(isDead, isAutoAttack);
            yield return null;
        }
        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            base.Dispose();

            // Stops the auto-attack loop and forgets the tracked monsters, then clears the static
            // Instance.
            IEnumeratorTool.StopCoroutine(AutoAttackCoroutine);
            this.idMonsters.Clear();

            Instance = null;
        }

        public void Add(MonsterET monster, Monster monsterInfo)
        {
            monster.GameObject.transform.SetParent(this.GameObject.transform);
            monster.GameObject.transform.localPosition = new Vector3(0, 1.3f, 0);
            monster.MonsterObj.transform.localPosition = Vector3.zero;       
            monster.MonsterObj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);       
            monster.MonsterObj.SetActive(true);
            monster.MonsterId = monsterInfo.MonsterId;
            monster.MonsterLevel = monsterInfo.Level;
            // Dictionary.Add throws if this MonsterId is already tracked.
            this.idMonsters.Add(monsterInfo.MonsterId, monster);
            
            // Publishes the new monster's object under RefreshUI, adding the key before setting
            // its value.
            DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer,Msg.RefreshUI);
            DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.RefreshUI,monster.MonsterObj);
            
        }

        public int Count
        {
            // Counts the monsters alive and tracked, excluding any whose death has started.
            get { return this.idMonsters.Count; }
        }
    }
}
