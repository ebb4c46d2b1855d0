// The opcode of each message of HotfixMessage.proto and the interface it implements.
namespace ETHotfix
{
	[Message(HotfixOpcode.C2G_Heartbeat)]
	public partial class C2G_Heartbeat : IMessage {}

	[Message(HotfixOpcode.C2G_Login)]
	public partial class C2G_Login : IRequest {}

	[Message(HotfixOpcode.G2C_Login)]
	public partial class G2C_Login : IResponse {}

	[Message(HotfixOpcode.A1001_GetUserInfo_C2G)]
	public partial class A1001_GetUserInfo_C2G : IRequest {}

	[Message(HotfixOpcode.A1001_GetUserInfo_G2C)]
	public partial class A1001_GetUserInfo_G2C : IResponse {}

	[Message(HotfixOpcode.C2G_GetLobbyMapInfo)]
	public partial class C2G_GetLobbyMapInfo : IRequest {}

	[Message(HotfixOpcode.G2C_GetLobbyMapInfo)]
	public partial class G2C_GetLobbyMapInfo : IResponse {}

	[Message(HotfixOpcode.C2G_StartMatch)]
	public partial class C2G_StartMatch : IRequest {}

	[Message(HotfixOpcode.G2C_StartMatch)]
	public partial class G2C_StartMatch : IResponse {}

	[Message(HotfixOpcode.Actor_AttackBossMonster)]
	public partial class Actor_AttackBossMonster : IMessage {}

	[Message(HotfixOpcode.Actor_AttackMonster)]
	public partial class Actor_AttackMonster : IResponse {}

	[Message(ItemsOpcode.Actor_BagInfo)]
	public partial class Actor_BagInfo : IMessage {}

	[Message(HotfixOpcode.Actor_BatteryEquip)]
	public partial class Actor_BatteryEquip : IResponse {}

	[Message(HotfixOpcode.Actor_BatteryUnLock)]
	public partial class Actor_BatteryUnLock : IResponse {}

	[Message(HotfixOpcode.Actor_CannonMultipleEquip)]
	public partial class Actor_CannonMultipleEquip : IResponse {}

	[Message(ItemsOpcode.Actor_ExchangeInfo)]
	public partial class Actor_ExchangeInfo : IMessage {}

	[Message(ItemsOpcode.Actor_ExchangeItem)]
	public partial class Actor_ExchangeItem : IResponse {}

	[Message(HotfixOpcode.Actor_GamerReady_MeldaVex)]
	public partial class Actor_GamerReady_MeldaVex : IMessage {}

	[Message(HotfixOpcode.Actor_GetOnlineReward)]
	public partial class Actor_GetOnlineReward : IResponse {}

	[Message(HotfixOpcode.Actor_GetRedPocket)]
	public partial class Actor_GetRedPocket : IMessage {}

	[Message(HotfixOpcode.Actor_GetRedPocketProgress)]
	public partial class Actor_GetRedPocketProgress : IMessage {}

	[Message(HotfixOpcode.Actor_GetServerConfig)]
	public partial class Actor_GetServerConfig : IMessage {}

	[Message(HotfixOpcode.Actor_GetSign)]
	public partial class Actor_GetSign : IMessage {}

	[Message(HotfixOpcode.Actor_GetSignReward)]
	public partial class Actor_GetSignReward : IResponse {}

	[Message(HotfixOpcode.Actor_GetUserCardInfo)]
	public partial class Actor_GetUserCardInfo : IMessage {}

	[Message(HotfixOpcode.Actor_GetUserCardReward)]
	public partial class Actor_GetUserCardReward : IResponse {}

	[Message(HotfixOpcode.Actor_GetUserChargeDetails)]
	public partial class Actor_GetUserChargeDetails : IMessage {}

	[Message(HotfixOpcode.Actor_GetUserCunQianBoxInfo)]
	public partial class Actor_GetUserCunQianBoxInfo : IMessage {}

	[Message(HotfixOpcode.Actor_GetUserFirstCharge)]
	public partial class Actor_GetUserFirstCharge : IMessage {}

	[Message(HotfixOpcode.Actor_GetUserFirstChargeReward)]
	public partial class Actor_GetUserFirstChargeReward : IMessage {}

	[Message(HotfixOpcode.Actor_GetUserMail)]
	public partial class Actor_GetUserMail : IMessage {}

	[Message(HotfixOpcode.Actor_GetUserTask)]
	public partial class Actor_GetUserTask : IMessage {}

	[Message(HotfixOpcode.Actor_GetUserZhaoCaiInfo)]
	public partial class Actor_GetUserZhaoCaiInfo : IMessage {}

	[Message(HotfixOpcode.Actor_GetZhaoCaiReward)]
	public partial class Actor_GetZhaoCaiReward : IResponse {}

	[Message(HotfixOpcode.Actor_GlobalMessage)]
	public partial class Actor_GlobalMessage : IMessage {}

	[Message(HotfixOpcode.Actor_ManualRefreshMonster)]
	public partial class Actor_ManualRefreshMonster : IMessage {}

