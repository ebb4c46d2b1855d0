/*
 * Runs an exchange shop window with two two-column scroll lists, one for gold offers and one for
 * prop offers, and only one of them is visible at a time. Init hides the tips panel and the prop
 * list, then wires buttons, novice-guide targets and three listeners. Each Msg.AllExchangeInfo
 * reply is stored on ExchangeComponent and passed to SetData. SetData splits the offers by reward
 * item id and sizes both lists. Each list then builds its rows through OnGetGoldByIndex or
 * OnGetPropByIndex, and a pay button opens Win_Popout carrying the chosen offer.
 */
using System.Collections.Generic;
using System.Linq;
using BDFramework.DataListener;
using BDFramework.ResourceMgr;
using BDFramework.UFlux;
using BDFramework.UI;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;
using Transform = UnityEngine.Transform;

namespace ETHotfix
{
    // 视图需要继承AWindow
    // 添加UI特性，告知UI管理器这个视图的名称和路径关系
    [UIAttribute((int) WinEnum.Win_Exchange, "Windows/UFlux/Exchange/Window_Exchange")]
    public class Window_Exchange : AWindow
    {
        //瀑布流组件
        private bool _isGoldLoopListViewInit = false;
        /// <summary>
        /// Both list components are fetched in Init, so SetData and the index callbacks must not
        /// run before Init.
        /// </summary>
        LoopListView2 goldLoopListView2;
        LoopListView2 propLoopListView2;
        
        /// <summary>
        /// The panel switch toggles the parent of each button rather than the button itself, so the
        /// pressed button's container disappears and the other one appears.
        /// </summary>
        [TransformPath(path = "Shop/Meun/GoldBtn/BtnName")]
        public Button ItemBtn;

        [TransformPath(path = "Shop/Meun/ItemBtn/BtnName")]
        public Button GoldBtn;

        [TransformPath(path = "ScrollView_Gold")]
        public Transform ScrollView_Gold;

        [TransformPath(path = "ScrollView_Item")]
        public Transform ScrollView_Prop;

        //返回按钮
        [TransformPath(path = "Head/btnClose")]
        public Button btnClose;

        //兑换信息
        private List<ExchangeInfo> goldItemInfos;
        /// <summary>
        /// These two lists are replaced, not refilled, on every later SetData, so code holding an
        /// older list keeps the older offers.
        /// </summary>
        private List<ExchangeInfo> propItemInfos;
        //兑换金币的Id起始值
        private int startGoldExchangeId;
        //道具兑换的Id是从100开始的，需要减去对应Id
        private int startItemExchangeId = 100;

        [TransformPath(path = "Info")]
        public Transform TipsInfo;
        [TransformPath(path = "Info/Main/ON/ONButton")]
        public Button btnOkInfoBtn;
        /// <summary>
        /// Once set, this stays true for the life of the window, so the tips panel pops up at most
        /// once per window instance.
        /// </summary>
        private bool IsShowTips;

        public Window_Exchange(string path) : base(path)
        {
        }

        public Window_Exchange(Transform transform) : base(transform)
        {
        }

