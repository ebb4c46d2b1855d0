using BDFramework.UFlux;
using BDFramework.UI;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// 连接管理: added to a logged-in Session; its children follow the connection's state and
    /// react when it goes away.
    /// </summary>
    public class KCPUseManage : Entity
    {
        public void Awake()
        {
            Session session = Entity as Session;
            KCPStateManage state = GetComponent<KCPStateManage>();
            KCPDisconnectDispose disconnectDispose = GetComponent<KCPDisconnectDispose>();
            state.State = session.IsDisposed ? KCPNetWorkState.Disconnect : KCPNetWorkState.Connect;
            session.session.Disposed += s =>
            {
                state.State = KCPNetWorkState.Disconnect;
                disconnectDispose.OnDisconnect(session);
            };
        }
    }

    /// <summary>
    /// 连接状态, one of the KCPNetWorkState values.
    /// </summary>
    public class KCPStateManage : Component
    {
        public string State;

        public void Awake()
        {
            State = KCPNetWorkState.Connecting;
        }
    }

    /// <summary>
    /// 掉线处理: shows the offline popout when the session in use is disposed; a session that a
    /// new log in has replaced goes quietly.
    /// </summary>
    public class KCPDisconnectDispose : Component
    {
        public void Awake()
        {
        }

        public void OnDisconnect(Session session)
        {
            if (SessionComponent.Instance.Session != session)
            {
                return;
            }
            Debug.Log("已掉线，弹窗 error:" + session.session.Error);
            UIManager.Inst.ShowWindow(WinEnum.Win_Popout, true, UILayer.Top);
            UIManager.Inst.SendMessage(WinEnum.Win_Popout, new UIMessageData(WinMsg.OffLineInfo, ""));
        }
    }
}
