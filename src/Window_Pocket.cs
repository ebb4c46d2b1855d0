/*
 * Shows the player's amounts of items 101, 102, 103 and 3. Open asks BagComponent for the bag, and
 * the AllBagInfo listener stores the returned list and rewrites each button's "Amount" text. Each
 * item button opens the top-layer popout and sends it the item id. Values published on the
 * ChangeWindow listener service open, close or toggle this window.
 */
using UnityEngine;
using BDFramework.UI;
using BDFramework.UFlux;
using BDFramework.DataListener;
using BDFramework.Mgr;
using ETModel;
using UnityEngine.UI;

namespace ETHotfix
{
    [UI((int) WinEnum.Win_Pocket, "Windows/UFlux/Pocket/Window_Pocket")]
    public class Window_Pocket : AWindow
    {
        [TransformPath("ScrollView_Pocket")]
        public Transform ScrollView_Pocket;
        [TransformPath("101")]
        public Button ItemBtn_101;
        [TransformPath("102")]
        public Button ItemBtn_102;
        [TransformPath("103")]
        public Button ItemBtn_103;
        [TransformPath("3")]
        public Button ItemBtn_3;
        /// <summary>
        /// Maps item id to its button. It is built in Init and used only to attach the click
        /// handlers.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, Button> ItemBtnDic;

        public Window_Pocket(string path) : base(path)
        {
        }

        public Window_Pocket(Transform transform) : base(transform)
        {
        }

        public override void Init()
        {
            base.Init();
            //添加切换面板监听
            DataListenerTools.AddListener(
                DataListenerServer.GetService("ChangeWindow"),
                Msg.ChangeWindow,OnChangeWindowListener);
            //item信息图
            ItemBtnDic = new System.Collections.Generic.Dictionary<int, Button>();
            ItemBtnDic.Add(101, ItemBtn_101);
            ItemBtnDic.Add(102, ItemBtn_102);
            ItemBtnDic.Add(103, ItemBtn_103);
            ItemBtnDic.Add(3, ItemBtn_3);

            foreach (var item in ItemBtnDic)
            {
                // item is a fresh variable on each iteration in C# 5 and later, so each handler
                // sends its own id; the 103 button sends "103".
                item.Value.onClick.AddListener((() =>
                {
                    ManagerBase<UIManager, UIAttribute>.Inst.ShowWindow(WinEnum.Win_Popout, true,
                        UILayer.Top);
                    UIMessageData data = new UIMessageData(WinMsg.ItemInfoMessage, item.Key.ToString());
                    ManagerBase<UIManager, UIAttribute>.Inst.SendMessage(WinEnum.Win_Popout, data);
                    return;
                }));
            }

            DataListenerTools.AddListener<Google.Protobuf.Collections.RepeatedField<ItemInfo>>(
                DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AllBagInfo,
                (p =>
                {
                    // The received list replaces the stored bag contents before the counts are
                    // redrawn from it.
                    BagComponent.Instance.ItemInfos = p;
                    SetNumData();
                }));
        }

        public override void Open()
        {
            base.Open();
            //获取所有Bag信息
            BagComponent.Instance.GetBagInfos();
        }

        //根据验证数据
        public void SetNumData()
        {
            ItemBtn_101.transform.Find("Amount").GetComponent<Text>().text =
                BagComponent.Instance.GetItemNumByItemId(101).ToString();
            ItemBtn_102.transform.Find("Amount").GetComponent<Text>().text =
                BagComponent.Instance.GetItemNumByItemId(102).ToString();
            ItemBtn_103.transform.Find("Amount").GetComponent<Text>().text =
                BagComponent.Instance.GetItemNumByItemId(103).ToString();
            ItemBtn_3.transform.Find("Amount").GetComponent<Text>().text =
                BagComponent.Instance.GetItemNumByItemId(3).ToString();
        }
        /// <summary>
        /// 收到切换线消息
        /// </summary>
        /// <param name="o"></param>
        private void OnChangeWindowListener(object o)
        {
            // The value must be a boxed int. Any other window's value closes this window if it is
            // open; for example, tutorial step 5 publishes Win_Battery. This window's own value
            // toggles it, opening it when closed and closing it when open.
            var index = (int) o;
            if (index != (int) WinEnum.Win_Pocket)
            {
                if (IsOpen)
                {
                    Close();
                }
            }
            else
            {
                if (!IsOpen)
                {
                    Open();
                }
                else
                {
                    Close();
                }
            }
        }
    }
}
