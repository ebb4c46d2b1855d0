/*
 * A purchase window for two card items. A UI message picks the item, loads its icon and
 * background, and fills in the name, price, description and owned count. The quantity buttons move
 * the chosen count between 0 and a maximum set by the user's red diamonds. The buy button sends an
 * exchange request for that count. A listener registered in Init closes the window when a
 * successful reply names the displayed item, or shows the server's message on failure. itemId,
 * currentNum and maxCanBuyCount are the state these handlers share.
 */
using BDFramework.DataListener;
using BDFramework.ResourceMgr;
using BDFramework.UFlux;
using UnityEngine;
using UnityEngine.UI;
using BDFramework.UI;
using Google.Protobuf;

namespace ETHotfix
{
    [UIAttribute((int)WinEnum.Win_BuyItem, "Windows/UFlux/BuyItem/Window_BuyItem")]
    public class Window_BuyItem : AWindow
    {
        public Window_BuyItem(string path) : base(path)
        {

        }
        /// <summary>
        /// Item prefabs are loaded by appending the item id to this path, and quality backgrounds
        /// by appending a number.
        /// </summary>
        const string PREFAB_PATH = "Prefabs/Items/";
        const string BG_PATH = "Prefabs/Quality/";

        //按钮区
        [TransformPath("Head/btnClose")]
        private Button btnClose;
        
        [TransformPath("Footer/BuyBtn")]
        private Button BuyBtn;

        //道具信息区
        [TransformPath("Body/ItemInfo/IconBg")]
        private Image itemBg;
        
        [TransformPath("Body/ItemInfo/itemIcon")]
        private Image itemIcon;
        
        [TransformPath("Body/ItemInfo/Name")]
        private Text itemName;
        
        [TransformPath("Body/ItemInfo/Price")]
        private Text priceText;

        [TransformPath("Body/ItemInfo/Description")]
        private Text itemDescription;
        
        [TransformPath("Body/numCtrl/numIpt/Text")]
        private Text numIpt;
        
        [TransformPath("Body/numCtrl/minBtn")]
        private Button minBtn;
        
        [TransformPath("Body/numCtrl/maxBtn")]
        private Button maxBtn;
        
        [TransformPath("Body/numCtrl/addBtn")]
        private Button addBtn;
        
        [TransformPath("Body/numCtrl/minusBtn")]
        private Button minusBtn;
        
        [TransformPath("Footer/OwnNum/num")]
        private Text CurrentNum;
        
        /// <summary>
        /// 道具Id
        /// </summary>
        private int itemId;
        
        /// <summary>
        /// 最多可购买数量
        /// </summary>
        private int maxCanBuyCount;
        
        /// <summary>
        /// 购买数量
        /// </summary>
        private int currentNum = 1;
        
