/*
 * Tracks tutorial steps. ShowNoviceStep opens the tutorial window for a step once per user and in
 * order, recording progress in PlayerPrefs. SetStepGameObjectAndAction registers a GameObject and
 * an optional callback per step number in NoviceSteps. Awake must run before either method, since
 * it creates the dictionary and sets Instance.
 */
using BDFramework.Mgr;
using BDFramework.UFlux;
using UnityEngine;
using UnityEngine.UI;

namespace ETHotfix
{
    public class NoviceComponent : Component
    {
        public static NoviceComponent Instance;

        public System.Collections.Generic.Dictionary<int, NoviceStep> NoviceSteps;

        public int AttackMonsterCount;
        
        public void Awake()
        {
            Instance = this;
            NoviceSteps = new System.Collections.Generic.Dictionary<int, NoviceStep>();
        }
        
        /// <summary>
        /// 显示新手引导
        /// </summary>
        /// <param name="step"></param>
        public void ShowNoviceStep(int step)
        {
            var userId = UserComponent.Instance.User.UserId;
            // The per-step key marks a step as already shown; the plain "_Novice" key holds the
            // last step shown.
            if(!PlayerPrefs.HasKey(userId + "_Novice_"+step))
            {
                // A later step needs the previous step to be the last one shown: with a stored
                // value of 2, step 3 opens but step 4 is skipped.
                if (step <= 1 || PlayerPrefs.GetInt(userId+"_Novice") == step-1)
                {
                    UIManager.Inst.ShowWindow(BDFramework.UI.WinEnum.Win_Novice, true);
                    var uiMessageData = new UIMessageData(BDFramework.UI.WinMsg.Novice,step.ToString());
                    UIManager.Inst.SendMessage(BDFramework.UI.WinEnum.Win_Novice, uiMessageData);
                    PlayerPrefs.SetInt(userId + "_Novice_"+step, 1);
                    PlayerPrefs.SetInt(userId + "_Novice", step);
                }
            }

        }
        
        /// <summary>
        /// 给新手引导添加游戏物体
        /// </summary>
        /// <param name="step"></param>
        /// <param name="gameObject"></param>
        public void SetStepGameObjectAndAction(int step, GameObject gameObject, System.Action action = null)
        {
            // The first registration of a step wins; later calls with the same step are ignored.
            if (!NoviceSteps.ContainsKey(step))
            {
                Debug.Log("设置引导步骤: " + step + ", GameObject:" + gameObject.name);
                NoviceSteps.Add(step, new NoviceStep{GameObject = gameObject, Action = action});
            }
        }
    }

    public class NoviceStep
    {
        public GameObject GameObject;
        public System.Action Action;
    }
}
