/*
 * Drives a red-envelope reward window: three progress tiers are drawn from server progress data,
 * each reached tier shows a button that requests its reward, and an envelope panel shows the
 * amount won. Init registers server listeners. The progress listener stores its reply in the
 * shared RedPacketComponent.Instance.Progress and redraws through ShowUIData. The reward listener
 * fills the envelope and sends a new progress request, so the bars refresh after a claim. Open
 * sends the first progress request each time the window opens. With auto-receive on, the amount is
 * shown at once and closeUI hides the panel after about three seconds; otherwise the player
 * presses the envelope button first.
 */
using System.Collections;
using BDFramework.DataListener;
using BDFramework.UFlux;
using BDFramework.UI;
using ETModel;
using UnityEngine;
using UnityEngine.UI;

namespace ETHotfix
{
    [UI((int)WinEnum.Win_RedPocket, "Windows/UFlux/RedPocket/Window_RedPocket")]
    public class Window_RedPocket : AWindow
    {
        /// <summary>
        /// Latest reward reply; only its RedPocket amount is read, to fill the envelope texts and
        /// the tip.
        /// </summary>
        private Actor_GetRedPocket UserRedPocketReward;//返回的红包奖励消息数据

        [TransformPath("BtnClose")] public Button BtnClose;
        [TransformPath("RedPocketProgressBar")]
        public Transform RedPocketProgressBar;
        [TransformPath("Btn3")]
        public Transform Progress3;
        [TransformPath("Btn2")]
        public Transform Progress2;
        [TransformPath("Btn1")]
        public Transform Progress1;
        [TransformPath("AutoReceiver")]
        public Toggle AutoReceiver;//自动领取
        [TransformPath("OpenRedPocket")]
        public Transform OpenRedPocket;//点击打开后出来的红包
        [TransformPath("OpenRedPocket/Button")]
        public Button OpenRedPacketBtn;

        /// <summary>
        /// Countdown shared with closeUI; it is reset to 3 at each start.
        /// </summary>
        private int time = 3;
        /// <summary>
        /// Handle from IEnumeratorTool.StartCoroutine; the reward listener and the envelope button
        /// both stop it before starting a new timer.
        /// </summary>
        private int closeUICoroutine;

        public Window_RedPocket(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            // Ties tutorial step 12 to the first tier's unlock button; Open shows step 12 and both
            // closing paths show step 13.
            NoviceComponent.Instance.SetStepGameObjectAndAction(12, Transform.Find("Btn1/BtnUnlock").gameObject, null);
            //关闭按钮的监听
            BtnClose.onClick.AddListener(() =>
            {
                Close();
                NoviceComponent.Instance.ShowNoviceStep(13);
            });

            //开启红包的单击监听
            OpenRedPocket.Find("BG").GetComponent<Button>().onClick.AddListener(() =>
            {
                //如果已经打开了 就关闭窗口
                if (OpenRedPocket.Find("RewardImage").gameObject.activeSelf)
                {
                    // The background works in two clicks: the first reveals RewardImage, and the
                    // second hides the panel, asks for fresh progress and closes the window.
                    OpenRedPocket.gameObject.SetActive(false);
                    SessionComponent.Instance.Session.Send(new Actor_GetRedPocketProgress());
                    Close();
                    NoviceComponent.Instance.ShowNoviceStep(13);
                }
                else
                {
                    //打开了
                    OpenRedPocket.Find("RewardImage").gameObject.SetActive(true);
                }
            });

            //更新红包进度
            DataListenerComponent.Instance.ProtoDataListenerServer.AddListener(Msg.RedPocketProgress,
                (Actor_GetRedPocketProgress p) =>
                {
                    // Stored in the shared component because ShowUIData reads Progress from there,
                    // not from this reply.
                    RedPacketComponent.Instance.Progress = p;
                    //设置红包进度信息
                    this.ShowUIData();
                });

            //获取红包的监听
            DataListenerComponent.Instance.ProtoDataListenerServer.AddListener(Msg.RedPocketReward,
                (Actor_GetRedPocket p) =>
                {
                    UserRedPocketReward = p;
                    
                    OpenRedPocket.gameObject.SetActive(true);
                    // The raw amount is shown, and on the next line it is divided by 10000 as
                    // yuan, e.g. 25000 gives "=2.5元".
                    OpenRedPocket.Find("RewardImage/Text").GetComponent<Text>().text = UserRedPocketReward.RedPocket.ToString();//红包的数量
                    OpenRedPocket.Find("RewardImage/RedText")
                        .GetComponent<Text>().text = "=" + (UserRedPocketReward.RedPocket / 10000f).ToString() + "元";
                    //再次让进度条请求一下
                    SessionComponent.Instance.Session.Send(new Actor_GetRedPocketProgress());

                    //没有打开自动领取 就显示打开按钮
                    if (!RedPacketComponent.Instance.IsAutoGet)
                    {
                        // Manual claim: the reward stays hidden until OpenRedPacketBtn reveals it
                        // and starts the hide timer.
                        OpenRedPocket.Find("Button").gameObject.SetActive(true);
                        OpenRedPocket.Find("RewardImage").gameObject.SetActive(false);
                    }
                    else
                    {
                        // Auto claim: the reward is shown and announced at once.
                        OpenRedPocket.Find("Button").gameObject.SetActive(false);
                        OpenRedPocket.Find("RewardImage").gameObject.SetActive(true);
                        FlyingComponent.Instance.ShowTips("成功领取" + UserRedPocketReward.RedPocket.ToString() + "红钻(=" +
                                                          (UserRedPocketReward.RedPocket / 10000f).ToString() +
                                                          "元)");
                        // Stopping first keeps a single timer running, so an earlier timer cannot
                        // hide a newer envelope early.
                        IEnumeratorTool.StopCoroutine(closeUICoroutine);
                        closeUICoroutine = IEnumeratorTool.StartCoroutine(closeUI());
                    }
                });


            // The listener that copies this toggle into IsAutoGet is added below, so this reset
            // does not change RedPacketComponent.Instance.IsAutoGet.
            AutoReceiver.isOn = false;

            //监听每次攻击是否出现红包
            DataListenerComponent.Instance.ProtoDataListenerServer.AddListener(Msg.AttackMonster,
                (Actor_AttackMonster o) =>
                {
                    // Only successful attacks redraw; the redraw uses the stored Progress, because
                    // this reply's other fields are not read.
                    if (o.Error == ErrorCode.ERR_Success)
                    {
                        this.ShowUIData();
                    }
                });

            //点击打开红包
            OpenRedPacketBtn.onClick.AddListener(() =>
            {
                // Same three-second hide timer as the auto-claim path.
                OpenRedPocket.Find("RewardImage").gameObject.SetActive(true);
                IEnumeratorTool.StopCoroutine(closeUICoroutine);
                closeUICoroutine = IEnumeratorTool.StartCoroutine(closeUI());
            });

            //自动领取按钮
            AutoReceiver.onValueChanged.AddListener((p) => { RedPacketComponent.Instance.IsAutoGet = p; });
        }


