using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 英雄上阵/下阵的回复
    /// </summary>
    [MessageHandler]
    public class Actor_BatteryEquip_Handler : AMHandler<Actor_BatteryEquip>
    {
        protected override async ETTask Run(Session session, Actor_BatteryEquip message)
        {
            if (message.Error != ErrorCode.ERR_Success)
            {
                FlyingComponent.Instance.ShowTips(message.Message);
                return;
            }
            // The kept info changes first: the "BatteryInBattle" event's EquipBattery then places or
            // removes the hero, InBattle placing only a hero marked in battle, and the reward text
            // counts the heroes in battle.
            BatteryInfo battery = MapHelper.GetBatteryInfo(message.BatteryId);
            if (battery == null || battery.IsInBattle == message.IsInBattle)
            {
                return;
            }
            battery.IsInBattle = message.IsInBattle;
            Game.EventSystem.Run("BatteryInBattle", (int)message.BatteryId, message.IsInBattle);
            DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.BatteryOrCannonChange);
            DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.BatteryOrCannonChange, message, true);
            await ETTask.CompletedTask;
        }
    }
}