        /// <summary>
        /// Wires every button and the exchange reply listener; the quantity handlers refresh the
        /// price and count text only when an exchange entry for the current item is found.
        /// </summary>
        public override void Init()
        {
            base.Init();
            btnClose.onClick.AddListener(OnBtnClose);
            BuyBtn.onClick.AddListener(OnBuyBtnClick);
            minBtn.onClick.AddListener(() =>
            {
                // The minimum of 1 is applied only when at least one item is affordable; otherwise
                // the count stays as it is.
                if (maxCanBuyCount > 0)
                {
                    currentNum = 1;
                    var exchangeInfo = ExchangeComponent.Instance.GetExchangeInfoByItemId(itemId);
                    if (exchangeInfo != null)
                    {
                        // currentNum is 1 here, so the first branch applies; the same check in the
                        // other handlers shows the unit price, rather than a price of 0, when the
                        // count is 0.
                        if (currentNum > 0)
                        {
                            priceText.text = (currentNum * exchangeInfo.Num).ToString();
                        }
                        else
                        {
                            priceText.text = (exchangeInfo.Num).ToString();
                        }
                        
                        // The count is displayed as chosen over maximum, e.g. "3/11".
                        numIpt.text = currentNum.ToString() + "/" + maxCanBuyCount.ToString();
                    }
                }
            });
            maxBtn.onClick.AddListener(() =>
            {
                // Jumps straight to the maximum, which is 0 when nothing is affordable.
                currentNum = maxCanBuyCount;
                var exchangeInfo = ExchangeComponent.Instance.GetExchangeInfoByItemId(itemId);
                if (exchangeInfo != null)
                {
                    if (currentNum > 0)
                    {
                        priceText.text = (currentNum * exchangeInfo.Num).ToString();
                    }
                    else
                    {
                        priceText.text = (exchangeInfo.Num).ToString();
                    }
                    numIpt.text = currentNum.ToString() + "/" + maxCanBuyCount.ToString();
                }
            });
            addBtn.onClick.AddListener(() =>
            {
                // Increments stop at maxCanBuyCount.
                if (currentNum < maxCanBuyCount)
                {
                    currentNum += 1;
                    var exchangeInfo = ExchangeComponent.Instance.GetExchangeInfoByItemId(itemId);
                    if (exchangeInfo != null)
                    {
                        if (currentNum > 0)
                        {
                            priceText.text = (currentNum * exchangeInfo.Num).ToString();
                        }
                        else
                        {
                            priceText.text = (exchangeInfo.Num).ToString();
                        }
                        numIpt.text = currentNum.ToString() + "/" + maxCanBuyCount.ToString();
                    }
                }
            });
            minusBtn.onClick.AddListener(() =>
            {
                // The count can be lowered to 0, which the buy button then refuses with a tip.
                if (currentNum > 0)
                {
                    currentNum -= 1;
                    var exchangeInfo = ExchangeComponent.Instance.GetExchangeInfoByItemId(itemId);
                    if (exchangeInfo != null)
                    {
                        if (currentNum > 0)
                        {
                            priceText.text = (currentNum * exchangeInfo.Num).ToString();
                        }
                        else
                        {
                            priceText.text = (exchangeInfo.Num).ToString();
                        }
                        numIpt.text = currentNum.ToString() + "/" + maxCanBuyCount.ToString();
                    }
                }
            });

            DataListenerTools.AddListener<Actor_ExchangeItem>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.ExchangeItem, async p =>
                {
                    // A successful reply for a different item is ignored, while any failed reply
                    // shows its message even if it concerns another item.
                    if (p.Error == ErrorCode.ERR_Success && p.ItemInfo.ItemId == itemId)
                    {
                        Close();

                        FlyingComponent.Instance.ShowTips("兑换成功！");
                    }
                    else if (p.Error != ErrorCode.ERR_Success)
                    {
                        FlyingComponent.Instance.ShowTips(p.Message);
                    }
                });
        }
        
        public override void Open()
        {
            base.Open();
            // Opening resets the count to 1; the item handlers reset it too and then clamp it to
            // the maximum.
            currentNum = 1;
        }
        
        public override void Close()
        {
            base.Close();
        }
        
        private void OnBtnClose()
        {
            Close();
        }

        private void OnBuyBtnClick()
        {
            // A count of 0 sends nothing and shows a tip instead.
            if (currentNum > 0)
            {
                ExchangeInfo exchangeInfo = ExchangeComponent.Instance.GetExchangeInfoByItemId(itemId);
                // The request names the exchange entry for the current item and the chosen count;
                // the reply arrives through the listener registered in Init.
                SessionComponent.Instance.Session.Send(new Actor_ExchangeItem
                {
                    ExchangeId = exchangeInfo.ExchangeId,
                    ExchangeNum = currentNum
                });
            }
            else
            {
                FlyingComponent.Instance.ShowTips("无法兑换该道具");
            }
        }

