/*
 * Shows the PrefabPath, id and state of the BatteryInfo sent with ShowHeroInfos; the close button
 * hides the window.
 */
using BDFramework.UFlux;
using BDFramework.UI;
using UnityEngine.UI;

namespace ETHotfix
{
    /// <summary>
    /// 英雄信息：点击场上英雄时显示它的 BatteryInfo
    /// </summary>
    [UI((int)WinEnum.Win_HeroInfos, "Windows/UFlux/HeroInfos/Window_HeroInfos")]
    public class Window_HeroInfos : AWindow
    {
        [TransformPath("Name")] private Text NameText;
        [TransformPath("Id")] private Text IdText;
        [TransformPath("State")] private Text StateText;
        [TransformPath("BtnClose")] private Button BtnClose;

        public Window_HeroInfos(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            BtnClose.onClick.AddListener(Close);
        }

        [UIMessage((int)WinMsg.ShowHeroInfos)]
        private void ShowHeroInfos(UIMessageData data)
        {
            BatteryInfo battery = data.GetData<BatteryInfo>();
            NameText.text = battery.PrefabPath;
            IdText.text = "编号 " + battery.BatteryId;
            // Uses the same rule as the hero list: locked comes first, then the battle flag
            // decides between 已上阵 and 未上阵.
            StateText.text = !battery.IsUnLock ? "未解锁" : battery.IsInBattle ? "已上阵" : "未上阵";
        }
    }
}
