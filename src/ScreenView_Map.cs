/*
 * Map screen view (id 2) that loads the map window and shows it on the Bottom layer on every
 * BeginInit. IsLoad is never read or set, and BeginExit is empty.
 */
using BDFramework.ScreenView;
using BDFramework.UFlux;
using BDFramework.Mgr;
using ETModel;
using ETHotfix;
using UnityEngine;
using BDFramework.UI;

namespace ETHotfix
{
    [ScreenView(2)]
    public class ScreenView_Map : BDFramework.ScreenView.IScreenView
    {
        public int Name { get; set; }
        public bool IsLoad { get; set; }

        public void BeginInit()
        {
            UIManager.Inst.LoadWindow(WinEnum.Win_Map);
            UIManager.Inst.ShowWindow(WinEnum.Win_Map,true,UILayer.Bottom);
        }

        public void BeginExit()
        {
         

        }
    }
}
