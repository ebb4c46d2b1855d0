/*
 * When a HeartbeatComponent wakes on a Session, two async loops start. One sends the shared empty
 * heartbeat message every ten seconds until the component is disposed. The other polls the SDK
 * network state every second and disposes the session when it reports zero.
 */
using System;
using ETModel;
namespace ETHotfix
{
    [ObjectSystem]
    public class HeartbeatComponentAwakeSystem
            : AwakeSystem<HeartbeatComponent>
    {
        public static C2G_Heartbeat heartBeat = new C2G_Heartbeat()
        {
        };
        public override async void Awake(HeartbeatComponent self)
        {
            Session session = self.Entity as Session;
            // This call is not awaited, so the network check runs alongside the heartbeat loop and
            // stops once the session is disposed.
            DetectionNetworkType(session);//网络状态检查
            while (!self.IsDisposed)
            {
                await ETModel.Game.Scene.GetComponent<ETModel.TimerComponent>().WaitAsync(10000);
                session.Send(heartBeat);
            }
        }
        public async void DetectionNetworkType(Session session)
        {
            while (!session.IsDisposed)
            {
                await ETModel.Game.Scene.GetComponent<ETModel.TimerComponent>().WaitAsync(1000);
                //判断网络状态
                if (ETModel.Single<ETModel.SdkMgr>.Ins.GetNetworkInfo() == 0)
                {
                    session.session.Error = 10050;
                    session.Dispose();
                }
            }
        }
    }

    public class HeartbeatComponent : Component
    {
    }
}
