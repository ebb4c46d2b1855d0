/*
 * Drives the lobby window: it fills the player's nickname, VIP, gold and red-diamond labels, wires
 * every activity button to open its window, and keeps the red-packet progress bar current. Init
 * registers all button handlers and data listeners once. Open then asks the session for the user
 * record, fills the labels, loads the avatar from its URL, re-queries any locally remembered
 * charge order and starts auto attack. Server pushes reach the window through data listeners: gold
 * and diamond updates, a user refresh, VIP info, red-packet and attack results, and global
 * messages. Global messages share IsInShow and GlobalMessageQueue so that only one marquee line
 * scrolls at a time.
 */
using BDFramework.DataListener;
using BDFramework.ResourceMgr;
using BDFramework.UFlux;
using BDFramework.UI;
using DG.Tweening;
using ETModel;
using Google.Protobuf.Collections;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
namespace ETHotfix
{
    /// <summary>
    /// PopupWindow
    /// 打开的窗口
    /// </summary>
    [UI(WinEnum.Win_Lobby, "Windows/UFlux/Lobby/Window_Lobby")]
    public class Window_Lobby : AWindow<PropsLobbyWindow>
    {
        /// <summary>
        /// 玩家昵称
        /// </summary>
        [TransformPath("PlayerState/PlayerName/nickName")]
        private Text txtNickName;

        /// <summary>
        /// VIP等级
        /// </summary>
        [TransformPath("PlayerState/Vip/VipTxt")]
        private Text txtVip;

        /// <summary>
        /// 金币数量
        /// </summary>
        [TransformPath("TopHead/GoldCoinButton/num")]
        private Text txtGoldCoin;

        /// <summary>
        /// 红钻数量
        /// </summary>
        [TransformPath("TopHead/RedDiamondButton/num")]
        private Text txtRedDiamond;

        

        /// <summary>
        /// 玩家头像
        /// </summary>
        [TransformPath("PlayerState/headImg")]
        private Image UserImg;

        /// <summary>
        /// 邮件按钮
        /// </summary>
        [TransformPath("Activity/YouJian/YouJianBtn")]
        private Button btnMail;

        /// <summary>
        /// vip超值首充按钮
        /// </summary>
        [TransformPath("Activity/ChaoZhiShouChong/ChaoZhiShouChongBtn")]
        private Button btnShouChong;

        /// <summary>
        /// 充值商城按钮
        /// </summary>
        [TransformPath("Activity/ChongZhiShangCheng/ChongZhiShangChengBtn")]
        private Button btnShangCheng;

        /// <summary>
        /// 帮助按钮
        /// </summary>
        [TransformPath("TopHead/DescriptionButton")]
        private Button btnHelp;

        /// <summary>
        /// 折扣礼包按钮
        /// </summary>
        [TransformPath("Activity/ZheKouLiBao/ZheKouLiBaoBtn")]
        private Button btnZheKou;

        /// <summary>
        /// 任务界面
        /// </summary>
        [TransformPath("Activity/RenWu/RenWuBtn")]
        private Button btnTask;

        /// <summary>
        /// 福利界面
        /// </summary>
        [TransformPath("Activity/FuLi/FuLiBtn")]
        private Button btnFuLi;

        /// <summary>
        /// 在线礼包
        /// </summary>
        [TransformPath("Activity/ZaiXian/ZaiXianBtn")]
        private Button btnZaiXian;

        /// <summary>
        /// 招财猫
        /// </summary>
        [TransformPath("Activity/ZhaoCaiMao/ZhaoCaiBtn")]
        private Button btnZhaoCai;

        /// <summary>
        /// 存钱罐
        /// </summary>
        [TransformPath("Activity/CunQianGuan/CunQianGuanBtn")]
        private Button btnCunQian;

        /// <summary>
        /// 周月卡
        /// </summary>
        [TransformPath("Activity/YueZhouKa/YueZhouKaBtn")]
        private Button btnZhouYueKa;

