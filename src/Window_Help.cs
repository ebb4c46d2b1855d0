using BDFramework.UFlux;
using BDFramework.UI;
using UnityEngine.UI;

namespace ETHotfix
{
    /// <summary>
    /// 帮助: opened by the lobby's description button and by the last tutorial step.
    /// </summary>
    [UI((int)WinEnum.Win_Help, "Windows/UFlux/Help/Window_Help")]
    public class Window_Help : AWindow
    {
        [TransformPath("BtnClose")] public Button BtnClose;

        public Window_Help(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            BtnClose.onClick.AddListener(Close);
        }
    }
}
