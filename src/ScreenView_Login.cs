/*
 * Login screen view (id 0) that loads the login window once, guarded by IsLoad. It shows the
 * window on the Bottom layer on every BeginInit and closes it on BeginExit.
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
    [ScreenView(0)]
    public class ScreenView_Login : BDFramework.ScreenView.IScreenView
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
            if (!IsLoad)
            {
                IsLoad = true;
                UIManager.Inst.LoadWindow(WinEnum.Win_Login);
            }
            // This call is outside the guard, so coming back after BeginExit shows the already
            // loaded window again without reloading it.
            UIManager.Inst.ShowWindow(WinEnum.Win_Login,true,UILayer.Bottom);
              Debug.Log("进入Login");
        }

        /// <summary>
        /// 退出场景
        /// </summary>
        public void BeginExit()
        {
            UIManager.Inst.CloseWindow(WinEnum.Win_Login);
        }

    }
}