        /// <summary>
        /// 排行榜
        /// </summary>
        [TransformPath("Activity/Ranking/Ranking")]
        private Button btnRank;

        /// <summary>
        /// 设置按钮
        /// </summary>
        [TransformPath("TopHead/SetButton")]
        private Button btnSetting;

        /// <summary>
        /// 红包按钮
        /// </summary>
        [TransformPath("RedPocketProgressBar")]
        private Button btnRedPocket;
        /// <summary>
        /// 完整(进度UI部分)
        /// </summary>
        [TransformPath("RedPocketProgressBar/Image")]
        private Image RedPocketProgress;

        /// <summary>
        /// 玩家等级图标
        /// </summary>
        [TransformPath("PlayerState/Vip")]
        private Transform VipTrans;
        //是否在打开
        bool isBatteryOpen = false;
        /// <summary>
        /// Root of the scrolling marquee; it is hidden until a message arrives and hidden again
        /// when each scroll ends.
        /// </summary>
        [TransformPath("GlobalMessage")]
        private Transform GlobalMsgTrans;
        /// <summary>
        /// Template Text child found under "Bg/Text"; it is cloned for each message and never moved
        /// itself.
        /// </summary>
        private Transform GlobalMessageText;
        /// <summary>
        /// Messages that arrive while another is scrolling; they are shown in arrival order, each
        /// one after the previous tween completes.
        /// </summary>
        private Queue<string> GlobalMessageQueue;
        /// <summary>
        /// True from the start of ShowGlobalMessage until its tween's OnComplete; while true, new
        /// messages are queued instead of shown.
        /// </summary>
        private bool IsInShow;
        /// <summary>
        /// 红包数据
        /// </summary>
        private Actor_GetRedPocketProgress redPocketData = new Actor_GetRedPocketProgress();
        public Window_Lobby(string path) : base(path)
        {
        }
        public async override void Init()
        {
            // base.Init runs first; the TransformPath-tagged fields such as GlobalMsgTrans are
            // used straight after it.
            base.Init();
            // The queue must exist before the GlobalMessage listener below is added, because that
            // listener may enqueue into it.
            this.GlobalMessageQueue = new Queue<string>();
            GlobalMessageText = GlobalMsgTrans.Find("Bg/Text");
            // The marquee starts hidden; ShowGlobalMessage turns it on only while a line is
            // scrolling.
            this.GlobalMsgTrans.gameObject.SetActive(false);
            // Each global message is either shown at once or, if a scroll is running, queued for
            // the OnComplete chain in ShowGlobalMessage to pick up.
            DataListenerTools.AddListener<Actor_GlobalMessage>(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.GlobalMessage, (o) =>
            {
                if (IsInShow == true)
                {
                    this.GlobalMessageQueue.Enqueue(o.Info);
                }
                else
                {
                    this.ShowGlobalMessage(o.Info);

                }
            });

            //初始化新手指引的设置
            NoviceComponent.Instance.SetStepGameObjectAndAction(2, this.txtGoldCoin.transform.parent.gameObject);
            // Step 11 is the same step that ShowRedPocketProgressUI shows once the first
            // red-packet condition is met.
            NoviceComponent.Instance.SetStepGameObjectAndAction(11, this.btnRedPocket.transform.gameObject);
            NoviceComponent.Instance.SetStepGameObjectAndAction(17, this.Transform.Find("NoviceGo").gameObject);
            //给金钱控件绑定飞金币动画
            FlyingComponent.Instance.CoinTrans = this.txtGoldCoin.transform;
            #region 地图选关移除部分
            DataListenerServer disv = DataListenerServer.Create("ChangeWindow");


            // Each LobbyMaps message logs every map's Id and name, then starts a match with
            // argument 1 whatever the list contains.
            DataListenerTools.AddListener(DataListenerServer.Create("LobbyMaps"), Msg.LobbyMaps, obj => {
                var mapInfos = (obj as RepeatedField<LobbyMapInfo>);
                for (int i = 0; i < mapInfos.Count; i++)
                {
                    LobbyMapInfo info =mapInfos[i];
                    BDebug.Log(info.Id+"name:"+info.MapName);
                }
                MapHelper.StartMatch(1).Coroutine();
                });
            #endregion
            #region 活动按钮
            this.btnMail.onClick.AddListener(this.OnMailBtnClick);
            this.btnShouChong.onClick.AddListener(this.OnShouChongBtnClick);
            this.btnZheKou.onClick.AddListener(this.OnZheKouBtnClick);
            this.btnTask.onClick.AddListener(this.OnTaskBtnClick);
            // The FuLi, ZaiXian, ZhaoCai, CunQian and ZhouYueKa buttons all open Win_FuLi and
            // differ only in the string sent with ShowFuLi, "1" through "5". The window is shown
            // before the message is sent to it.
            this.btnFuLi.onClick.AddListener(() =>
            {
                SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
                UIManager.Inst.ShowWindow(WinEnum.Win_FuLi, true);
                UIMessageData uMD = new UIMessageData(WinMsg.ShowFuLi, "1");
                UIManager.Inst.SendMessage(WinEnum.Win_FuLi, uMD);
            });
            this.btnZaiXian.onClick.AddListener(() =>
            {
                SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
                UIManager.Inst.ShowWindow(WinEnum.Win_FuLi, true);
                UIMessageData uMD = new UIMessageData(WinMsg.ShowFuLi, "2");
                UIManager.Inst.SendMessage(WinEnum.Win_FuLi, uMD);
            });
            this.btnZhaoCai.onClick.AddListener(() =>
            {
                SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
                UIManager.Inst.ShowWindow(WinEnum.Win_FuLi, true);
                UIMessageData uMD = new UIMessageData(WinMsg.ShowFuLi, "3");
                UIManager.Inst.SendMessage(WinEnum.Win_FuLi, uMD);
            });
            this.btnCunQian.onClick.AddListener(() =>
            {
                SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
                UIManager.Inst.ShowWindow(WinEnum.Win_FuLi, true);
                UIMessageData uMD = new UIMessageData(WinMsg.ShowFuLi, "4");
                UIManager.Inst.SendMessage(WinEnum.Win_FuLi, uMD);
            });
            this.btnZhouYueKa.onClick.AddListener(() =>
            {
                SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
                UIManager.Inst.ShowWindow(WinEnum.Win_FuLi, true);
                UIMessageData uMD = new UIMessageData(WinMsg.ShowFuLi, "5");
                UIManager.Inst.SendMessage(WinEnum.Win_FuLi, uMD);
            });
            this.btnRank.onClick.AddListener(this.OnRankBtnClick);
            this.btnSetting.onClick.AddListener(this.OnSettingBtnClick);
            this.btnRedPocket.onClick.AddListener(this.OnRedPocketClick);
            this.btnShangCheng.onClick.AddListener(this.onShangChengClick);
            #endregion

            //金币监听
            DataListenerTools.AddListener(DataListenerServer.GetService("UpdateGold"), Msg.UpdateGold, obj =>
            {
                var data = obj as Actor_UpdateUserGold;
                // Below ten million the exact count is shown; from there up it is divided by 10000
                // and shown with two decimals and the 万 suffix, e.g. 12,345,678 gives 1234.5678
                // and displays "1234.57万". Open and the ReGetUserInfo listener use the same
                // format, so a change here should be made in all three places.
                txtGoldCoin.text = data.AllGold<10000000 ? data.AllGold.ToString() : ((data.AllGold / 10000f).ToString("#0.00")+"万" );
            });

            //红钻石监听
            DataListenerTools.AddListener(DataListenerServer.GetService("UpdateRedDiamond"), Msg.UpdateRedDiamond, obj =>
            {
                var data = obj as Actor_UpdateUserRedDiamond;
                txtRedDiamond.text = data.AllRedDiamond.ToString();
            });

            //红包进度
            DataListenerTools.AddListener<Actor_GetRedPocketProgress>(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.RedPocketProgress, (p) =>
            {
                // The pushed packet is not read here; the bar is redrawn from RedPacketComponent's
                // stored progress.
                ShowRedPocketProgressUI();
            });
            //怪物攻击后进度
            DataListenerTools.AddListener<Actor_AttackMonster>(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AttackMonster, (o) =>
            {
                //攻击无错误时更新进度条
                if (o.Error == ErrorCode.ERR_Success)
                {
                    // Only successful attacks redraw the bar; failed attacks leave it as it was.
                    ShowRedPocketProgressUI();
                }
            });

            //刷新用户金钱
            DataListenerTools.AddListener(DataListenerComponent.Instance.CustomDataListenerServer, Msg.ReGetUserInfo, async (o) =>
            {
                A1001_GetUserInfo_C2G userInfoRequest = new A1001_GetUserInfo_C2G();
                // Fetches the user again and replaces UserComponent's user before refreshing gold,
                // red diamond and VIP text; the nickname and avatar are not touched here.
                A1001_GetUserInfo_G2C userInfo = (A1001_GetUserInfo_G2C)await SessionComponent.Instance.Session.Call(userInfoRequest);

                UserComponent.Instance.User = userInfo.User;
                txtGoldCoin.text = userInfo.User.Gold<10000000 ? userInfo.User.Gold.ToString() : ((userInfo.User.Gold / 10000f).ToString("#0.00")+"万");
                txtRedDiamond.text = userInfo.User.RedDiamond.ToString();
                this.txtVip.text = "VIP " + userInfo.User.VIP.ToString();
            });

            //VIP信息赋值
            DataListenerTools.AddListener(DataListenerComponent.Instance.CustomDataListenerServer, Msg.VipInfoGet, p =>
            {
                // The level comes from ChargeComponent, not from the message, so the listener
                // needs no payload.
                int level = ChargeComponent.Instance.GetRoleVipLevel();
                if (level > 0)
                {
                    VipTrans.Find("VipIcon").gameObject.SetActive(true);
                    VipTrans.Find("VipTxt").GetComponent<Text>().text = "VIP " + level.ToString();
                    // The icon prefab path is built from the level, e.g. level 3 loads
                    // "Prefabs/VIP/V3". The loaded GameObject's SpriteRenderer sprite is copied
                    // into the Image, which is then resized to the sprite's native size.
                    BResources.AsyncLoad<GameObject>("Prefabs/VIP/V" + level.ToString(), spr =>
                    {

                        if (spr != null)
                        {
                            VipTrans.Find("VipIcon").GetComponent<Image>().sprite = spr.GetComponent<SpriteRenderer>().sprite;
                            VipTrans.Find("VipIcon").GetComponent<Image>().SetNativeSize();
                        }
                    });
                }
                else
                {
                    // For level 0 or below the icon is hidden and the text is fixed to "VIP 0".
                    VipTrans.Find("VipIcon").gameObject.SetActive(false);
                    VipTrans.Find("VipTxt").GetComponent<Text>().text = "VIP 0";
                }
            });

            // The VIP badge and the avatar image both need a Button component on their objects, or
            // GetComponent returns null here.
            this.VipTrans.GetComponent<Button>().onClick.AddListener(() =>
            {
                UIManager.Inst.ShowWindow(WinEnum.Win_Vip, true);
            });

            UserImg.GetComponent<Button>().onClick.AddListener(() =>
            {
                UIManager.Inst.ShowWindow(WinEnum.Win_Setting, true);
            });
            this.btnHelp.onClick.AddListener(() =>
            {
                UIManager.Inst.ShowWindow(WinEnum.Win_Help, true);
            });
        }


