/*
 * Each Open reads the VIP tiers, the total charge and the level from ChargeComponent. It then
 * shows the level, the total, how much is still needed for the next tier with a progress bar, and
 * every tier with the current one marked. The list view is initialised on the first Open and only
 * given the new count afterwards.
 */
using System.Collections.Generic;
using BDFramework.UFlux;
using BDFramework.UI;
using SuperScrollView;
using UnityEngine.UI;

namespace ETHotfix
{
    /// <summary>
    /// VIP: the user's level and total charge, what the next level needs, and the server's tiers
    /// (ChargeComponent.VipDataList) with the current one marked.
    /// </summary>
    [UI((int)WinEnum.Win_Vip, "Windows/UFlux/Vip/Window_Vip")]
    public class Window_Vip : AWindow
    {
        [TransformPath("BtnClose")] private Button BtnClose;
        [TransformPath("Level")] private Text LevelText;
        [TransformPath("TotalCharge")] private Text TotalChargeText;
        [TransformPath("Next")] private Text NextText;
        [TransformPath("Progress")] private Slider Progress;
        [TransformPath("ScrollView")] private LoopListView2 loopListView2;

        /// <summary>
        /// Empty while the server has sent no tiers, so the lookups and the list below still work.
        /// </summary>
        private List<VipData> Tiers = new List<VipData>();
        /// <summary>
        /// Set in Open before the list is refreshed, because OnGetItemByIndex compares each tier
        /// against it.
        /// </summary>
        private int Level;
        private bool _isLoopListViewInit;

        public Window_Vip(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            BtnClose.onClick.AddListener(Close);
        }

        private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0 || index >= Tiers.Count)
            {
                return null;
            }
            var tier = Tiers[index];
            LoopListViewItem2 item = listView.NewListViewItem("ItemPrefab");
            item.transform.Find("Level").GetComponent<Text>().text = "VIP " + tier.Level;
            item.transform.Find("Price").GetComponent<Text>().text = "累计充值超过" + tier.Price + "元";
            // Only the row whose tier level equals the user's level shows its Current marker.
            item.transform.Find("Current").gameObject.SetActive(tier.Level == Level);
            return item;
        }

        public override void Open()
        {
            base.Open();
            // 未收到服务器配置时没有等级表
            Tiers = ChargeComponent.Instance.VipDataList ?? new List<VipData>();
            int totalCharge = ChargeComponent.Instance.GetRoleTotalCharge();
            // Without tiers the level is 0, and ChargeComponent is not asked for it.
            Level = ChargeComponent.Instance.VipDataList == null ? 0 : ChargeComponent.Instance.GetRoleVipLevel();
            LevelText.text = "VIP " + Level;
            TotalChargeText.text = "累计充值" + totalCharge + "元";
            // The next tier is the one at Level + 1; there is none at the top level or when no
            // tiers exist.
            var next = Tiers.Find(p => p.Level == Level + 1);
            if (next != null)
            {
                // A tier is reached by exceeding its Price (累计充值超过), so Price + 1 is needed. For
                // example, Price 100 with a total of 30 gives "再充值71元".
                NextText.text = $"再充值{next.Price + 1 - totalCharge}元升级到VIP {next.Level}";
                // The float cast avoids integer division: 30 of 101 gives about 0.297.
                Progress.value = (float)totalCharge / (next.Price + 1);
            }
            else
            {
                NextText.text = "已达到最高等级";
                // At the top tier, or with no tiers at all, the bar is full and the text reads
                // 已达到最高等级.
                Progress.value = 1f;
            }
            if (!_isLoopListViewInit)
            {
                loopListView2.InitListView(Tiers.Count, OnGetItemByIndex);
                _isLoopListViewInit = true;
            }
            else
            {
                loopListView2.SetListItemCount(Tiers.Count);
            }
        }
    }
}
