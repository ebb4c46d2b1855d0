using UnityEngine;
using UnityEngine.UI;

namespace ETHotfix
{
    public static class UITool
    {
        /// <summary>
        /// True when the mouse lies on an active Button under "UIRoot", so a click there is the
        /// UI's and not the world's.
        /// </summary>
        public static bool IsClickUI()
        {
            GameObject root = GameObject.Find("UIRoot");
            if (root == null)
            {
                return false;
            }
            Vector3 mouse = Input.mousePosition;
            Vector3[] corners = new Vector3[4];
            foreach (Button button in root.GetComponentsInChildren<Button>())
            {
                if (!button.gameObject.activeInHierarchy)
                {
                    continue;
                }
                ((RectTransform)button.transform).GetWorldCorners(corners);
                // Corners run bottom-left, top-left, top-right, bottom-right.
                if (mouse.x >= corners[0].x && mouse.x <= corners[2].x && mouse.y >= corners[0].y && mouse.y <= corners[2].y)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
