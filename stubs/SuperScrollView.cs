// Stand-in for SuperScrollView (LoopListView2): a list view that makes one item per index from a
// named template child, by calling the game's item callback; no scrolling or recycling.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SuperScrollView
{
    public class LoopListViewItem2 : MonoBehaviour
    {
    }

    public class LoopListView2 : MonoBehaviour
    {
        private Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex;
        private int itemCount;
        private int makingIndex;
        private List<GameObject> items;
        private Dictionary<string, Transform> templates;

        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex)
        {
            this.onGetItemByIndex = onGetItemByIndex;
            itemCount = itemTotalCount;
            Remake();
        }

        public void SetListItemCount(int itemCount)
        {
            this.itemCount = itemCount;
            Remake();
        }

        public void RefreshAllShownItem()
        {
            Remake();
        }

        // Copies the descendant called itemPrefabName (the template, kept inactive) under the
        // template's parent. Items are named <template>_<index>.
        public LoopListViewItem2 NewListViewItem(string itemPrefabName)
        {
            if (templates == null)
            {
                templates = new Dictionary<string, Transform>();
            }
            Transform template;
            if (!templates.TryGetValue(itemPrefabName, out template) || template == null)
            {
                template = FindDescendant(transform, itemPrefabName);
                if (template == null)
                {
                    Debug.LogError("LoopListView2 " + name + ": no item template named " + itemPrefabName);
                    return null;
                }
                template.gameObject.SetActive(false);
                templates[itemPrefabName] = template;
            }
            GameObject item = Instantiate(template.gameObject, template.parent);
            item.name = itemPrefabName + "_" + makingIndex;
            item.SetActive(true);
            LoopListViewItem2 view = item.GetComponent<LoopListViewItem2>();
            if (view == null)
            {
                view = item.AddComponent<LoopListViewItem2>();
            }
            return view;
        }

        /// <summary>
        /// Each call destroys every item made so far and asks the callback again for every index
        /// from 0 to itemCount - 1, so no item object is reused. SuperScrollView instead pools
        /// items and asks only for those in view.
        /// </summary>
        private void Remake()
        {
            if (items == null)
            {
                items = new List<GameObject>();
            }
            foreach (GameObject old in items)
            {
                if (old != null)
                {
                    DestroyImmediate(old);
                }
            }
            items.Clear();
            if (onGetItemByIndex == null)
            {
                return;
            }
            for (int i = 0; i < itemCount; i++)
            {
                makingIndex = i;
                LoopListViewItem2 item = onGetItemByIndex(this, i);
                if (item != null)
                {
                    item.transform.SetAsLastSibling();
                    items.Add(item.gameObject);
                }
            }
        }

        private Transform FindDescendant(Transform parent, string childName)
        {
            foreach (Transform child in parent)
            {
                if (child.name == childName)
                {
                    return child;
                }
                Transform found = FindDescendant(child, childName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
