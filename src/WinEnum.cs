namespace BDFramework.UI
{
    /// <summary>
    /// Window ids. The numbered ones are posted as ints on the ChangeWindow service.
    /// </summary>
    public enum WinEnum
    {
        Win_Login = 2,
        Win_LobbyMenu = 4,
        Win_Main = 5,
        Win_Map = 7,
        Win_Battery = 8,
        Win_Exchange = 9,
        Win_Pocket = 10,
        Win_CannonMultiple = 11,
        Win_Lobby = 20,
        Win_BuyItem,
        Win_DiscountStore,
        Win_Email,
        Win_FirstCharge,
        Win_Flying,
        Win_FuLi,
        Win_Get,
        Win_Help,
        Win_HeroInfos,
        Win_Novice,
        Win_Pay,
        Win_Popout,
        Win_Rank,
        Win_RedPocket,
        Win_Relief,
        Win_Setting,
        Win_Shop,
        Win_Task,
        Win_Vip,
    }

    /// <summary>
    /// UI messages; a message handled under one name and sent under another shares one value.
    /// </summary>
    public enum WinMsg
    {
        ShowGetItem = 5,
        ShowVipGetItem = 17,
        FrenzyCard = 20,
        FreezeCard,
        RedPacketMessage,
        ShowRedPacket = RedPacketMessage,
        ShowFuLiMessage,
        ShowFuLi = ShowFuLiMessage,
        NoviceMessage,
        Novice = NoviceMessage,
        ShowChargeInfo,
        ShowPayInfo = ShowChargeInfo,
        ShowDiscountChargeInfo,
        ShowDiscountInfo = ShowDiscountChargeInfo,
        ReliefGold,
        CunQianBox,
        CustomMessage,
        ExchangeMessage,
        FlyingText4Center2Top,
        ItemInfoMessage,
        OffLineInfo,
        ShowHeroInfos,
        Tips,
    }
}