        /// <summary>
        /// Hides the opened envelope about 3 seconds after start: the loop runs for time 3,2,1,0
        /// with one-second waits, hiding at 0. Starting it again stops the earlier run first.
        /// </summary>
        IEnumerator closeUI()
        {
            time = 3;
            while (time >= 0)
            {
                if (time == 0)
                {
                    OpenRedPocket.Find("RewardImage").gameObject.SetActive(false);
                    OpenRedPocket.gameObject.SetActive(false);
                }

                time--;
                yield return new WaitForSeconds(1.0f);
            }
        }


        /// <summary>
        /// 设置Ui界面的数据
        /// </summary>
        private void ShowUIData()
        {
            // Needs Progress set and at least three RedPocketConfig entries, each with two reward
            // values. Scene names use the 1-based i (Scrollbar1, Btn1, "1/unlock"), while the
            // config index is i - 1.
            var p = RedPacketComponent.Instance.Progress;
            //设置三个宝箱
            for (int i = 1; i <= 3; i++)
            {
                //设置红包进度值 0-1f
                Scrollbar progressValue = RedPocketProgressBar.Find("Scrollbar" + i).GetComponent<Scrollbar>();
                GameObject gold = RedPocketProgressBar.Find(i.ToString() + "/unlock").gameObject;
                GameObject button = Transform.Find("Btn" + i.ToString() + "/BtnUnlock").gameObject;
                Text gold1 = Transform.Find("Btn" + i.ToString() + "/Price").GetComponent<Text>();
                Text state = Transform.Find("Btn" + i.ToString() + "/State").GetComponent<Text>();
                Text progressState = Transform.Find("Btn" + i.ToString() + "/ProgressState").GetComponent<Text>();
                
                //显示奖励范围
                gold1.text = (p.RedPocketConfig[i - 1].RedDiamondRewards[0] / 10000f).ToString() + "万" + "-" +
                             (p.RedPocketConfig[i - 1].RedDiamondRewards[1] / 10000f).ToString() + "万";


                // A reached tier gets a full bar, the unlock effect and the claim button.
                if (RedPacketComponent.Instance.IsIndexRedPacketCanGet(i - 1))
                {
                    //表示达到了条件,显示
                    progressValue.size = 1.0f;
                    //显示金币宝箱特效
                    gold.SetActive(true);
                    button.SetActive(true);
                    state.text = "可开启";
                    //提示领取奖励
                    progressState.text = "<color=#FFEF77>点击上方按钮领取奖励</color>";
                }
                else
                {
                    //计算比例
                    progressValue.size = (float) p.UserHarm / p.RedPocketConfig[i - 1].RedPocketCodition;
                    gold.SetActive(false);
                    button.SetActive(false);
                    state.text = "未达成";
                    //显示还需点击的次数
                    progressState.text =
                        string.Format("再点杀<color=#87E162>{0}</color>下可领取",
                            RedPacketComponent.Instance.GetNeedAttackCount(i - 1));
                }

                //移除掉事件监听
                button.GetComponent<Button>().onClick.RemoveAllListeners();
                // The for-loop variable is shared by every closure, so each button copies its own
                // tier; without the copy every button would send 4. The request carries this
                // 1-based tier number.
                int currentIndex = i;
                button.GetComponent<Button>().onClick.AddListener(() =>
                {
                    //请求一下红包
                    SessionComponent.Instance.Session.Send(new Actor_GetRedPocket()
                    {
                        RedPocketProgress = currentIndex,
                    });
                });
            }
        }

        /// <summary>
        /// The progress reply reaches the listener set in Init, which stores it and redraws the
        /// tiers.
        /// </summary>
        public override void Open()
        {
            base.Open();

            //每次打开的时候就请求一次红包的进度
            var request = new Actor_GetRedPocketProgress();
            SessionComponent.Instance.Session.Send(request);
            
            //红包打开后 新手引导
            NoviceComponent.Instance.ShowNoviceStep(12);
        }
    }
}
