/*
 * Manages monster health bars drawn from a Lean object pool. AddProgress spawns a pooled bar,
 * wraps it in a ProgressBar entity created with the monster's id, and stores it keyed by the
 * message's MonsterId. ChangeInfo updates the fill and text from attack responses. RemoveProgress
 * returns the bar to the pool and disposes it once a response reports the monster dead.
 */
using System.Collections.Generic;
using Assets.ProgressBars.Scripts;
using BDFramework.ResourceMgr;
using ETModel;
using Lean.Pool;
using TMPro;
using UnityEngine;

namespace ETHotfix
{
    [ObjectSystemAttribute]
    public class ProgressBarAwakeSystem : AwakeSystem<ProgressBar, GameObject, Monster>
    {
        public override void Awake(ProgressBar self, GameObject gameObject, Monster monsterBuf)
        {
            self.Awake(gameObject, monsterBuf);
        }
    }

    public class ProgressBar : Entity
    {
        public GameObject ProgressObj;

        private GuiProgressBar guiProgressBar;

        private TMP_Text textMeshInfo;

        /// <summary>
        /// Starts full: the text shows the monster's HP as both current and maximum, and the bar
        /// value is 1.
        /// </summary>
        public void Awake(GameObject progressObj, Monster monsterBuf)
        {
            ProgressObj = progressObj;
            textMeshInfo = progressObj.transform.Find("info").GetComponent<TMP_Text>();
            textMeshInfo.text = $"{monsterBuf.HP} / {monsterBuf.HP}";
            guiProgressBar = progressObj.GetComponent<GuiProgressBar>();
            guiProgressBar.Value = 1f;
        }

        /// <summary>
        /// 修改信息显示
        /// </summary>
        /// <param name="response"></param>
        public void ChangeInfo(Actor_AttackMonster response)
        {
            // The fill is remaining HP over maximum HP, e.g. 30 of 120 gives 0.25; the float cast
            // avoids integer division.
            guiProgressBar.Value = response.MonsterVariationHp / (float)response.MonsterHp;
            textMeshInfo.text = $"{response.MonsterVariationHp} / {response.MonsterHp}";
        }

        /// <summary>
        /// Reads and writes the position of the entity's own GameObject, which carries the pooled
        /// bar parented under it.
        /// </summary>
        public Vector3 Position
        {
            get { return GameObject.transform.position; }
            set { GameObject.transform.position = value; }
        }

        public override void Dispose()
        {
            // A repeated Dispose returns early, so base.Dispose and the value reset run once per
            // bar.
            if (this.IsDisposed)
            {
                return;
            }

            base.Dispose();

            guiProgressBar.Value = 0;
        }
    }

    [ObjectSystemAttribute]
    public class ProgressBarComponentSystem : AwakeSystem<ProgressBarComponent>
    {
        public override void Awake(ProgressBarComponent self)
        {
            self.Awake();
        }
    }

    public class ProgressBarComponent : Component
    {
        public static ProgressBarComponent Instance { get; private set; }

        private Dictionary<long, ProgressBar> progressBars =
            new Dictionary<long, ProgressBar>();

        public LeanGameObjectPool progressPool;

        public void Awake()
        {
            Instance = this;
            progressPool = GameObject.AddComponent<LeanGameObjectPool>();
            // The pool stays disabled while it is configured and is enabled only after every
            // setting is in place.
            progressPool.enabled = false;
            var progressBarPath = "Map/ProgressBar/ProgressBar";

            progressPool.Prefab = BResources.Load<GameObject>(progressBarPath);
            progressPool.Notification = LeanGameObjectPool.NotificationType.IPoolable;
            // Five bars are created ahead of time and at most 30 are kept; with Recycle on, a
            // spawn beyond the capacity reuses an already spawned bar.
            progressPool.Preload = 5;
            progressPool.Capacity = 30;
            progressPool.Recycle = true;
            progressPool.Persist = false;
            progressPool.Stamp = false;
            progressPool.Warnings = false;
            progressPool.enabled = true;
        }

        /// <summary>
        /// 生成物体
        /// </summary>
        /// <param name="monster"></param>
        /// <param name="monsterBuf"></param>
        public GameObject AddProgress(MonsterET monster,Monster monsterBuf)
        {
            GameObject progressObj = progressPool.Spawn(Vector3.zero, Quaternion.identity, null);
            ProgressBar progressBar =
                ComponentFactory.CreateWithId<ProgressBar, GameObject,Monster>
                    (monster.Id, progressObj, monsterBuf);
            // The pooled object is parented under the entity's GameObject without keeping its
            // world position, and the entity is then moved to the monster's footer, so the bar
            // appears there.
            progressObj.transform.SetParent(progressBar.GameObject.transform, false);
            progressBar.GameObject.transform.position = monster.Footer.position;
            // Dictionary.Add throws if a bar for this MonsterId is already stored, so each monster
            // id must be added only once until it is removed.
            progressBars.Add(monsterBuf.MonsterId, progressBar);

            return progressObj;
        }

        /// <summary>
        /// 移除血条
        /// </summary>
        /// <param name="response"></param>
        public void RemoveProgress(Actor_AttackMonster response)
        {
            ProgressBar progressBar;
            if (progressBars.TryGetValue(response.MonsterId, out progressBar))
            {
                // Responses for monsters that are still alive leave the bar in place.
                if (response.IsDead)
                {
                    progressPool.Despawn(progressBar.ProgressObj);
                    progressBars.Remove(response.MonsterId);
                    progressBar.Dispose();
                }
            }
        }
        
        public override void Dispose()
        {
            base.Dispose();
            // Bars still tracked are disposed and the map is cleared when the component goes away.
            foreach (ProgressBar progressBar in progressBars.Values)
            {
                progressBar.Dispose();
            }
            progressBars.Clear();
            Instance = null;
        }
    }
}
