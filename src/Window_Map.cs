/*
 * Binds a small window with three buttons: btnStart sends Actor_GamerReady_MeldaVex over the
 * current session, and btn_kill runs onAttack. Nothing in this class attaches a listener to
 * btn_back2lobby.
 */
using BDFramework.UFlux;
using BDFramework.UI;
using ETModel;
using UnityEngine;
using UnityEngine.UI;

namespace ETHotfix
{
    /// <summary>  
    /// Main GUI  
    /// </summary>  
    [UIAttribute((int)WinEnum.Win_Map, "Windows/UFlux/Map/Window_Map")]
    public class Window_Map : AWindow
    {

        [TransformPath("btn_back2lobby")]
        public Button btn_back2lobby;

        [TransformPath("btn_kill")]
        public Button btn_kill;
         [TransformPath("btnStart")]
        public Button btnStart;

        #region 

        /// <summary>  
        /// UI窗体类  
        /// </summary>  
        /// <param name="path"></param>   
        public Window_Map(string path) : base(path)
        {
        }

        /// <summary>   
        /// 窗体初始化   
        /// </summary>   
        public override void Init()
        {
            base.Init();
           // Listeners are added once in Init, so reopening the window does not add them again.
           btnStart.onClick.AddListener(onStart);
           btn_kill.onClick.AddListener(onAttack);
        }
        void onAttack()
        {

            var index = RandomHelper.RandomNumber(100, 1000).ToString();
        }

        /// <summary>   
        /// 打开窗体  
        /// </summary>   
        public override void Open()
        {
        	base.Open();
        }

        /// <summary>   
        /// 关闭窗体   
        /// </summary>   
        public override void Close()
        {
        	base.Close();
        }
        

        #endregion

        /// <summary>
        /// Sends a ready request with no fields set; this class registers no handler for a reply.
        /// </summary>
        public void onStart(){
            var session=SessionComponent.Instance.Session;
            session.Send(new Actor_GamerReady_MeldaVex());
        }
    }

}
