/*
 * Wraps one spawned monster prefab as an entity. It finds the Spine body, click handler and bind
 * points, sends an attack request when the body is clicked outside the UI, and shows damage text
 * and hit effects when an attack response names its MonsterId. On death it plays an effect and
 * sound chosen by level and runs the Dead animation. It then destroys the prefab, asks the server
 * for a new monster and disposes itself. MonsterComponent creates it, sets MonsterId and
 * MonsterLevel after Awake, and calls Shake and PlayDeadAnim.
 */
using ETModel;
using Lean.Pool;
using UnityEngine;
using BDFramework.DataListener;
using BDFramework.ResourceMgr;
using DG.Tweening;
using Spine.Unity;
using Spine;
using System;


namespace ETHotfix
{
    [ObjectSystem]
    public class MonsterAwakeSystem : AwakeSystem<MonsterET, GameObject>
    {
        public override void Awake(MonsterET self, GameObject gameObject)
        {
            self.Awake(gameObject);
        }
    }

    public sealed class MonsterET : Entity
    {
        public CharacterClick characterClick;
        public GameObject MonsterObj;
        private Transform characterBody;
        public Transform Head;
        public Transform Body;
        public Transform Footer;
        private Tweener tweener;
        private DataListenerService dataListenerService;
        private SkeletonAnimation skeletonAnimation;
        public long MonsterId;
        public int MonsterLevel;
        private TrackEntry trackEntry;
        public void Awake(GameObject gameObject)
        {
            this.MonsterObj = gameObject;
            gameObject.transform.SetParent(this.GameObject.transform);
            // The prefab must have a child named body carrying CharacterClick and
            // SkeletonAnimation. Head, Body and Footer stay null when their bind paths are absent.
            this.characterBody = gameObject.transform.Find("body");
            this.characterClick = characterBody.GetComponent<CharacterClick>();
            this.skeletonAnimation = characterBody.GetComponent<SkeletonAnimation>();
            this.Head = gameObject.transform.Find("Binds/Head");
            this.Body = gameObject.transform.Find("Binds/Body");
            this.Footer = gameObject.transform.Find("Binds/Footer");
            
            characterClick.OnMouseClick += OnMouseClick;
            // Every live monster subscribes to every attack response and filters by id in
            // OnAttackerMonster. Dispose removes this subscription.
            DataListenerTools.AddListener<Actor_AttackMonster>(
                DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.AttackMonster,
                OnAttackerMonster);
        }


        private void OnAttackerMonster(Actor_AttackMonster response)
        {
            if (response.MonsterId != MonsterId)
            {
                return;
            }
            
            if (response.Error == ErrorCode.ERR_Success)
            {
                DamageTextFactory.Inst.ShowDamageText(response.Damage.ToString(),response.IsCrit, response.IsOneKill);

                // The hit effect follows the current cannon multiple, falling back to effect 1001
                // when none is set.
                if (BatteryComponent.Instance.CurrentCannonMultipleInfo != null)
                {
                    EffectFactory.Inst.ShowEffect(BatteryComponent.Instance.CurrentCannonMultipleInfo.Effect);
                }
                else
                {
                    EffectFactory.Inst.ShowEffect("1001");
                }
            }
            else
            {
                // Error 300102 requests a manual monster refresh. Any other error turns auto
                // attack off through AutoAttackChange, which MonsterComponent copies into its
                // flag. Both cases show the server's message as a tip.
                if (response.Error == 300102)
                {
                    SessionComponent.Instance.Session.Send(new Actor_ManualRefreshMonster());
                }
                else
                {
                    DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange);
                    DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange, false);
                }
                FlyingComponent.Instance.ShowTips(response.Message);
            }
        }


        private void OnMouseClick()
        {
            if (UITool.IsClickUI())
            {
                return;
            }

            // Sends the same empty attack request and plays the same sound as one AutoAttack step.
            Actor_AttackMonster request = new Actor_AttackMonster();
            SessionComponent.Instance.Session.Send(request);
            ETModel.SoundComponent.Instance.PlayClip("Prefabs/Audio/attack", 0.3f);
        }

        public void Shake()
        {
            // Killing the running tween and resetting the body position lets rapid hits restart
            // the pulse: the body scales to 0.6 over 0.1 s, then back to 0.5 over 0.1 s.
            tweener?.Kill();
            characterBody.localPosition = Vector3.zero;
            tweener = characterBody.DOScale(new Vector3(0.6f,0.6f,0.6f),0.1f).OnComplete(
                () => { characterBody.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.1f); });
        }

        public Vector3 Position
        {
            get { return GameObject.transform.position; }
            set { GameObject.transform.position = value; }
        }


        #region 播放死亡动画
        public void PlayDeadAnim(bool isDead = true, bool isAutoAttack = false)
        {
            if (isDead)
            {
                // The level picks the death effect and sound. Up to 20 uses the first tier, 21 to
                // 100 the second, and above 100 the third. For example, level 20 plays dead1 and
                // level 21 plays dead2.
                if (MonsterLevel <= 20)
                {
                    //Effect10000
                    EffectFactory.Inst.ShowEffect("10000");
                    ETModel.SoundComponent.Instance.PlayClip("Prefabs/Audio/dead1", 0.5f);
                }
                else if (MonsterLevel <= 100)
                {
                    //Effect10001
                    EffectFactory.Inst.ShowEffect("10001");
                    ETModel.SoundComponent.Instance.PlayClip("Prefabs/Audio/dead2", 0.5f);

                }
                else
                {
                    //10002
                    EffectFactory.Inst.ShowEffect("10002");
                    ETModel.SoundComponent.Instance.PlayClip("Prefabs/Audio/dead3", 0.5f);
                }

                //停止自动攻击
                if (isAutoAttack)
                {
                    DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange);
                    DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange, false);
                }

                //动画回调-切换动画
                skeletonAnimation.state.SetAnimation(0, "Dead", false).Complete += (p) =>
                {
                    UnityEngine.Object.DestroyImmediate(this.MonsterObj);
                    SessionComponent.Instance.Session.Send(new Actor_NewMonster());
                    if (isAutoAttack)
                    {
                        DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange);
                        DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange, true);
                    }
                    Dispose();
                };

            }
            else
            {
                // A removal without reward plays no effect or sound and sends no new-monster
                // request.
                UnityEngine.Object.DestroyImmediate(this.MonsterObj);
                Dispose();
            }
        }
        #endregion

        public override void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            // After the base dispose, the click handler and the attack listener are detached, so a
            // disposed monster stops reacting.
            base.Dispose();
            characterClick.OnMouseClick = null;

            characterBody = null;
            trackEntry = null;
            
            DataListenerTools.RemoveListener<Actor_AttackMonster>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.AttackMonster,
                OnAttackerMonster);
        }
    }
}
