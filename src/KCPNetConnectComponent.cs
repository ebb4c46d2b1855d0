/*
 * These are the awake systems for the KCP managers. The disconnect and state components forward to
 * their own Awake, and KCPUseManage attaches KCPStateManage and then KCPDisconnectDispose before
 * running its own Awake.
 */
using ETModel;
using System.Net.Sockets;
using UnityEngine;

namespace ETHotfix
{
    [ObjectSystem]
    public class KCPDisconnectDisposeAwakeSystem : AwakeSystem<KCPDisconnectDispose>
    {
        public override void Awake(KCPDisconnectDispose self)
        {
            self.Awake();
        }
    }
    /// <summary>
    /// 添加事件监听组件
    /// </summary>
    [ObjectSystem]
    public class KCPConnectStateEventAwakeSystem : AwakeSystem<KCPStateManage>
    {
        public override void Awake(KCPStateManage self)
        {
            self.Awake();
        }
    }


   /// <summary>
   /// kcp组件管理
   /// </summary>
    [ObjectSystem]
    public class KCPMgrComponentAwakeSystem : AwakeSystem<KCPUseManage>
    {
        public override void Awake(KCPUseManage self)
        {
            self.AddComponent<KCPStateManage>();//先添加状态-顺序问题
            self.AddComponent<KCPDisconnectDispose>();
            // This runs last, once both child components are attached.
            self.Awake();
        }
    }
}
