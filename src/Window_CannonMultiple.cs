/*
 * Builds the cannon multiple list through the window's props: Show fills Props.PropsLevelItems
 * with one label per CannonMultipleInfo, and ids with the matching ids in the same order, then
 * shows the window through UIManager so the rows are made from the props. Open then pairs the i-th
 * child of content with ids[i], names it, and makes its click send Actor_CannonMultipleEquip for
 * that id. The ChangeWindow value 11 toggles the window and any other value closes it. A
 * BatteryOrCannonChange message while the window is open runs Show again, which redraws the
 * labels.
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
    /// 炮倍列表：每行一个 ComponentLevelItem，点击一行装备该炮倍。由 ChangeWindow 的值 11 切换
    /// </summary>
    [UI((int)WinEnum.Win_CannonMultiple, "Windows/UFlux/CannonMultiple/Window_CannonMultiple")]
    public class Window_CannonMultiple : AWindow<PropsCannonMultipleWindow>
    {
        /// <summary>
        /// Rows are matched to ids by child index only, so any other child placed under content
        /// would shift the pairing.
        /// </summary>
        [TransformPath("Panel/Content")]
        private Transform content;

        /// <summary>
        /// 与 Props.PropsLevelItems 同序的炮倍 id
        /// </summary>
        private readonly List<long> ids = new List<long>();

        public Window_CannonMultiple(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            // 新手引导第8步：NoviceGo 代表炮倍2的一行
            NoviceComponent.Instance.SetStepGameObjectAndAction(8, Transform.Find("NoviceGo").gameObject, null);
            DataListenerTools.AddListener(DataListenerServer.GetService("ChangeWindow"), Msg.ChangeWindow, OnChangeWindowListener);
            // 装备后重画列表
            DataListenerTools.AddListener(DataListenerComponent.Instance.CustomDataListenerServer, Msg.BatteryOrCannonChange, o =>
            {
                if (IsOpen)
                {
                    // Show, not Refresh-like code in Open, so that the props are filled before the
                    // rows are drawn again.
                    Show();
                }
            });
        }

        /// <summary>
        /// The rows are made from the props when the window is shown, so the props are filled
        /// first and the window shown through the manager.
        /// </summary>
        private void Show()
        {
            // Both lists are cleared together, which keeps index i in Props and in ids pointing at
            // the same cannon.
            Props.PropsLevelItems.Clear();
            ids.Clear();
            if (MapHelper.CannonMultipleInfos != null)
            {
                foreach (CannonMultipleInfo cannon in MapHelper.CannonMultipleInfos)
                {
                    // Equipped takes priority over locked. With Level 2: IsEquip gives "2倍 已装备", a
                    // locked one gives "2倍 未解锁", and an unlocked one that is not equipped gives
                    // "2倍".
                    string state = cannon.IsEquip ? " 已装备" : !cannon.IsUnLock ? " 未解锁" : "";
                    Props.PropsLevelItems.Add(new PropsCannonMultipleItem { DmgText = cannon.Level + "倍" + state });
                    ids.Add(cannon.CannonMultipleId);
                }
            }
            // The window is shown through UIManager rather than by calling Open, because the rows
            // come from the props when it is shown.
            UIManager.Inst.ShowWindow(WinEnum.Win_CannonMultiple, true, UILayer.Center);
        }

        public override void Open()
        {
            base.Open();
            // Stops at the shorter of the two counts, so extra children or extra ids are left
            // unwired.
            for (int i = 0; i < content.childCount && i < ids.Count; i++)
            {
                // The id is copied into a local inside the loop because the lambda would otherwise
                // capture the shared loop variable i.
                long id = ids[i];
                // Rows are named by the cannon's id, so each can be told apart (Item1, Item2...).
                Transform row = content.GetChild(i);
                row.name = "Item" + id;
                row.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SessionComponent.Instance.Session.Send(new Actor_CannonMultipleEquip { CannonMultipleId = id });
                });
            }
            NoviceComponent.Instance.ShowNoviceStep(8);
        }

        /// <summary>
        /// 收到切换线消息
        /// </summary>
        private void OnChangeWindowListener(object o)
        {
            var index = (int)o;
            if (index != (int)WinEnum.Win_CannonMultiple)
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
                    // Opens through Show, so the props are filled before anything is drawn.
                    Show();
                }
                else
                {
                    Close();
                }
            }
        }
    }
}