	[Message(HotfixOpcode.Actor_NewMonster)]
	public partial class Actor_NewMonster : IMessage {}

	[Message(HotfixOpcode.Actor_OnkeyGetTaskReward)]
	public partial class Actor_OnkeyGetTaskReward : IMessage {}

	[Message(HotfixOpcode.Actor_OnlineRewardData)]
	public partial class Actor_OnlineRewardData : IMessage {}

	[Message(HotfixOpcode.Actor_PayNewOrder)]
	public partial class Actor_PayNewOrder : IResponse {}

	[Message(HotfixOpcode.Actor_QueryChargeOrder)]
	public partial class Actor_QueryChargeOrder : IResponse {}

	[Message(HotfixOpcode.Actor_ReliefRewardInfo)]
	public partial class Actor_ReliefRewardInfo : IMessage {}

	[Message(HotfixOpcode.Actor_UpdateUserGold)]
	public partial class Actor_UpdateUserGold : IMessage {}

	[Message(HotfixOpcode.Actor_UpdateUserRedDiamond)]
	public partial class Actor_UpdateUserRedDiamond : IMessage {}

	[Message(ItemsOpcode.Actor_UseItem)]
	public partial class Actor_UseItem : IResponse {}

	[Message(HotfixOpcode.User)]
	public partial class User : IMessage {}

	[Message(HotfixOpcode.ItemInfo)]
	public partial class ItemInfo : IMessage {}

	[Message(HotfixOpcode.Monster)]
	public partial class Monster : IMessage {}

	[Message(HotfixOpcode.MonsterConfigData)]
	public partial class MonsterConfigData : IMessage {}

	[Message(HotfixOpcode.BatteryInfo)]
	public partial class BatteryInfo : IMessage {}

	[Message(HotfixOpcode.CannonMultipleInfo)]
	public partial class CannonMultipleInfo : IMessage {}

	[Message(HotfixOpcode.ExchangeInfo)]
	public partial class ExchangeInfo : IMessage {}

	[Message(HotfixOpcode.LobbyMapInfo)]
	public partial class LobbyMapInfo : IMessage {}

	[Message(HotfixOpcode.VipData)]
	public partial class VipData : IMessage {}

	[Message(HotfixOpcode.ProtoUserMail)]
	public partial class ProtoUserMail : IMessage {}

	[Message(HotfixOpcode.RedPocketConfigData)]
	public partial class RedPocketConfigData : IMessage {}

	[Message(HotfixOpcode.SignConfig)]
	public partial class SignConfig : IMessage {}

	[Message(HotfixOpcode.CardData)]
	public partial class CardData : IMessage {}

	[Message(HotfixOpcode.OnlineRewardItem)]
	public partial class OnlineRewardItem : IMessage {}

	[Message(HotfixOpcode.TaskInfo)]
	public partial class TaskInfo : IMessage {}

	[Message(HotfixOpcode.Actor_GetUserRank)]
	public partial class Actor_GetUserRank : IMessage {}

	[Message(HotfixOpcode.RankInfo)]
	public partial class RankInfo : IMessage {}

