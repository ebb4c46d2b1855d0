/*
 * Asks the server for the ranking on every Open and shows the answer in a LoopListView2, which
 * builds rows through OnGetItemByIndex. The Rank listener replaces the whole list and sets the
 * item count to its size.
 */
using BDFramework.DataListener;
using BDFramework.UFlux;
using BDFramework.UI;
using Google.Protobuf.Collections;
using SuperScrollView;
using UnityEngine.UI;

namespace ETHotfix
{
    /// <summary>
    /// 排行榜: the users by gold that Actor_GetUserRank stores under Rank.
    /// </summary>
    [UI((int)WinEnum.Win_Rank, "Windows/UFlux/Rank/Window_Rank")]
    public class Window_Rank : AWindow
    {
        [TransformPath("ScrollView")] public LoopListView2 RankList;
        [TransformPath("BtnClose")] public Button BtnClose;

        /// <summary>
        /// Starts empty, which matches the count of 0 the list view is given in Init.
        /// </summary>
        private RepeatedField<RankInfo> ranks = new RepeatedField<RankInfo>();

        public Window_Rank(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            BtnClose.onClick.AddListener(Close);
            RankList.InitListView(0, OnGetItemByIndex);
            DataListenerTools.AddListener<Actor_GetUserRank>(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.Rank, p =>
            {
                // The answer replaces the list; it is not merged with the old one.
                ranks = p.Ranks;
                RankList.SetListItemCount(ranks.Count);
            });
        }

        public override void Open()
        {
            base.Open();
            SessionComponent.Instance.Session.Send(new Actor_GetUserRank());
        }

        private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            // An index outside the list gives no row.
            if (index < 0 || index >= ranks.Count)
            {
                return null;
            }
            RankInfo rank = ranks[index];
            // "ItemPrefab" is the name of the row template inside the list view.
            LoopListViewItem2 item = listView.NewListViewItem("ItemPrefab");
            item.transform.Find("Rank").GetComponent<Text>().text = rank.Rank.ToString();
            item.transform.Find("NickName").GetComponent<Text>().text = rank.NickName;
            item.transform.Find("Gold").GetComponent<Text>().text = rank.Gold.ToString();
            return item;
        }
    }
}
