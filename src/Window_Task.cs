/*
 * Fetches the daily tasks on every Open and after each one-key claim that returns rewards, then
 * shows them in a LoopListView2. The one-key button sends Actor_OnkeyGetTaskReward. Its answer
 * shows the rewards through ItemGetComponent, or a tip when there are none.
 */
using System.Linq;
using BDFramework.DataListener;
using BDFramework.UFlux;
using BDFramework.UI;
using Google.Protobuf.Collections;
using SuperScrollView;
using UnityEngine.UI;

namespace ETHotfix
{
    /// <summary>
    /// 每日任务: the tasks Actor_GetUserTask stores under Task, and the one-key claim whose answer,
    /// stored under OnekeyGetTaskReward, shows the rewards.
    /// </summary>
    [UI((int)WinEnum.Win_Task, "Windows/UFlux/Task/Window_Task")]
    public class Window_Task : AWindow
    {
        [TransformPath("ScrollView")] public LoopListView2 TaskList;
        [TransformPath("BtnOneKeyGet")] public Button BtnOneKeyGet;
        [TransformPath("BtnClose")] public Button BtnClose;

        /// <summary>
        /// Starts empty, which matches the count of 0 the list view is given in Init.
        /// </summary>
        private RepeatedField<TaskInfo> tasks = new RepeatedField<TaskInfo>();

        public Window_Task(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            BtnClose.onClick.AddListener(Close);
            BtnOneKeyGet.onClick.AddListener(() => SessionComponent.Instance.Session.Send(new Actor_OnkeyGetTaskReward()));
            TaskList.InitListView(0, OnGetItemByIndex);
            DataListenerTools.AddListener<Actor_GetUserTask>(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.Task, p =>
            {
                // The answer replaces the list, and the new count makes the view rebuild its rows.
                tasks = p.Tasks;
                TaskList.SetListItemCount(tasks.Count);
            });
            DataListenerTools.AddListener<Actor_OnkeyGetTaskReward>(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.OnekeyGetTaskReward, p =>
            {
                // An empty reward list means nothing could be claimed, so the tasks are not
                // fetched again.
                if (p.Rewards.Count == 0)
                {
                    FlyingComponent.Instance.ShowTips("没有可领取的任务奖励");
                    return;
                }
                ItemGetComponent.Instance.ShowItemGet(p.Rewards);
                // Fetched again so that claimed tasks show 已领取.
                SessionComponent.Instance.Session.Send(new Actor_GetUserTask());
            });
        }

        public override void Open()
        {
            base.Open();
            SessionComponent.Instance.Session.Send(new Actor_GetUserTask());
        }

        private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0 || index >= tasks.Count)
            {
                return null;
            }
            TaskInfo task = tasks[index];
            LoopListViewItem2 item = listView.NewListViewItem("ItemPrefab");
            item.transform.Find("Name").GetComponent<Text>().text = task.Name;
            // For example, progress 3 of target 5 shows "3/5".
            item.transform.Find("Progress").GetComponent<Text>().text = task.Progress + "/" + task.Target;
            item.transform.Find("Reward").GetComponent<Text>().text =
                string.Join(" ", task.Rewards.Select(r => Window_Get.ItemName((int)r.ItemId) + "x" + r.Num));
            item.transform.Find("State").GetComponent<Text>().text =
                task.IsGet ? "已领取" : task.Progress >= task.Target ? "可领取" : "未完成";
            return item;
        }
    }
}
