/*
 * Shows the items sent with ShowGetItem or ShowVipGetItem, one line per item id with a nonzero
 * count. Its static ItemName is also used by other windows to turn an item id into a display name.
 */
using System.Collections.Generic;
using System.Linq;
using BDFramework.UFlux;
using BDFramework.UI;
using UnityEngine.UI;

namespace ETHotfix
{
    /// <summary>
    /// 获得物品: lists the item ids and counts it is sent (gold 1, red diamonds 2, liveness 5),
    /// leaving out the ones of count 0.
    /// </summary>
    [UI((int)WinEnum.Win_Get, "Windows/UFlux/Get/Window_Get")]
    public class Window_Get : AWindow
    {
        /// <summary>
        /// Ids missing here still get a name from ItemName, so adding an entry only changes how
        /// that id is shown.
        /// </summary>
        public static readonly Dictionary<int, string> ItemNames = new Dictionary<int, string>
        {
            { 1, "金币" }, { 2, "红钻" }, { 3, "圣剑" }, { 5, "活跃度" },
            { 101, "狂暴卡" }, { 102, "冰冻卡" }, { 103, "召唤令牌" },
        };

        [TransformPath("Content")] public Text Content;
        [TransformPath("BtnClose")] public Button BtnClose;

        public Window_Get(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            BtnClose.onClick.AddListener(Close);
        }

        public static string ItemName(int itemId)
        {
            // An unknown id falls back to a generic label: for example, 4 gives "道具4".
            return ItemNames.TryGetValue(itemId, out string name) ? name : "道具" + itemId;
        }

        [UIMessage((int)WinMsg.ShowGetItem)]
        private void ShowGetItem(UIMessageData data)
        {
            // For example, {1:100, 2:0, 101:3} gives "金币 X 100" and "狂暴卡 X 3" on two lines; the
            // lines follow the dictionary's order.
            Content.text = string.Join("\n", data.GetData<Dictionary<int, int>>()
                .Where(p => p.Value != 0).Select(p => ItemName(p.Key) + " X " + p.Value));
        }

        [UIMessage((int)WinMsg.ShowVipGetItem)]
        private void ShowVipGetItem(UIMessageData data)
        {
            // The VIP message is shown exactly like the plain one.
            ShowGetItem(data);
        }
    }
}
