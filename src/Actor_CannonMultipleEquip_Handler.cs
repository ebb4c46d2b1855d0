/*
 * Applies a cannon multiple equip reply: an error shows its message as a tip, otherwise MapHelper
 * equips the multiple, the "CannonMultipleEquip" event runs, the cannon's prefab path goes to
 * Msg.HeroChangeWeapon on the proto service and the reply itself to Msg.BatteryOrCannonChange on
 * the custom service.
 */
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 装备炮倍的回复
    /// </summary>
    [MessageHandler]
    public class Actor_CannonMultipleEquip_Handler : AMHandler<Actor_CannonMultipleEquip>
    {
        protected override async ETTask Run(Session session, Actor_CannonMultipleEquip message)
        {
            if (message.Error != ErrorCode.ERR_Success)
            {
                FlyingComponent.Instance.ShowTips(message.Message);
                return;
            }
            CannonMultipleInfo cannon = MapHelper.EquipCannonMultiple(message.CannonMultipleId);
            // When EquipCannonMultiple gives back no info, the reply ends with no event and
            // nothing stored.
            if (cannon == null)
            {
                return;
            }
            Game.EventSystem.Run("CannonMultipleEquip", (int)message.CannonMultipleId, true);
            // The heroes take the new weapon; BatteryComponent looks the cannon up by its prefab.
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.HeroChangeWeapon);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.HeroChangeWeapon, cannon.PrefabPath, true);
            DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.BatteryOrCannonChange);
            DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.BatteryOrCannonChange, message, true);
            await ETTask.CompletedTask;
        }
    }
}
