namespace ETHotfix
{
    /// <summary>
    /// Currency item ids: gold is item 1 and red diamonds item 2.
    /// </summary>
    public enum ItemType
    {
        Gold = 1,
        Diamond = 2,
    }

    /// <summary>
    /// The card items Window_BuyItem sells, by item id.
    /// </summary>
    public enum ItemIdType
    {
        FrenzyCard = 101,
        FreezeCard = 102,
    }

    /// <summary>
    /// Tutorial steps of the exchange window; a step shows only after the one before it.
    /// </summary>
    public enum NoviceType
    {
        Win_Exchange_ScrollView = 14,
        Win_Exchange_Oil = 15,
        Win_Exchange_AddMoney = 16,
        Win_Exchange = 17,
    }

    public enum CardType
    {
        Week = 1,
        Month = 2,
    }
}