        /// <summary>
        /// 狂暴卡
        /// </summary>
        /// <param name="msg"></param>
        [UIMessage((int) WinMsg.FrenzyCard)]
        void OnFrenzyCard(UIMessageData msg)
        {
            // Selects the item by its id; all later lookups and the reply check use this value.
            itemId = 101;
            currentNum = 1;
            // Icon and background load asynchronously and are applied in their callbacks, possibly
            // after the texts below are set; a missing prefab leaves the previous sprite.
            BResources.AsyncLoad<GameObject>(PREFAB_PATH + itemId, (spr) =>
            {
                if (spr != null)
                {
                    itemIcon.sprite = spr.GetComponent<SpriteRenderer>().sprite;
                }
            });
            
            BResources.AsyncLoad<GameObject>(BG_PATH + 4, (spr) =>
            {
                if (spr != null)
                {
                    itemBg.sprite = spr.GetComponent<SpriteRenderer>().sprite;
                }
            });
            
            itemName.text = "狂暴卡";
            var exchangeInfo = ExchangeComponent.Instance.GetExchangeInfoByItemId(itemId);
            var itemInfo = BagComponent.Instance.GetItemInfoByItemId(itemId);
            // Without an exchange entry, the price, description, limit, count text and owned count
            // keep whatever the window last showed.
            if (exchangeInfo != null)
            {
                if (currentNum > 0)
                {
                    priceText.text = (currentNum * exchangeInfo.Num).ToString();
                }
                else
                {
                    priceText.text = (exchangeInfo.Num).ToString();
                }
                itemDescription.text = "使用后极大得提升攻击速度，快速击杀怪物";
                // The maximum is the whole number of units the red diamonds pay for, capped at 50:
                // 230 diamonds at 20 each give 11, while 1200 give 60 and are capped to 50.
                maxCanBuyCount = (int)UserComponent.Instance.User.RedDiamond / (int)exchangeInfo.Num;
                maxCanBuyCount = maxCanBuyCount > 50 ? 50 : maxCanBuyCount;
                // With nothing affordable the maximum is 0, so the count drops to 0 and buying is
                // refused.
                if (currentNum > maxCanBuyCount)
                {
                    currentNum = maxCanBuyCount;
                }
                numIpt.text = currentNum.ToString() + "/" + maxCanBuyCount.ToString();
                // The owned count comes from the bag and shows 0 when the item is not in it.
                CurrentNum.text = itemInfo == null ? "0" : itemInfo.Num.ToString();
            }
        }
        
        /// <summary>
        /// 冰冻卡
        /// </summary>
        /// <param name="msg"></param>
        [UIMessage((int) WinMsg.FreezeCard)]
        void OnFreezeCard(UIMessageData msg)
        {
            // Same flow as the frenzy card handler, with its own item id, name and description.
            itemId = 102;
            currentNum = 1;
            BResources.AsyncLoad<GameObject>(PREFAB_PATH + itemId, (spr) =>
            {
                if (spr != null)
                {
                    itemIcon.sprite = spr.GetComponent<SpriteRenderer>().sprite;
                }
            });
            
            BResources.AsyncLoad<GameObject>(BG_PATH + 4, (spr) =>
            {
                if (spr != null)
                {
                    itemBg.sprite = spr.GetComponent<SpriteRenderer>().sprite;
                }
            });
            
            itemName.text = "冰冻卡";
            // The lookups run after itemId is set, so the exchange and bag entries belong to this
            // card.
            var exchangeInfo = ExchangeComponent.Instance.GetExchangeInfoByItemId(itemId);
            var itemInfo = BagComponent.Instance.GetItemInfoByItemId(itemId);
            if (exchangeInfo != null)
            {
                if (currentNum > 0)
                {
                    priceText.text = (currentNum * exchangeInfo.Num).ToString();
                }
                else
                {
                    priceText.text = (exchangeInfo.Num).ToString();
                }

                itemDescription.text = "使用后延缓某些怪物逃跑的时间";
                maxCanBuyCount = (int)UserComponent.Instance.User.RedDiamond / (int)exchangeInfo.Num;
                maxCanBuyCount = maxCanBuyCount > 50 ? 50 : maxCanBuyCount;
                // The count is clamped before it is shown, as for the frenzy card.
                if (currentNum > maxCanBuyCount)
                {
                    currentNum = maxCanBuyCount;
                }
                numIpt.text = currentNum.ToString() + "/" + maxCanBuyCount.ToString();

                CurrentNum.text = itemInfo == null ? "0" : itemInfo.Num.ToString();
            }
        }
    }
}