        /// <summary>
        /// Redraws the red-packet bar from RedPacketComponent: the fill shows progress toward the
        /// next stage, the State badge names the stage reached, and the text shows either the
        /// damage still needed or the completed notice.
        /// </summary>
        private void ShowRedPocketProgressUI()
        {
            // Read before the switch; it is shown in the text unless all three stages are done.
            long needAttackCount = RedPacketComponent.Instance.GetNeedAttackCount();



            //state -1是打开的所剩伤害显示和进度条背景 0是一阶段待领取,1是二阶段待领取,2是三阶段待领取
            long state = RedPacketComponent.Instance.GetCanGetRedPacketIndex();
          
            // Both labels are looked up by child path on every redraw, so renaming those children
            // in the prefab breaks this method.
            Text stateTxt = btnRedPocket.transform.Find("State/Text").GetComponent<Text>();
            Text txtNeedHarm = btnRedPocket.transform.Find("Text/Image/Text").GetComponent<Text>();
            // The State badge is switched on by default; only state -1 hides it again.
            btnRedPocket.transform.Find("State").gameObject.SetActive(true);
            //显示红包进度部分
            switch (state)
            {
                // No stage reached yet: the fill is damage over the first condition, e.g. 300
                // damage against a condition of 1000 fills 0.3.
                case -1:
                    btnRedPocket.transform.Find("State").gameObject.SetActive(false);
                    Debug.LogWarning(RedPacketComponent.Instance.Progress.UserHarm);
                    Debug.LogWarning(RedPacketComponent.Instance.Progress.RedPocketConfig[0].RedPocketCodition);
                    RedPocketProgress.fillAmount = (float)RedPacketComponent.Instance.Progress.UserHarm / (float)RedPacketComponent.Instance.Progress.RedPocketConfig[0].RedPocketCodition;
                    break;
                // First stage reached: the fill is the damage beyond the first condition divided
                // by the second condition, e.g. damage 1500, first 1000, second 2000 gives
                // 500/2000 = 0.25.
                case 0:
                    //已达成(一阶)

                    stateTxt.text = "一阶达成";
                    //进度条下
                    RedPocketProgress.fillAmount = (float)(RedPacketComponent.Instance.Progress.UserHarm - RedPacketComponent.Instance.Progress.RedPocketConfig[0].RedPocketCodition) / (float)RedPacketComponent.Instance.Progress.RedPocketConfig[1].RedPocketCodition;
                    break;
                // Second stage reached: same shape, using the damage beyond the second condition
                // divided by the third condition.
                case 1:
                    //已达成(二阶)
                    stateTxt.text = "二阶达成";
                    //进度条下
                    RedPocketProgress.fillAmount = (float)(RedPacketComponent.Instance.Progress.UserHarm - RedPacketComponent.Instance.Progress.RedPocketConfig[1].RedPocketCodition) / (float)RedPacketComponent.Instance.Progress.RedPocketConfig[2].RedPocketCodition;
                    break;
                // All three stages reached: the bar is simply full.
                case 2:
                    //已达成(三阶)
                    stateTxt.text = "三阶达成";
                    RedPocketProgress.fillAmount = 1;
                    break;
            }

            //三阶达成时显示达成条件,否则显示还需伤害

            txtNeedHarm.text = state == 2 ? $"<color=#FFEF77>达成条件!</color>" : $"{needAttackCount.ToString()}";

            // Once the damage reaches the first condition, novice step 11 (the red-packet button
            // registered in Init) is shown, on every redraw that meets it.
            if (RedPacketComponent.Instance.Progress.UserHarm >= RedPacketComponent.Instance.Progress.RedPocketConfig[0].RedPocketCodition)
            {
                NoviceComponent.Instance.ShowNoviceStep(11);
            }
        }
        #region 界面打开关闭按钮函数
        /// <summary>
        /// 进入商城现实界面
        /// </summary>
        private void onShangChengClick()
        {
            // Each click handler below plays the same click clip at volume 0.6 and opens one
            // window.
            SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
            UIManager.Inst.ShowWindow(WinEnum.Win_Shop, true);
        }
        /// <summary>
        /// 进入红包界面点击
        /// </summary>
        private void OnRedPocketClick()
        {
            SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
            UIManager.Inst.ShowWindow(WinEnum.Win_RedPocket, true);
        }