	public static partial class HotfixOpcode
	{
		/// <summary>
		/// The values run consecutively from 10001 to 10058 with no gaps or repeats. Each is a
		/// ushort, so it fits the 2-byte field that Session writes little-endian. For example,
		/// 10001 is 0x2711 and goes out as the bytes 0x11 then 0x27.
		/// </summary>
		public const ushort C2G_Heartbeat = 10001;
		/// <summary>
		/// Bound to the IRequest C2G_Login. Its IResponse, G2C_Login, takes the next value, 10003.
		/// </summary>
		public const ushort C2G_Login = 10002;
		public const ushort G2C_Login = 10003;
		/// <summary>
		/// Same pairing: the IRequest A1001_GetUserInfo_C2G here, and the IResponse
		/// A1001_GetUserInfo_G2C at 10005.
		/// </summary>
		public const ushort A1001_GetUserInfo_C2G = 10004;
		public const ushort A1001_GetUserInfo_G2C = 10005;
		/// <summary>
		/// The IRequest C2G_GetLobbyMapInfo is here, and its IResponse G2C_GetLobbyMapInfo is at
		/// 10007.
		/// </summary>
		public const ushort C2G_GetLobbyMapInfo = 10006;
		public const ushort G2C_GetLobbyMapInfo = 10007;
		/// <summary>
		/// C2G_StartMatch and G2C_StartMatch at 10009 are the last request/response pair. The
		/// Actor_ entries that follow run in alphabetical order.
		/// </summary>
		public const ushort C2G_StartMatch = 10008;
		public const ushort G2C_StartMatch = 10009;
		/// <summary>
		/// Bound to an IMessage, while Actor_AttackMonster at 10011 is declared an IResponse.
		/// </summary>
		public const ushort Actor_AttackBossMonster = 10010;
		public const ushort Actor_AttackMonster = 10011;
		/// <summary>
		/// Actor_BagInfo would sort just before this entry, but its declaration takes
		/// ItemsOpcode.Actor_BagInfo, so it has no value in this run.
		/// </summary>
		public const ushort Actor_BatteryEquip = 10012;
		public const ushort Actor_BatteryUnLock = 10013;
		public const ushort Actor_CannonMultipleEquip = 10014;
		/// <summary>
		/// Actor_ExchangeInfo and Actor_ExchangeItem would sort just before this entry, but they
		/// also take ItemsOpcode values.
		/// </summary>
		public const ushort Actor_GamerReady_MeldaVex = 10015;
		/// <summary>
		/// Bound to an IResponse, as are the Battery and CannonMultiple entries above.
		/// </summary>
		public const ushort Actor_GetOnlineReward = 10016;
		/// <summary>
		/// Actor_GetRedPocket and Actor_GetRedPocketProgress, at 10018, are both IMessage types.
		/// </summary>
		public const ushort Actor_GetRedPocket = 10017;
		public const ushort Actor_GetRedPocketProgress = 10018;
		public const ushort Actor_GetServerConfig = 10019;
		/// <summary>
		/// Actor_GetSign is an IMessage, and its reward entry at 10021 is an IResponse.
		/// </summary>
		public const ushort Actor_GetSign = 10020;
		public const ushort Actor_GetSignReward = 10021;
		/// <summary>
		/// Card info is an IMessage, and the card reward at 10023 is an IResponse.
		/// </summary>
		public const ushort Actor_GetUserCardInfo = 10022;
		public const ushort Actor_GetUserCardReward = 10023;
		public const ushort Actor_GetUserChargeDetails = 10024;
		public const ushort Actor_GetUserCunQianBoxInfo = 10025;
		public const ushort Actor_GetUserFirstCharge = 10026;
		/// <summary>
		/// Actor_GetUserFirstChargeReward is declared an IMessage, not an IResponse like the sign
		/// and card rewards.
		/// </summary>
		public const ushort Actor_GetUserFirstChargeReward = 10027;
		public const ushort Actor_GetUserMail = 10028;
		public const ushort Actor_GetUserTask = 10029;
		/// <summary>
		/// Actor_GetUserZhaoCaiInfo is an IMessage, and Actor_GetZhaoCaiReward at 10031 is an
		/// IResponse.
		/// </summary>
		public const ushort Actor_GetUserZhaoCaiInfo = 10030;
		public const ushort Actor_GetZhaoCaiReward = 10031;
		public const ushort Actor_GlobalMessage = 10032;
		public const ushort Actor_ManualRefreshMonster = 10033;
		public const ushort Actor_NewMonster = 10034;
		/// <summary>
		/// Actor_OnkeyGetTaskReward is declared an IMessage.
		/// </summary>
		public const ushort Actor_OnkeyGetTaskReward = 10035;
		public const ushort Actor_OnlineRewardData = 10036;
		/// <summary>
		/// Actor_PayNewOrder here and Actor_QueryChargeOrder at 10038 are both IResponse types.
		/// </summary>
		public const ushort Actor_PayNewOrder = 10037;
		public const ushort Actor_QueryChargeOrder = 10038;
		public const ushort Actor_ReliefRewardInfo = 10039;
		public const ushort Actor_UpdateUserGold = 10040;
		/// <summary>
		/// This is the last entry of the alphabetical Actor_ run.
		/// </summary>
		public const ushort Actor_UpdateUserRedDiamond = 10041;
		/// <summary>
		/// Actor_UseItem would sort just before this entry, but it takes an ItemsOpcode value. From
		/// here on the types have no C2G, G2C or Actor_ prefix, and each is declared an IMessage.
		/// </summary>
		public const ushort User = 10042;
		public const ushort ItemInfo = 10043;
		public const ushort Monster = 10044;
		public const ushort MonsterConfigData = 10045;
		public const ushort BatteryInfo = 10046;
		public const ushort CannonMultipleInfo = 10047;
		/// <summary>
		/// Bound to ExchangeInfo, which is a different type from Actor_ExchangeInfo; that one gets
		/// its number from ItemsOpcode.
		/// </summary>
		public const ushort ExchangeInfo = 10048;
		public const ushort LobbyMapInfo = 10049;
		public const ushort VipData = 10050;
		public const ushort ProtoUserMail = 10051;
		public const ushort RedPocketConfigData = 10052;
		public const ushort SignConfig = 10053;
		public const ushort CardData = 10054;
		public const ushort OnlineRewardItem = 10055;
		public const ushort TaskInfo = 10056;
		/// <summary>
		/// Actor_GetUserRank sits among the unprefixed types rather than in the alphabetical Actor_
		/// run, but it is still declared an IMessage.
		/// </summary>
		public const ushort Actor_GetUserRank = 10057;
		/// <summary>
		/// This is the highest value here, so 10059 is the next number that keeps the run unbroken.
		/// </summary>
		public const ushort RankInfo = 10058;
	}
}
