/*
 * Keeps the latest red packet progress from the server and adds damage to it locally on each
 * successful attack response, so progress can be checked without waiting for another update. The
 * query methods read Progress directly, so a progress message must have arrived first. With
 * IsAutoGet on, the attack listener also sends a claim request once the threshold at index 2 is
 * reached.
 */
using BDFramework.DataListener;
using ETModel;
using Google.Protobuf;
using UnityEngine;
using UnityEngine.UI;

namespace ETHotfix
{
    [ObjectSystemAttribute]
    public class RedPacketComponentSystem : AwakeSystem<RedPacketComponent>
    {
        public override void Awake(RedPacketComponent self)
        {
            self.Awake();
        }
    }
    
    public class RedPacketComponent : Component
    {
        public static RedPacketComponent Instance;
        
        /// <summary>
        /// 红包进度
        /// </summary>
        public Actor_GetRedPocketProgress Progress;
        
        /// <summary>
        /// 是否自动领取红包
        /// </summary>
        public bool IsAutoGet;

        public void Awake()
        {
            Instance = this;
            DataListenerTools.AddListener<Actor_GetRedPocketProgress>(
                DataListenerComponent.Instance.ProtoDataListenerServer, Msg.RedPocketProgress, p =>
                {
                    // Each progress message replaces the stored object, dropping any damage added
                    // locally since the previous one.
                    Progress = p;
                });
            
            DataListenerTools.AddListener<Actor_AttackMonster>(
                DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AttackMonster, o =>
                {
                    if (o.Error == ErrorCode.ERR_Success)
                    {
                        // Damage credited per attack is the number of units in battle times the
                        // equipped cannon multiple's level, or times 10 when none is equipped; for
                        // example, 3 units at level 20 add 60.
                        var count = MapHelper.GetInBattleCount();
                        var harm = 10;
                        var cannonMultipleInfo = MapHelper.GetEquipedCannonMultipleInfo();
                        if (cannonMultipleInfo != null)
                        {
                            harm = (int)cannonMultipleInfo.Level;
                        }

                        if (Progress != null)
                        {
                            Progress.UserHarm += count * harm;
                            
                            //开启自动领取红包，判断能否领取
                            if (IsAutoGet)
                            {
                                if (IsIndexRedPacketCanGet(2))
                                {
                                    SessionComponent.Instance.Session.Send(new Actor_GetRedPocket {RedPocketProgress = 3});
                                }
                            }
                        }
                    }
                });
        }
        
        /// <summary>
        /// 获得可以领取红包的索引
        /// </summary>
        public long GetCanGetRedPacketIndex()
        {
            // Walks the thresholds in list order and returns the last index whose condition
            // UserHarm has met, stopping at the first unmet one; -1 means none is met. With
            // thresholds 100, 500 and 2000 and UserHarm 600, the result is 1.
            var progress = Progress;
            MapHelper.GetInBattleCount();
            MapHelper.GetEquipedCannonMultipleInfo();
            long index = -1;
            for (var j = 0; j < progress.RedPocketConfig.Count; j++)
            {
                var level = progress.RedPocketConfig[j].RedPocketCodition;
                if (progress.UserHarm < level)
                {
                    break;
                }

                index = j;
            }

            return index;
        }
        
        /// <summary>
        /// 获得可以领取红包所需的炮弹数量
        /// </summary>
        public long GetNeedAttackCount()
        {
            var progress = Progress;
            
            var count = MapHelper.GetInBattleCount();
            var harmInfo = MapHelper.GetEquipedCannonMultipleInfo() ?? new CannonMultipleInfo { Level = 10 };

            // If every threshold is already met, the loop leaves index at 2 and the count is
            // measured against that entry.
            int index = 2;
            for (var j = 0; j < progress.RedPocketConfig.Count; j++)
            {
                var level = progress.RedPocketConfig[j].RedPocketCodition;
                if (progress.UserHarm < level)
                {
                    index = j;
                    break;
                }
            }

            var harm = progress.UserHarm;
            var condition = progress.RedPocketConfig[index].RedPocketCodition;
            // Rounds the division up: with condition 1000, UserHarm 850 and 60 damage per attack,
            // 150/60 gives 2, the remainder 30 is positive, so 3 attacks are needed.
            var needCount = (condition - harm) / (count * harmInfo.Level);
            if (condition - harm - needCount * (count * harmInfo.Level) > 0)
            {
                needCount +=  1;
            }

            // A threshold already passed gives a negative quotient, which is reported as 0.
            needCount = needCount < 0 ? 0 : needCount;

            return needCount;
        }

        /// <summary>
        /// 获得可以领取红包所需的炮弹数量
        /// </summary>
        public long GetNeedAttackCount(int index)
        {
            var progress = Progress;
            
            var count = MapHelper.GetInBattleCount();
            var harmInfo = MapHelper.GetEquipedCannonMultipleInfo() ?? new CannonMultipleInfo { Level = 10 };

            var harm = progress.UserHarm;
            var condition = progress.RedPocketConfig[index].RedPocketCodition;
            // Same rounding as the overload above, but against the given index and without the
            // floor at zero, so a passed threshold yields zero or a negative count.
            var needCount = (condition - harm) / (count * harmInfo.Level);
            if (condition - harm - needCount * (count * harmInfo.Level) > 0)
            {
                needCount +=  1;
            }

            return needCount;
        }
        
        /// <summary>
        /// 检查相应的红包是否可以领取
        /// </summary>
        public bool IsIndexRedPacketCanGet(int index)
        {
            var progress = Progress;
            var level = progress.RedPocketConfig[index].RedPocketCodition;
            if (progress.UserHarm >= level)
            {
                return true;
            }

            return false;
        }
    }
}
