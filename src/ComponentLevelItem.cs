/*
 * Binds a level list item view to its props: setting DmgText on the props updates the Text
 * component on the item's DmgText child.
 */
using BDFramework.UI;
using BDFramework.UFlux;
using BDFramework.UFlux.View.Props;
using UnityEngine.UI;
using UnityEngine;

namespace ETHotfix
{
    [ComponentAttribute("Windows/UFlux/Level/Item", false)]
    public class ComponentLevelItem : Component<PropsCannonMultipleItem>
    {
    }

    /// <summary>
    /// 参数
    /// </summary>
    public class PropsCannonMultipleItem : PropsBase
    {
        [TransformPath("DmgText"), ComponentValueBind(typeof(Text), "text")]
        public string DmgText;
    }
}
