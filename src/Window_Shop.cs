/*
 * Lists the products from ChargeComponent.GetCustomCharge, read again on every Open, in a
 * LoopListView2. The view is initialised on the first Open and only given the new count
 * afterwards. Each row's buy button opens Win_Pay on the top layer and sends it that row's
 * product.
 */
using System.Collections.Generic;
using BDFramework.UFlux;
using BDFramework.UI;
using SuperScrollView;
using UnityEngine.UI;

namespace ETHotfix
{
    /// <summary>
    /// 充值商城: the [商城] products; buying one opens Win_Pay with it.
    /// </summary>
    [UI((int)WinEnum.Win_Shop, "Windows/UFlux/Shop/Window_Shop")]
    public class Window_Shop : AWindow
    {
        [TransformPath("ScrollView")] private LoopListView2 loopListView2;
        [TransformPath("BtnClose")] private Button BtnClose;

        /// <summary>
        /// Replaced on each Open; OnGetItemByIndex reads from it by index.
        /// </summary>
        private List<ChargeModel.Charge> Products = new List<ChargeModel.Charge>();
        /// <summary>
        /// InitListView runs once; later opens only change the count through SetListItemCount.
        /// </summary>
        private bool _isLoopListViewInit;

        public Window_Shop(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            BtnClose.onClick.AddListener(Close);
        }

        private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            // An index outside the list gives no row.
            if (index < 0 || index >= Products.Count)
            {
                return null;
            }
            var data = Products[index];
            LoopListViewItem2 item = listView.NewListViewItem("ItemPrefab");
            item.transform.Find("Name").GetComponent<Text>().text = data.name.Replace("[商城]", "");
            // A product with no gold shows its description instead; for example, gold 0 shows
            // productDesc.
            item.transform.Find("Gold").GetComponent<Text>().text = data.gold > 0 ? data.gold + "金币" : data.productDesc;
            item.transform.Find("BtnBuy/Text").GetComponent<Text>().text = data.price + "元";
            // The click captures this row's product, so each button pays for its own row.
            item.transform.Find("BtnBuy").GetComponent<Button>().onClick.AddListener(() =>
            {
                UIManager.Inst.ShowWindow(WinEnum.Win_Pay, true, UILayer.Top);
                UIManager.Inst.SendMessage(WinEnum.Win_Pay, new UIMessageData(WinMsg.ShowPayInfo, data));
            });
            return item;
        }

        public override void Open()
        {
            base.Open();
            // 商品列表未拉取到时为空
            Products = ChargeComponent.Instance.GetCustomCharge();
            if (!_isLoopListViewInit)
            {
                // The first Open gives the starting count and registers the row builder.
                loopListView2.InitListView(Products.Count, OnGetItemByIndex);
                _isLoopListViewInit = true;
            }
            else
            {
                loopListView2.SetListItemCount(Products.Count);
            }
        }
    }
}