        public override void Init()
        {
            base.Init();
            // The gold list is the default view because the prop list starts hidden here.
            TipsInfo.gameObject.SetActive(false);
            ScrollView_Prop.gameObject.SetActive(false);
            goldItemInfos = new List<ExchangeInfo>();
            propItemInfos = new List<ExchangeInfo>();

            //切换窗口事件
            DataListenerTools.AddListener(DataListenerServer.Create("ChangeWindow"), Msg.ChangeWindow, OnChangeWindowListener);
            
            // GetComponent gives null if the scroll object lacks a LoopListView2, and the later
            // InitListView call would then throw.
            goldLoopListView2 = ScrollView_Gold.GetComponent<LoopListView2>();
            propLoopListView2 = ScrollView_Prop.GetComponent<LoopListView2>();
            //关闭界面
            this.btnClose.onClick.AddListener(() =>
            {
                Close();
                // The novice step runs after Close, so the guide advances only when the user
                // leaves through the close button.
                NoviceComponent.Instance.ShowNoviceStep((int)NoviceType.Win_Exchange);
            });

            GoldBtn.onClick.AddListener(() =>
            {
                // A press while the gold list is already showing does nothing, so the two
                // containers never both show or both hide.
                if(ScrollView_Gold.gameObject.activeSelf) return;
                if(ScrollView_Prop.gameObject.activeSelf) ScrollView_Prop.gameObject.SetActive(false);

                ScrollView_Gold.gameObject.SetActive(true);
                ItemBtn.transform.parent.gameObject.SetActive(true);
                GoldBtn.transform.parent.gameObject.SetActive(false);
            });
            
            ItemBtn.onClick.AddListener(() =>
            {
                // This mirrors the gold handler; pressing again while props show returns early.
                if(ScrollView_Prop.gameObject.activeSelf) return;
                if(ScrollView_Gold.gameObject.activeSelf) ScrollView_Gold.gameObject.SetActive(false);
                
                ScrollView_Prop.gameObject.SetActive(true);
                ItemBtn.transform.parent.gameObject.SetActive(false);
                GoldBtn.transform.parent.gameObject.SetActive(true);
            });
            
            DataListenerTools.AddListener<Actor_ExchangeItem>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.ExchangeItem, p =>
                {
                    // On any error code, only the server message is shown, and neither bag nor
                    // offer data is touched.
                    if (p.Error == ErrorCode.ERR_Success)
                    {
                        FlyingComponent.Instance.ShowTips("兑换成功！");
                        //兑换道具
                        if (p.ItemInfo.ItemId > 100)
                        {
                            // A reward item id above 100 is treated as a bag item: its count is
                            // updated locally, then the full ItemInfos list is published under
                            // Msg.AllBagInfo so bag listeners see it.
                            BagComponent.Instance.ItemNumChange((int)p.ItemInfo.ItemId, (int)p.ItemInfo.Num);
                            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AllBagInfo);
                            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.AllBagInfo,BagComponent.Instance.ItemInfos);
                        }
                        
                        //刷新兑换信息
                        ExchangeComponent.Instance.GetExchangeInfo();
                        // Exchange ids 101 to 109 inclusive open the tips panel; for example, id
                        // 105 opens it on the first success and is ignored afterwards because
                        // IsShowTips is then true.
                        if (p.ExchangeId >= 101 && p.ExchangeId <= 109)
                        {
                            if (IsShowTips == false)
                            {
                                // The panel is closed only by btnOkInfoBtn, not by this handler.
                                TipsInfo.gameObject.SetActive(true);
                                IsShowTips = true;
                            }
                        }
                    }
                    else
                    {
                        FlyingComponent.Instance.ShowTips(p.Message);
                    }
                });

            DataListenerTools.AddListener<Actor_ExchangeInfo>(DataListenerComponent.Instance.ProtoDataListenerServer,
            Msg.AllExchangeInfo, o =>
                {
                    // The reply is stored before SetData because SetData reads the offers from
                    // ExchangeComponent rather than from the message.
                    ExchangeComponent.Instance.ExchangeInfos = o.ExchangeInfos;
                    SetData();
                });
            
            //新手引导
            NoviceComponent.Instance.SetStepGameObjectAndAction((int)NoviceType.Win_Exchange_ScrollView, Transform.Find("bg").gameObject, null);
            // Transform.Find returns null when a child is missing, so "bg", "NoviceGo1" and
            // "NoviceGo2" must exist under this window or .gameObject throws here.
            NoviceComponent.Instance.SetStepGameObjectAndAction((int)NoviceType.Win_Exchange_Oil, Transform.Find("NoviceGo1").gameObject, null);
            NoviceComponent.Instance.SetStepGameObjectAndAction((int)NoviceType.Win_Exchange_AddMoney, Transform.Find("NoviceGo2").gameObject, null);
            
            btnOkInfoBtn.onClick.AddListener(() =>
            {
                TipsInfo.gameObject.SetActive(false);
            });
        }

        //设置数据
        private void SetData()
        {
            // The first call builds both lists with InitListView and later calls only resize them,
            // because the lists are bound to their callbacks once.
            if (_isGoldLoopListViewInit == false)
            {
                goldItemInfos.Clear();
                propItemInfos.Clear();
                // Gold offers are the entries whose item id is 1, and prop offers are those whose
                // item id is 4.
                goldItemInfos = ExchangeComponent.Instance.ExchangeInfos.ToList().FindAll(o => o.ItemInfo.ItemId == 1);
                // Offers whose item id is neither 1 nor 4 land in neither list and are never
                // shown.
                propItemInfos = ExchangeComponent.Instance.ExchangeInfos.ToList().FindAll(o => o.ItemInfo.ItemId == 4);

                // Each row of the list holds two offers, so the row count is (Count + 1)/2. For
                // example, 5 offers give 3 rows and 6 offers give 3 rows. A half-empty last row
                // gets its free slot hidden in the index callback.
                goldLoopListView2.InitListView((goldItemInfos.Count + 1)/2, OnGetGoldByIndex);
                // RefreshAllShownItem calls the index callbacks again for the visible rows, which
                // redraws prices, stock and the CanExchange marks.
                goldLoopListView2.RefreshAllShownItem();
                
                propLoopListView2.InitListView((propItemInfos.Count + 1)/2, OnGetPropByIndex);
                propLoopListView2.RefreshAllShownItem();
                
                _isGoldLoopListViewInit = true;
            }
            else
            {
                // Later data replaces the offers and the row counts, then redraws the rows.
                goldItemInfos = ExchangeComponent.Instance.ExchangeInfos.ToList().FindAll(o => o.ItemInfo.ItemId == 1);
                propItemInfos = ExchangeComponent.Instance.ExchangeInfos.ToList().FindAll(o => o.ItemInfo.ItemId == 4);
                // SetListItemCount changes only the row count; the callbacks bound on the first
                // call still read the newly assigned lists.
                goldLoopListView2.SetListItemCount((goldItemInfos.Count + 1)/2);
                goldLoopListView2.RefreshAllShownItem();
                propLoopListView2.SetListItemCount((propItemInfos.Count + 1)/2);
                propLoopListView2.RefreshAllShownItem();
            }
        }
        /// <summary>
        /// The window shows first and the novice step runs right away, while the offer data arrives
        /// later through the AllExchangeInfo listener.
        /// </summary>
        public override async void Open()
        {
            base.Open();
            // Each open asks for fresh offers, so the lists are rebuilt from current stock and VIP
            // data every time.
            ExchangeComponent.Instance.GetExchangeInfo();
            NoviceComponent.Instance.ShowNoviceStep((int) NoviceType.Win_Exchange_ScrollView);
        }
        
        //瀑布流事件
        LoopListViewItem2 OnGetGoldByIndex(LoopListView2 listView, int index)
        {
            // Negative indexes yield no row.
            if (index < 0)
            {
                return null;
            }

            // A row always holds two slots, "Item1" and "Item2", and the loop fills slot i from
            // offer index*2+i; for example, row 2 shows offers 4 and 5.
            LoopListViewItem2 item = listView.NewListViewItem("ItemPrefab");
            for (int i = 0; i < 2; ++i)
            {
                int idx = index * 2 + i;
                // This hides the spare slot of a half-filled last row; with 5 offers, row 2 shows
                // offer 4 and hides Item2.
                if (idx >= goldItemInfos.Count)
                {
                    item.transform.Find("Item" + (i + 1)).gameObject.SetActive(false);
                }
                else if (goldItemInfos[idx].VipLimit > 5 && UserComponent.Instance.User.VIP < goldItemInfos[idx].VipLimit)
                {
                    // An offer is hidden only when its VipLimit is above 5 and the user's VIP is
                    // lower. For example, limit 7 with VIP 6 is hidden, while limit 3 with VIP 0
                    // still shows, with a VIP3 badge.
                    item.transform.Find("Item" + (i + 1)).gameObject.SetActive(false);
                }
                else
                {
                    Transform item1 = item.transform.Find("Item" + (i + 1));
                    item1.gameObject.SetActive(true);
                    // Prices above 10000 are shown divided by 10000 with the suffix 万; for
                    // example, 25000 gives "2.5万" while exactly 10000 stays "10000".
                    item1.transform.Find("PriceText").GetComponent<Text>().text =
                        goldItemInfos[idx].Num > 10000 ? (goldItemInfos[idx].Num / 10000f) + "万" : (goldItemInfos[idx].Num).ToString();
                    item1.transform.Find("ItemText").GetComponent<Text>().text = goldItemInfos[idx].ExchangeName;
                    if (goldItemInfos[idx].VipLimit == 0)
                    {
                        item1.transform.Find("Vip").gameObject.SetActive(false);
                    }
                    else
                    {
                        item1.transform.Find("Vip").gameObject.SetActive(true);
                        item1.transform.Find("Vip/Text").GetComponent<Text>().text = "VIP" + goldItemInfos[idx].VipLimit;
                    }

                    // The daily-count text is blank when stock is above 10. From 10 down to 0 it
                    // shows the remaining count, so a stock of 3 reads "当日可领取3次".
                    if (goldItemInfos[idx].Stock > 10)
                    {
                        item1.transform.Find("TextLimit").GetComponent<Text>().text = "";
                    }   
                    else
                    {
                        item1.transform.Find("TextLimit").GetComponent<Text>().text =
                            "当日可领取" + goldItemInfos[idx].Stock + "次";
                    }

                    // The image index is the exchange id's offset from startGoldExchangeId, capped
                    // at 6, so an offset of 9 loads the same "j6" prefab as 6.
                    long currIndex = goldItemInfos[idx].ExchangeId - startGoldExchangeId;
                    if (currIndex > 6)
                    {
                        currIndex = 6;
                    }
                    string itemSp = "j" + currIndex;
                    // The load is asynchronous, so the sprite arrives after this method returns;
                    // the callback writes into the captured slot and does nothing when the prefab
                    // fails to load.
                    BResources.AsyncLoad<GameObject>( "Prefabs/Items/" + itemSp, spr =>
                    {
                        if (spr != null)
                        {
                            item1.transform.Find("ItemImg").GetComponent<Image>().sprite = 
                                spr.GetComponent<SpriteRenderer>().sprite;
                        }
                    });

                    
                    // The CanExchange mark needs both stock left and enough RedDiamond to cover
                    // Num; it only marks the slot and does not disable PayButton.
                    if (goldItemInfos[idx].Stock > 0 && UserComponent.Instance.User.RedDiamond >=
                        goldItemInfos[idx].Num)
                    {
                        item1.transform.Find("CanExchange").gameObject.SetActive(true);
                    }
                    else
                    {
                        item1.transform.Find("CanExchange").gameObject.SetActive(false);
                    }

                    Button payButton = item1.transform.Find("PayButton").GetComponent<Button>();
                    
                    // Listeners are cleared first so repeated redraws of the same row object do
                    // not stack click handlers.
                    payButton.onClick.RemoveAllListeners();
                    
                    // The offer is captured as an object because goldItemInfos is reassigned by
                    // SetData, and indexing it later could return a different offer.
                    ExchangeInfo iteminfo = goldItemInfos[idx];
                        payButton.onClick.AddListener(() =>
                    {
                        // The popout window is shown before the message is sent, so it can receive
                        // the offer as WinMsg.ExchangeMessage data.
                        UIManager.Inst.ShowWindow(WinEnum.Win_Popout, true, UILayer.Top);
                        UIMessageData data = new UIMessageData(WinMsg.ExchangeMessage, iteminfo);
                        UIManager.Inst.SendMessage(WinEnum.Win_Popout, data);
                    });
                } 
            }
            return item;
        }
        
        //瀑布流事件
        LoopListViewItem2 OnGetPropByIndex(LoopListView2 listView, int index)
        {
            // This follows the same slot, VIP, price, stock and pay rules as the gold callback;
            // only the source list and image handling differ.
            if (index < 0)
            {
                return null;
            }

            LoopListViewItem2 item = listView.NewListViewItem("ItemPrefab");
            for (int i = 0; i < 2; ++i)
            {
                int idx = index * 2 + i;
                if (idx >= propItemInfos.Count)
                {
                    item.transform.Find("Item" + (i + 1)).gameObject.SetActive(false);
                }
                else if (propItemInfos[idx].VipLimit > 5 && UserComponent.Instance.User.VIP < propItemInfos[idx].VipLimit)
                {
                    item.transform.Find("Item" + (i + 1)).gameObject.SetActive(false);
                }
                else
                {
                    Transform item1 = item.transform.Find("Item" + (i + 1));
                    item1.gameObject.SetActive(true);
                    item1.transform.Find("PriceText").GetComponent<Text>().text =
                        propItemInfos[idx].Num > 10000 
                            ? (propItemInfos[idx].Num / 10000f) + "万" : (propItemInfos[idx].Num).ToString();
                    item1.transform.Find("ItemText").GetComponent<Text>().text = propItemInfos[idx].ExchangeName;
                    if (propItemInfos[idx].VipLimit == 0)
                    {
                        item1.transform.Find("Vip").gameObject.SetActive(false);
                    }
                    else
                    {
                        item1.transform.Find("Vip").gameObject.SetActive(true);
                        item1.transform.Find("Vip/Text").GetComponent<Text>().text = "VIP" + propItemInfos[idx].VipLimit;
                    }

                    if (propItemInfos[idx].Stock > 10)
                    {
                        item1.transform.Find("TextLimit").GetComponent<Text>().text = "";
                    }
                    else
                    {
                        item1.transform.Find("TextLimit").GetComponent<Text>().text = "当日可领取" + propItemInfos[idx].Stock + "次";
                    }

                    // Every prop offer uses the same image prefab whatever its exchange id.
                    string itemSp = "4";
                    BResources.AsyncLoad<GameObject>("Prefabs/Items/" + itemSp, spr =>
                    {
                        if (spr != null)
                        {
                            item1.transform.Find("ItemImg").GetComponent<Image>().sprite =
                                spr.GetComponent<SpriteRenderer>().sprite;
                            // SetNativeSize resizes the image to the loaded sprite, which the gold
                            // callback does not do.
                            item1.transform.Find("ItemImg").GetComponent<Image>().SetNativeSize();
                        }
                    });


                    // This is the same affordability rule as for gold: stock above zero and
                    // RedDiamond at least the price.
                    if (propItemInfos[idx].Stock > 0 && UserComponent.Instance.User.RedDiamond >=
                        propItemInfos[idx].Num)
                    {
                        item1.transform.Find("CanExchange").gameObject.SetActive(true);
                    }
                    else
                    {
                        item1.transform.Find("CanExchange").gameObject.SetActive(false);
                    }

                    Button payButton = item1.transform.Find("PayButton").GetComponent<Button>();

                    payButton.onClick.RemoveAllListeners();

                    // This captures the offer for the same reason as the gold list, since
                    // propItemInfos is replaced on refresh.
                    ExchangeInfo iteminfo = propItemInfos[idx];
                    payButton.onClick.AddListener(() =>
                    {
                        UIManager.Inst.ShowWindow(WinEnum.Win_Popout, true, UILayer.Top);
                        UIMessageData data = new UIMessageData(WinMsg.ExchangeMessage, iteminfo);
                        UIManager.Inst.SendMessage(WinEnum.Win_Popout, data);
                    });
                }
            }
            return item;
        }

        private void OnChangeWindowListener(object o)
        {
            // The unboxing cast needs a boxed int; any other payload throws InvalidCastException.
            if ((int) o != (int)WinEnum.Win_Exchange)
            {
                // A ChangeWindow message naming another window closes this one if it is open.
                if (IsOpen == true)
                {
                    Close();}
            }
            else
            {
                // A message naming this window also ends in Close, whichever way IsOpen stands.
                if (IsOpen == false)
                {
                    Close();
                    return;
                }
                Close();
            }
        }
        
        /// <summary>
        /// The UIMessage attribute ties this handler to WinMsg.RedPacketMessage. It switches to the
        /// prop list in the same way as the ItemBtn handler, but without the early return.
        /// </summary>
        [UIMessageAttribute((int)WinMsg.RedPacketMessage)]
        private void RedPacketMessage(UIMessageData msg)
        {
            if(ScrollView_Gold.gameObject.activeSelf) ScrollView_Gold.gameObject.SetActive(false);
            ScrollView_Prop.gameObject.SetActive(true);
            ItemBtn.transform.parent.gameObject.SetActive(false);
            GoldBtn.transform.parent.gameObject.SetActive(true);
        }
    }
}
