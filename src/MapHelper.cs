using System.Linq;
using BDFramework.DataListener;
using ETModel;
using Google.Protobuf.Collections;

namespace ETHotfix
{
    /// <summary>
    /// Map and match requests. The heroes (batteries) and cannon multiples the server gives at
    /// the start of a match are kept here; before that the lookups return null or 0.
    /// </summary>
    public static class MapHelper
    {
        public static RepeatedField<BatteryInfo> BatteryInfos;
        public static RepeatedField<CannonMultipleInfo> CannonMultipleInfos;

        public static async ETTask GetLobbyMapInfo()
        {
            G2C_GetLobbyMapInfo response = (G2C_GetLobbyMapInfo) await SessionComponent.Instance.Session.Call(new C2G_GetLobbyMapInfo());
            DataListenerService service = DataListenerServer.GetService("LobbyMaps");
            DataListenerTools.AddData(service, Msg.LobbyMaps);
            DataListenerTools.SetData(service, Msg.LobbyMaps, response.LobbyMaps);
        }

        public static async ETTask StartMatch(int map)
        {
            G2C_StartMatch response = (G2C_StartMatch) await SessionComponent.Instance.Session.Call(new C2G_StartMatch { MapId = map });
            if (response.Error != ErrorCode.ERR_Success)
            {
                FlyingComponent.Instance.ShowTips(response.Message);
                return;
            }
            // A new match (a log in as another user) first takes the last match's heroes off the
            // seats.
            if (BatteryInfos != null)
            {
                foreach (BatteryInfo battery in BatteryInfos.Where(b => b.IsInBattle && b.IsUnLock))
                {
                    BatteryComponent.Instance.UnInBattle(battery);
                }
            }
            BatteryInfos = response.BatteryInfos;
            CannonMultipleInfos = response.CannonMultipleInfos;
            Game.EventSystem.Run("BatteryLoadAll", BatteryInfos);
        }

        public static int GetInBattleCount()
        {
            return BatteryInfos == null ? 0 : BatteryInfos.Count(b => b.IsInBattle && b.IsUnLock);
        }

        public static CannonMultipleInfo GetEquipedCannonMultipleInfo()
        {
            return CannonMultipleInfos?.FirstOrDefault(c => c.IsEquip);
        }

        public static CannonMultipleInfo GetCannonMultipleInfoByWeapon(string weapon)
        {
            return CannonMultipleInfos?.FirstOrDefault(c => c.PrefabPath == weapon);
        }

        public static BatteryInfo GetBatteryInfo(long batteryId)
        {
            return BatteryInfos?.FirstOrDefault(b => b.BatteryId == batteryId);
        }

        /// <summary>
        /// Marks the cannon equipped and the others not; returns it, or null when it is unknown.
        /// </summary>
        public static CannonMultipleInfo EquipCannonMultiple(long cannonMultipleId)
        {
            CannonMultipleInfo equiped = CannonMultipleInfos?.FirstOrDefault(c => c.CannonMultipleId == cannonMultipleId);
            if (equiped != null)
            {
                foreach (CannonMultipleInfo c in CannonMultipleInfos)
                {
                    c.IsEquip = c == equiped;
                }
            }
            return equiped;
        }
    }
}
