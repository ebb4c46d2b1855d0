/*
 * Keeps the client's copy of the bag's item list. Awake sets the singleton and registers a
 * listener that replaces ItemInfos whenever Msg.AllBagInfo data arrives. GetBagInfos sends
 * Actor_BagInfo to ask for that data, and lookups scan the list for the first matching ItemId.
 * Until the first reply arrives, ItemInfos is null, so lookups return null or 0.
 */
using BDFramework.DataListener;
using ETModel;
using Google.Protobuf.Collections;
using UnityEngine;

namespace ETHotfix
{
    [ObjectSystem]
    public class BagComponentSystem : AwakeSystem<BagComponent>
    {
        public override void Awake(BagComponent self)
        {
            self.Awake();
        }
    }
    public class BagComponent : Component
    {
        public static BagComponent Instance;

        public RepeatedField<ItemInfo> ItemInfos { get; set; }

        public void Awake()
        {
            Instance = this;
            // The listener swaps in the received list as a whole, so counts changed locally
            // through ItemNumChange are replaced by the next full update.
            DataListenerTools.AddListener(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AllBagInfo, (RepeatedField<ItemInfo> item) =>
            {
                ItemInfos = item;
            });

        }


        //请求背包信息
        public void GetBagInfos()
        {
            Actor_BagInfo request = new Actor_BagInfo();
            SessionComponent.Instance.Session.Send(request);
        }
        //通过id获取道具信息
        public ItemInfo GetItemInfoByItemId(int id)
        {
            if (ItemInfos == null)
            {
                return null;
            }
            foreach (var i in ItemInfos)
            {
                if (i.ItemId == id)
                {
                    return i;
                }

            }
            return null;
        }

        public int GetItemNumByItemId(int id)
        {
            if (ItemInfos == null)
            {
                return 0;
            }
            foreach (var i in ItemInfos)
            {
                if (i.ItemId == id)
                {
                    // Only the first entry with this ItemId counts; further entries with the same
                    // id are not added in.
                    return (int)i.Num;
                }

            }
            return 0;
        }

        /// <summary>
        /// Adds num (negative to subtract) to the first entry with itemId, or appends a new entry
        /// with Num = num if none exists, creating the list if it is still null. For example, 5 of
        /// item 3 plus -2 leaves 3. Results are not clamped at zero.
        /// </summary>
        public void ItemNumChange(int itemId, int num)
        {
            if (ItemInfos == null)
            {
                ItemInfos = new RepeatedField<ItemInfo>();
            }
            bool found = false;
            foreach (var i in ItemInfos)
            {
                if (i.ItemId == itemId)
                {
                    i.Num += num;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                ItemInfos.Add(new ItemInfo
                {
                    ItemId = itemId,
                    Num = num,
                });


            }
        }
    }
}