        /// <summary>
        /// 打开设置界面
        /// </summary>
        private void OnSettingBtnClick()
        {
            SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
            UIManager.Inst.ShowWindow(WinEnum.Win_Setting, true);
        }

        /// <summary>
        /// 打开排行榜界面
        /// </summary>
        private void OnRankBtnClick()
        {
            SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
            UIManager.Inst.ShowWindow(WinEnum.Win_Rank, true);
        }

        /// <summary>
        /// 打开任务界面
        /// </summary>
        private void OnTaskBtnClick()
        {
            SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
            UIManager.Inst.ShowWindow(WinEnum.Win_Task, true);
        }

        /// <summary>
        /// 打开折扣礼包界面
        /// </summary>
        private void OnZheKouBtnClick()
        {
            // Until the charge model has been loaded the discount store is not opened; a tip is
            // shown instead and no click sound plays.
            if (ChargeComponent.Instance.GameChargeModel == null)
            {
                FlyingComponent.Instance.ShowTips("数据拉取中，请稍后重试");
                return;
            }
            SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
            UIManager.Inst.ShowWindow(WinEnum.Win_DiscountStore, true);
        }



        /// <summary>
        /// 打开首充界面
        /// </summary>
        private void OnShouChongBtnClick()
        {
            UIManager.Inst.ShowWindow(WinEnum.Win_FirstCharge, true);
            SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
        }

