/*
 * Shows one row per hero from MapHelper.BatteryInfos, copied from a hidden template row and
 * rebuilt on every Open and on every BatteryOrCannonChange message that arrives while the window
 * is open. The row buttons do not change the row themselves: equip and unequip send
 * Actor_BatteryEquip to the server, and unlock goes through BatteryComponent, so rows only change
 * when the change message comes back. The ChangeWindow service decides whether the window shows:
 * the value 8 toggles it, and any other value closes it. Init has to run before Open, because it
 * hides the template and registers both listeners.
 */
using System.Collections.Generic;
using BDFramework.DataListener;
using BDFramework.UFlux;
using BDFramework.UI;
using ETModel;
using UnityEngine;
using UnityEngine.UI;

namespace ETHotfix
{
    /// <summary>
    /// 英雄（战车）列表：上阵/下阵与解锁。由 ChangeWindow 的值 8 切换，和 Window_Pocket 一样
    /// </summary>
    [UI((int)WinEnum.Win_Battery, "Windows/UFlux/Battery/Window_Battery")]
    public class Window_Battery : AWindow
    {
        /// <summary>
        /// 每个英雄一行，从模板 List/Item 复制
        /// </summary>
        [TransformPath("List/Item")]
        private Transform itemTemplate;

        /// <summary>
        /// Holds only the rows made by the latest Refresh, which destroys them all before building
        /// new ones.
        /// </summary>
        private readonly List<GameObject> items = new List<GameObject>();

        public Window_Battery(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            // The template is hidden so that only its copies show as heroes.
            itemTemplate.gameObject.SetActive(false);
            // 新手引导第6步：NoviceGo 代表英雄2的上阵按钮（行在刷新时会被销毁）
            NoviceComponent.Instance.SetStepGameObjectAndAction(6, Transform.Find("NoviceGo").gameObject, null);
            //添加切换面板监听
            DataListenerTools.AddListener(DataListenerServer.GetService("ChangeWindow"), Msg.ChangeWindow, OnChangeWindowListener);
            // 上阵、下阵或解锁后刷新列表
            DataListenerTools.AddListener(DataListenerComponent.Instance.CustomDataListenerServer, Msg.BatteryOrCannonChange, o =>
            {
                // A closed window is skipped, because Open calls Refresh anyway.
                if (IsOpen)
                {
                    Refresh();
                }
            });
        }

        public override void Open()
        {
            base.Open();
            Refresh();
            NoviceComponent.Instance.ShowNoviceStep(6);
        }

        private void Refresh()
        {
            foreach (GameObject go in items)
            {
                // DestroyImmediate removes the old rows at once rather than at the end of the
                // frame, so old and new rows never sit under the parent together.
                Object.DestroyImmediate(go);
            }
            items.Clear();
            // With no data yet, the old rows are already cleared and the list stays empty.
            if (MapHelper.BatteryInfos == null)
            {
                return;
            }
            foreach (BatteryInfo battery in MapHelper.BatteryInfos)
            {
                GameObject go = Object.Instantiate(itemTemplate.gameObject, itemTemplate.parent);
                go.name = "Hero" + battery.BatteryId;
                go.SetActive(true);
                items.Add(go);
                go.transform.Find("Name").GetComponent<Text>().text = battery.PrefabPath;
                // Locked takes priority over the battle flag: IsUnLock false gives 未解锁 whatever
                // IsInBattle is, and otherwise IsInBattle true gives 已上阵.
                go.transform.Find("State").GetComponent<Text>().text = !battery.IsUnLock ? "未解锁" : battery.IsInBattle ? "已上阵" : "未上阵";
                Button inBattle = go.transform.Find("InBattleButton").GetComponent<Button>();
                inBattle.gameObject.SetActive(battery.IsUnLock);
                inBattle.transform.Find("Text").GetComponent<Text>().text = battery.IsInBattle ? "下阵" : "上阵";
                inBattle.onClick.AddListener(() =>
                {
                    // Sends the opposite of the row's current flag, captured from this loop pass;
                    // the state shown changes only when the change message refreshes the list.
                    SessionComponent.Instance.Session.Send(new Actor_BatteryEquip { BatteryId = battery.BatteryId, IsInBattle = !battery.IsInBattle });
                });
                Button unLock = go.transform.Find("UnLockButton").GetComponent<Button>();
                unLock.gameObject.SetActive(!battery.IsUnLock);
                unLock.onClick.AddListener(() => BatteryComponent.Instance.SendUnLock((int)battery.BatteryId, true));
            }
        }

        /// <summary>
        /// 收到切换线消息
        /// </summary>
        private void OnChangeWindowListener(object o)
        {
            // The ChangeWindow value is expected to be a boxed int, and the cast fails for
            // anything else.
            var index = (int)o;
            if (index != (int)WinEnum.Win_Battery)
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
                    // A second post of 8 while the window is open closes it, so the same menu
                    // button opens and closes the window.
                    Close();
                }
            }
        }
    }
}
