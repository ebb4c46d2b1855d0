/*
 * A singleton component that turns several shapes of reward data into one item id to count
 * dictionary and hands it to the Win_Get window. Each ShowItemGet overload builds that dictionary,
 * opens Win_Get on the Top layer and sends it a ShowGetItem message, or ShowVipGetItem in the
 * five-argument form. Awake must run before Instance is usable. The message is sent through the
 * UIManager instance with a null-conditional call, so nothing is sent when that instance is
 * absent.
 */
using UnityEngine;
using System.Collections.Generic;
using ETModel;
using BDFramework.Mgr;
using BDFramework.UFlux;
using BDFramework.UI;
using Google.Protobuf.Collections;
using System;
namespace ETHotfix
{
    public class ItemGetComponent : Component
    {
        public static ItemGetComponent Instance { get; private set; }
        public void Awake()
        {
            // A later Awake of another ItemGetComponent replaces this shared Instance.
            Instance = this;
        }
        /// <summary>
        /// 显示道具获取
        /// </summary>
        /// <param name="itemid"></param>
        /// <param name="num"></param>
        public void ShowItemGet(int itemid, int num)
        {
            // The single-item form has no zero check, so a count of 0 still opens the window and
            // sends a one-entry dictionary.
            UIManager.Inst.ShowWindow(WinEnum.Win_Get, true, UILayer.Top);
            Dictionary<int,int> dic=new Dictionary<int,int>();
            dic.Add(itemid, num);
            UIMessageData messageData = new UIMessageData(WinMsg.ShowGetItem, dic);
            BDFramework.Mgr.ManagerBase<BDFramework.UFlux.UIManager, BDFramework.UFlux.UIAttribute>.Inst?.SendMessage(BDFramework.UI.WinEnum.Win_Get, messageData);
        }

        /// <summary>
        /// 显示道具获取
        /// </summary>
        /// <param name="data"></param>
        public void ShowItemGet(List<List<int>>data)
        {
            Dictionary<int, int> dic = new Dictionary<int, int>();
            if(data == null)
            {
                return;
            }
            // The window opens before the empty check below, so an empty list still shows it but
            // sends no message.
            UIManager.Inst.ShowWindow(WinEnum.Win_Get, true, UILayer.Top);

            foreach (var item in data)
            {
                // Each inner list is read as [itemId, count] and must hold at least two values.
                // Repeated ids are summed, so [[3,2],[3,5]] becomes {3: 7}.
                if (!dic.ContainsKey(item[0]))
                {
                    dic.Add(item[0], item[1]);
                }
                else
                {
                    dic[item[0]] += item[1];
                }
            }
            if (dic.Count == 0)
            {
                return;
            }
            UIMessageData messageData = new UIMessageData(WinMsg.ShowGetItem, dic);
            BDFramework.Mgr.ManagerBase<BDFramework.UFlux.UIManager, BDFramework.UFlux.UIAttribute>.Inst?.SendMessage(BDFramework.UI.WinEnum.Win_Get, messageData);
        }

        /// <summary>
        /// 显示道具获取
        /// </summary>
        /// <param name="data"></param>
        public void ShowItemGet(Dictionary<int,int> data)
        {
            Dictionary<int, int> dic = new Dictionary<int, int>();
            if (data == null)
            {
                return;
            }
            foreach (var item in data)
            {
                // The entries are copied into a fresh dictionary, so the message does not hold the
                // caller's instance. An empty input returns before the window is opened.
                dic[item.Key] = item.Value;
            }
            if (dic.Count == 0)
            {
                return;
            }
            UIManager.Inst.ShowWindow(WinEnum.Win_Get, true, UILayer.Top);
            UIMessageData messageData = new UIMessageData(WinMsg.ShowGetItem, dic);
            BDFramework.Mgr.ManagerBase<BDFramework.UFlux.UIManager, BDFramework.UFlux.UIAttribute>.Inst?.SendMessage(BDFramework.UI.WinEnum.Win_Get, messageData);
        }

        /// <summary>
        /// 显示道具获取
        /// </summary>
        /// <param name="data"></param>
        public void ShowItemGet(RepeatedField<ItemInfo> data)
        {
            Dictionary<int, int> dic = new Dictionary<int, int>();
            if (data == null)
            {
                return;
            }
            foreach (var item in data)
            {
                // Ids and counts are narrowed to int, and duplicate ids are summed as in the list
                // form. The window only opens once at least one entry exists.
                if (!dic.ContainsKey((int)item.ItemId))
                {
                    dic.Add((int)item.ItemId, (int)item.Num);
                }
                else
                {
                    dic[(int)item.ItemId] += (int)item.Num;
                }
            }
            if(dic.Count == 0)
            {
                return;
            }
            UIManager.Inst.ShowWindow(WinEnum.Win_Get, true, UILayer.Top);
            UIMessageData messageData = new UIMessageData(WinMsg.ShowGetItem, dic);
            BDFramework.Mgr.ManagerBase<BDFramework.UFlux.UIManager, BDFramework.UFlux.UIAttribute>.Inst?.SendMessage(BDFramework.UI.WinEnum.Win_Get, messageData);
        }

        /// <summary>
        /// 显示道具获取
        /// </summary>
        /// <param name="Gold"></param>
        /// <param name="data"></param>
        public void ShowItemGet(int Gold, int RedDiamond, int Liveness, RepeatedField<ItemInfo> data,bool isVip=false)
        {
            Dictionary<int, int> dic = new Dictionary<int, int>();
            if (data != null)
            {
                foreach (var item in data)
                {
                    if (!dic.ContainsKey((int)item.ItemId))
                    {
                        dic.Add((int)item.ItemId, (int)item.Num);
                    }
                    else
                    {
                        dic[(int)item.ItemId] += (int)item.Num;
                    }
                }
            }
            // The currencies are stored under fixed item ids 1, 2 and 5 even when their value is
            // 0. For example, Gold 100 with nothing else gives {1: 100, 2: 0, 5: 0}.
            dic.Add(1, Gold);
            dic.Add(2, RedDiamond);
            dic.Add(5, Liveness);

            // The early exit tests the inputs rather than the dictionary, which by this point
            // always holds at least three entries.
            if(Gold==0&&RedDiamond==0&& Liveness == 0&& (data == null || data.Count == 0))
            {
                return;
            }
            // The vip flag picks ShowVipGetItem in place of ShowGetItem for this message.
            WinMsg type = isVip ? WinMsg.ShowVipGetItem : WinMsg.ShowGetItem;
            UIManager.Inst.ShowWindow(WinEnum.Win_Get, true, UILayer.Top);
            UIMessageData messageData = new UIMessageData(type, dic);
            BDFramework.Mgr.ManagerBase<BDFramework.UFlux.UIManager, BDFramework.UFlux.UIAttribute>.Inst?.SendMessage(BDFramework.UI.WinEnum.Win_Get, messageData);

        }
    }
}
