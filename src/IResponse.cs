/*
 * Defines the response message contract plus shared constant tables: item opcodes,
 * connection-state strings, login and platform codes, message keys and UI type names. Responses
 * repeat the request's RpcId property and add an integer error code and a text message.
 */
namespace ETHotfix
{

	/// <summary>
	/// Extends IMessage; RpcId is the same integer property that IRequest declares.
	/// </summary>
	public interface IResponse: IMessage
	{
		int RpcId { get; set; }
		int Error { get; set; }
		string Message { get; set; }
	}
	
	
    /// <summary>
    /// Opcodes for item actions fill the consecutive range 21001 to 21006 and are declared as
    /// ushort.
    /// </summary>
    public static class ItemsOpcode
    {
        public const ushort Actor_StoreInfo_Req = 21001;
        public const ushort Actor_StoreInfo_Back = 21002;
        public const ushort Actor_ExchangeInfo = 21003;
        public const ushort Actor_ExchangeItem = 21004;
        public const ushort Actor_BagInfo = 21005;
        public const ushort Actor_UseItem = 21006;
        
    }
    
    
    /// <summary>
    /// Each value equals its own constant name.
    /// </summary>
    public static class KCPNetWorkState
    {
        public const string Connecting = "Connecting";
        public const string Disconnect = "Disconnect";
        public const string Connect = "Connect";
    }


    /// <summary>
    /// Login type codes run from 1 to 5, and no code uses 0.
    /// </summary>
    public static class LoginType
    {
        public const int Editor = 1;
        public const int Tourist = 2;
        public const int WeChat = 3;
        public const int Voucher = 4;
        public const int WechatCode = 5;
    }
    /// <summary>
    /// No member has an explicit value, so members number from 0 in declaration order: UpdateGold
    /// is 0 and UpdateRedDiamond is 1, so inserting a member shifts every later value.
    /// </summary>
    public enum Msg
    {
        UpdateGold,
        UpdateRedDiamond,
        LobbyMaps,
        CannonMultipleInfos,
        BatteryInfo,
        ChangeWindow,
        Emails,
        AttackMonster,
        AutoRefreshMonster,
        ManualRefreshMonster,
        UnLockCannonMultiple,
        EquipCannonMultiple,
        UnLockBattery,
        EquipBattery,
        HeroChangeWeapon,
        AutoAttackChange,
        UseItem,
        BatteryOrCannonChange,
        Actor_GetServerConfig,
        Task,
        FinishTask,
        AllExchangeInfo,
        AllBagInfo,
        OnekeyGetTaskReward,
        GetLivenessReward,
        Sign,
        SignReward,
        Rank,
        ExchangeItem,
        RefreshUI,
        RedPocketProgress,
        RedPocketReward,
        PayNewOrder,
        UserChargeDetails,
        UserFirstCharge,
        UserFirstChargeReward,
        LoginReward,
        OnlineRewardData,
        GetOnlineReward,
        ZhaoCaiInfo,
        GetZhaoCaiReward,
        GetCunQianBoxReward,
        GetCardInfo,
        GetCardReward,
        QueryChargeOrder,
        ReGetUserInfo,
        VipInfoGet,
        GlobalMessage,
        //点击的统计
        ClickCount,
    }
    /// <summary>
    /// Platform codes, with 0 reserved for None.
    /// </summary>
    public static class PlatformType
    {
        public const int None = 0;
        public const int Android = 1;
        public const int IOS = 2;
        public const int PC = 3;
    }
	
	
	/// <summary>
	/// UI type names, with each string equal to its constant name.
	/// </summary>
	public static class UIType
	{
		public const string Root = "Root";
		public const string UILogin = "UILogin";
		public const string UILobby = "UILobby";
	}
}
