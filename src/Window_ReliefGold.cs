/*
 * Shows a relief-gold grant: a UI message carries the gold amount and today's claim count and
 * limit, the window writes them into its texts and plays a reward sound, and a missing message or
 * payload closes the window instead.
 */
using BDFramework.UFlux;
using BDFramework.UI;
using UnityEngine;
using UnityEngine.UI;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 救济金窗口  
    /// </summary>
    [UI((int)WinEnum.Win_Relief, "Windows/UFlux/ReliefGold/Window_ReliefGold")]
    public class Window_ReliefGold : AWindow
    {
        [TransformPath("BtnClose")]
        private Button CloseBtn;
        [TransformPath("Gold")]
        private Text GoldText;
        [TransformPath("Tips")]
        private Text CountTipsCount;

        public Window_ReliefGold(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            CloseBtn.onClick.AddListener((() =>
            {
                this.Close();
            }));
        }

        public override void Open()
        {
            base.Open();
        }

        /// <summary>
        /// Receives WinMsg.ReliefGold messages; closing on null input keeps old values from staying
        /// on screen.
        /// </summary>
        [UIMessage((int)WinMsg.ReliefGold)]
        private void OnReliefGoldMessage(UIMessageData msg)
        {
            if (msg == null)
            {
                Close();
                return;
            }
            Actor_ReliefRewardInfo responseReward = msg.GetData<Actor_ReliefRewardInfo>();
            if (responseReward == null)
            {
                Close();
                return;
            }
            GoldText.text = "金币 X " + responseReward.Gold;
            // Rich-text colors highlight the count and the limit, e.g. 2 and 5 read "当前已领 2 次
            // (今日可领 5 次)".
            CountTipsCount.text = "<color=#FFFFFF>当前已领</color><color=#FFFF00> " + responseReward.TodayGetCount + " </color><color=#FFFFFF>次</color><color=#FFFFFF> (今日可领</color><color=#FFFF00> " + responseReward.TodayMaxCount + " </color><color=#FFFFFF>次)</color>";
            ETModel.SoundComponent.Instance.PlayClip("Prefabs/Audio/getreward", 0.8f);
        }
    }
}