        /// <summary>
        /// 打开邮件界面
        /// </summary>
        private void OnMailBtnClick()
        {
            UIManager.Inst.ShowWindow(WinEnum.Win_Email, true);
            SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
        }
        #endregion
        /// <summary>
        /// 打开时
        /// </summary>
        public async override void Open()
        {
            // Everything after the await runs only once the user info reply arrives; if the reply
            // cannot be cast to A1001_GetUserInfo_G2C, userInfo is null and the following lines
            // throw.
            base.Open();

            // Started without waiting, so the map info request and the user info call below run
            // side by side.
            MapHelper.GetLobbyMapInfo().Coroutine();
            //请求拉取用户信息
            A1001_GetUserInfo_C2G userInfoRequest = new A1001_GetUserInfo_C2G();
            A1001_GetUserInfo_G2C userInfo = (A1001_GetUserInfo_G2C)await SessionComponent.Instance.Session.Call(userInfoRequest);
            // UserComponent's user is replaced before the avatar and the charge-order key below
            // read it.
            UserComponent.Instance.User = userInfo.User;
            txtRedDiamond.text = userInfo.User.RedDiamond.ToString();
            txtGoldCoin.text = userInfo.User.Gold < 10000000 ? userInfo.User.Gold.ToString() : ((userInfo.User.Gold / 10000f).ToString("#0.00")+"万");
            this.txtVip.text = "VIP " + userInfo.User.VIP.ToString();
            this.txtNickName.text = userInfo.User.NickName;

            // The avatar download starts only for a non-empty icon URL; otherwise the prefab's
            // default image stays.
            if (!string.IsNullOrEmpty(UserComponent.Instance.User.Icon))
            {
                IEnumeratorTool.StartCoroutine(SetUserHeadImg(UserComponent.Instance.User.Icon));
            }

            NoviceComponent.Instance.ShowNoviceStep(1);

            //如果本地缓存的玩家上次充值的报文,则请求拉取
            if (PlayerPrefs.HasKey("LastChargeOrderId_" + UserComponent.Instance.User.UserId.ToString()))
            {
                // The key is per user id, so each account on the device keeps its own pending
                // order.
                string orderId = PlayerPrefs.GetString("LastChargeOrderId_" + UserComponent.Instance.User.UserId.ToString());

                //主动向服务端查询上次的订单
                SessionComponent.Instance.Session.Send(new Actor_QueryChargeOrder() {OrderId = orderId });
                // The key is deleted right after the query is sent, so each stored order is
                // queried at most once, whatever the reply.
                PlayerPrefs.DeleteKey("LastChargeOrderId_" + UserComponent.Instance.User.UserId.ToString());
            }
            //初始化自动攻击
            MonsterComponent.Instance.InitAutoAttack();
        }
        /// <summary>
        /// Downloads the icon URL as a texture and, on success, builds a sprite covering the whole
        /// texture with a centred pivot and puts it on the avatar image; on an HTTP or network
        /// error it only logs the error.
        /// </summary>
        IEnumerator SetUserHeadImg(string icon)
        {
            UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture(icon);
            yield return webRequest.SendWebRequest();
            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                Debug.Log(webRequest.error);
            }
            else
            {
                //获取texture资源
                Texture2D originalTexture2D = (webRequest.downloadHandler as DownloadHandlerTexture).texture;
                //将texture转换为Sprite类型           
                Sprite imageSprite = Sprite.Create(originalTexture2D, new Rect(0, 0, originalTexture2D.width, originalTexture2D.height), new Vector2(0.5f, 0.5f));
                UserImg.sprite = imageSprite;
            }
            // The request is disposed on both the success and the error path.
            webRequest.Dispose();
        }
        #region 全局跑马灯提示
        /// <summary>
        /// Scrolls one message across the marquee: it clones the template text, starts it at x =
        /// 400 and tweens it linearly over 15 seconds to minus the text's pixel width, so the whole
        /// line leaves the left edge. OnComplete hides the marquee, clears IsInShow, starts the
        /// next queued message if there is one, and destroys the clone half a second later.
        /// </summary>
        private void ShowGlobalMessage(string msg)
        {
            GameObject copyGo = null;
            try
            {
                // The flag is set before anything else, so messages arriving during this call go
                // to the queue.
                this.IsInShow = true;
                this.GlobalMsgTrans.gameObject.SetActive(true);
                copyGo = GameObject.Instantiate(GlobalMessageText.gameObject, GlobalMessageText.parent);
                copyGo.GetComponent<Text>().text = msg;
                copyGo.transform.SetParent(GlobalMessageText.parent);
                copyGo.transform.localScale = Vector3.one;
                copyGo.transform.localPosition = new Vector3(400, 0, 0);
                // The target is the negative rendered width, e.g. a 200-pixel line ends at x =
                // -200, which is just past its start at the left edge.
                Vector3 targetV3 = new Vector3(0 - this.CalculateLengthOfText(msg, copyGo.GetComponent<Text>()), 0, 0);
                copyGo.transform.DOLocalMove(targetV3, 15).SetEase(Ease.Linear).OnComplete(() =>
                {
                    this.GlobalMsgTrans.gameObject.SetActive(false);
                    this.IsInShow = false;
                    if (this.GlobalMessageQueue.Count > 0)
                    {
                        // Recursion through OnComplete drains the queue one message per 15-second
                        // scroll; the marquee hidden two lines above is shown again at once by
                        // this call.
                        this.ShowGlobalMessage(this.GlobalMessageQueue.Dequeue());
                    }
                    GameObject.Destroy(copyGo, 0.5f);
                });
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 计算文本的长度
        /// </summary>
        /// <param name="message"></param>
        /// <param name="tex"></param>
        /// <returns></returns>
        int CalculateLengthOfText(string message, Text tex)
        {
            // Returns the line's width in pixels as the sum of each character's advance at the
            // Text's font size and style, e.g. ten characters that each advance 20 give 200.
            int totalLength = 0;
            Font myFont = tex.font;
            // The characters must be requested into the font texture at this size and style first,
            // otherwise GetCharacterInfo may not find them.
            myFont.RequestCharactersInTexture(message, tex.fontSize, tex.fontStyle);
            CharacterInfo characterInfo = new CharacterInfo();
            char[] arr = message.ToCharArray();
            foreach (char c in arr)
            {
                // If a character is not found, characterInfo keeps its previous value and that
                // advance is counted again.
                myFont.GetCharacterInfo(c, out characterInfo, tex.fontSize, tex.fontStyle);
                totalLength += characterInfo.advance;
            }
            return totalLength;
        }
        #endregion
    }
}
