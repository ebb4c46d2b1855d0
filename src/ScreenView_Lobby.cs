/*
 * Lobby screen view that builds its windows once and then only reshows them. The first BeginInit
 * loads every lobby window and shows four of them: LobbyMenu on the Center layer, Lobby and Main
 * on Bottom, and Flying on Top. IsLoad records that this loading happened, so later BeginInit
 * calls take the short branch and show those same four windows again. BeginExit closes every
 * loaded window, and the per-frame hooks are empty.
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
    /// <summary>
    /// The id 1 sets this screen apart from Login (0) and Map (2).
    /// </summary>
    [ScreenView(1)]
    public class ScreenView_Lobby : BDFramework.ScreenView.IScreenView
    {
        /// <summary>
        /// 场景名
        /// </summary>
        public int Name { get; private set; }

        /// <summary>
        /// 是否已经加载
        /// </summary>
        public bool IsLoad { get; private set; }

        /// <summary>
        /// 界面初始化
        /// </summary>
        public void BeginInit()
        {
            // IsLoad is set before any window is loaded, so if a load throws, later calls still
            // take the show-only branch.
            if (!IsLoad)
            {
                IsLoad = true;
                //支付
                UIManager.Inst.LoadWindow(WinEnum.Win_Pay);
                // Each window shown in this branch is loaded just before it is shown, and the else
                // branch relies on that first load.
                UIManager.Inst.LoadWindow(WinEnum.Win_LobbyMenu);
                UIManager.Inst.ShowWindow(WinEnum.Win_LobbyMenu,true,UILayer.Center);

                UIManager.Inst.LoadWindow(WinEnum.Win_Lobby);
                UIManager.Inst.ShowWindow(WinEnum.Win_Lobby,true,UILayer.Bottom);

            // These windows are loaded without being shown, and nothing in this class shows them.
            UIManager.Inst.LoadWindow(WinEnum.Win_HeroInfos);
            UIManager.Inst.LoadWindow(WinEnum.Win_DiscountStore);
                UIManager.Inst.LoadWindow(WinEnum.Win_Task);
                UIManager.Inst.LoadWindow(WinEnum.Win_Get); 
                UIManager.Inst.LoadWindow(WinEnum.Win_FuLi);
                UIManager.Inst.LoadWindow(WinEnum.Win_Rank);
                UIManager.Inst.LoadWindow(WinEnum.Win_Popout);
                UIManager.Inst.LoadWindow(WinEnum.Win_Setting);
                UIManager.Inst.LoadWindow(WinEnum.Win_RedPocket);
                UIManager.Inst.LoadWindow(WinEnum.Win_FirstCharge);
                UIManager.Inst.LoadWindow(WinEnum.Win_Shop);
                Debug.Log("进入Lobby");
                    //主界面
                UIManager.Inst.LoadWindow(WinEnum.Win_Main);
                UIManager.Inst.ShowWindow(WinEnum.Win_Main,true,UILayer.Bottom);
                    
                UIManager.Inst.LoadWindow(WinEnum.Win_Exchange);
                UIManager.Inst.LoadWindow(WinEnum.Win_CannonMultiple);
                UIManager.Inst.LoadWindow(WinEnum.Win_Pocket);
                UIManager.Inst.LoadWindow(WinEnum.Win_Battery);
                UIManager.Inst.LoadWindow(WinEnum.Win_Email);
                UIManager.Inst.LoadWindow(WinEnum.Win_Flying);
                // Flying is the only window put on the Top layer, above the Bottom and Center
                // windows.
                UIManager.Inst.ShowWindow(WinEnum.Win_Flying,true,UILayer.Top);
                UIManager.Inst.LoadWindow(WinEnum.Win_BuyItem);
                UIManager.Inst.LoadWindow(WinEnum.Win_Vip);
                UIManager.Inst.LoadWindow(WinEnum.Win_Relief);
                UIManager.Inst.LoadWindow(WinEnum.Win_Novice);
                UIManager.Inst.LoadWindow(WinEnum.Win_Help);
            }
            else
            {
                // Only the four windows shown on first entry are shown again, and the other loaded
                // windows are left untouched.
                UIManager.Inst.ShowWindow(WinEnum.Win_LobbyMenu,true,UILayer.Center);
                UIManager.Inst.ShowWindow(WinEnum.Win_Lobby,true,UILayer.Bottom);
                UIManager.Inst.ShowWindow(WinEnum.Win_Main,true,UILayer.Bottom);
                UIManager.Inst.ShowWindow(WinEnum.Win_Flying,true,UILayer.Top);
            }

          


        }

        /// <summary>
        /// 退出场景
        /// </summary>
        public void BeginExit()
        {
            // Closes every window that BeginInit loads, in the same grouping. IsLoad is not reset
            // here, so entering the lobby again after exit skips LoadWindow and only calls
            // ShowWindow.
            UIManager.Inst.CloseWindow(WinEnum.Win_Pay);
            UIManager.Inst.CloseWindow(WinEnum.Win_LobbyMenu);
            UIManager.Inst.CloseWindow(WinEnum.Win_Lobby);
            UIManager.Inst.CloseWindow(WinEnum.Win_HeroInfos);
            UIManager.Inst.CloseWindow(WinEnum.Win_DiscountStore);
            UIManager.Inst.CloseWindow(WinEnum.Win_Task);
            UIManager.Inst.CloseWindow(WinEnum.Win_Get);
            UIManager.Inst.CloseWindow(WinEnum.Win_FuLi);
            UIManager.Inst.CloseWindow(WinEnum.Win_Rank);
            UIManager.Inst.CloseWindow(WinEnum.Win_Popout);
            UIManager.Inst.CloseWindow(WinEnum.Win_Setting);
            UIManager.Inst.CloseWindow(WinEnum.Win_RedPocket);
            UIManager.Inst.CloseWindow(WinEnum.Win_FirstCharge);
            UIManager.Inst.CloseWindow(WinEnum.Win_Shop);
            Debug.Log("退出Lobby");
            
            UIManager.Inst.CloseWindow(WinEnum.Win_Main);
            UIManager.Inst.CloseWindow(WinEnum.Win_Exchange);
            UIManager.Inst.CloseWindow(WinEnum.Win_CannonMultiple);
            UIManager.Inst.CloseWindow(WinEnum.Win_Pocket);
            UIManager.Inst.CloseWindow(WinEnum.Win_Battery);
            UIManager.Inst.CloseWindow(WinEnum.Win_Email);
            UIManager.Inst.CloseWindow(WinEnum.Win_Flying);
            UIManager.Inst.CloseWindow(WinEnum.Win_BuyItem);
            UIManager.Inst.CloseWindow(WinEnum.Win_Vip);
            UIManager.Inst.CloseWindow(WinEnum.Win_Relief);
            UIManager.Inst.CloseWindow(WinEnum.Win_Novice);
            UIManager.Inst.CloseWindow(WinEnum.Win_Help);
        }

        /// <summary>
        /// The lobby needs no per-frame or fixed-step work, so both hooks are empty.
        /// </summary>
        public void Update(float delta)
        {

        }

        public void FixedUpdate(float delta)
        {
            
        }
    }
}
