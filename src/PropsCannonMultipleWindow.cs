/*
 * Props for the cannon multiple window, holding an item list marked with the Panel/Content
 * transform path.
 */
using BDFramework.UFlux;
using BDFramework.UFlux.View.Props;
using System.Collections.Generic;


namespace ETHotfix
{
    public class PropsCannonMultipleWindow : PropsBase
    {
        [BDFramework.UFlux.TransformPath("Panel/Content")]
        public  List<PropsCannonMultipleItem> PropsLevelItems=new List<PropsCannonMultipleItem>() ;
        


    }
}
