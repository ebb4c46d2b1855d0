/*
 * Applies a hero unlock reply: an error only shows its message as a tip; otherwise the kept hero
 * info takes the new state, the "BatteryUnLock" event runs, and the message is set under
 * Msg.BatteryOrCannonChange on the custom listener service.
 */
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 英雄解锁的回复
    /// </summary>
    [MessageHandler]
    public class Actor_BatteryUnLock_Handler : AMHandler<Actor_BatteryUnLock>
    {
        protected override async ETTask Run(Session session, Actor_BatteryUnLock message)
        {
            if (message.Error != ErrorCode.ERR_Success)
            {
                FlyingComponent.Instance.ShowTips(message.Message);
                return;
            }
            BatteryInfo battery = MapHelper.GetBatteryInfo(message.BatteryId);
            if (battery != null)
            {
                battery.IsUnLock = message.IsUnLock;
            }
            // Unlike the equip reply, an id with no kept info still raises the event and stores
            // the message.
            Game.EventSystem.Run("BatteryUnLock", (int)message.BatteryId, message.IsUnLock);
            DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.BatteryOrCannonChange);
            DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.BatteryOrCannonChange, message, true);
            await ETTask.CompletedTask;
        }
    }
}
