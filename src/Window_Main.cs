/*
 * Drives the main battle HUD, which shows the gold reward estimate, item buttons with bag counts
 * and cooldown overlays, the monster name and HP bar, a boss countdown, a manual refresh button
 * and a three-line kill log. Init wires button clicks that send Actor_* requests over the current
 * session. It also registers listeners on the proto, custom and named data listener services, and
 * their callbacks write the HUD when responses or messages arrive. Shared fields such as LiveTime,
 * IsAlive, ReflushTime and CanUseReflush are written by those callbacks and read by coroutines
 * started through IEnumeratorTool, each of which ticks once per second. Open publishes false on
 * AutoAttackChange, so every opening starts with auto attack off.
 */
using System.Collections;
using System.Collections.Generic;
using BDFramework.DataListener;
using BDFramework.Mgr;
using BDFramework.UFlux;
using BDFramework.UI;
using ETModel;
using Google.Protobuf.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ETHotfix
{
    /// <summary>  
    /// Main GUI  
    /// </summary>  
    [UIAttribute((int)WinEnum.Win_Main, "Windows/UFlux/Main/Window_Main")]
    public class Window_Main : AWindow
    {

        [TransformPath("Function/RedDiamond/Sum")]
        public Text RedDiamondRewardText;
        /// <summary>
        /// Shows monster level × cannon multiple × in-battle count, recomputed on every monster
        /// refresh and on every BatteryOrCannonChange.
        /// </summary>
        [TransformPath("Function/GoldCoin/Sum")]
        public Text GoldRewardText;
        
        /// <summary>
        /// Count texts are filled from BagComponent each time AllBagInfo arrives; each button is
        /// paired with the item id its click handler sends.
        /// </summary>
        [TransformPath("Function/BoomButton/Num")]
        public Text ShengJianItemCountText;
        [TransformPath("Function/BoomButton")]
        public Button ShengJianButton;
        [TransformPath("Function/BossButton/Num")]
        public Text LingPaiItemCountText;
        [TransformPath("Function/BossButton")]
        public Button LingPaiButton;
        [TransformPath("Function/FrenzyButton/Num")]
        public Text KuangBaoItemCountText;
        [TransformPath("Function/FrenzyButton")]
        public Button KuangBaoButton;
        /// <summary>
        /// Cooldown overlays are hidden in Init and shown only while a cooldown coroutine runs,
        /// with fillAmount falling from 1 to 0.
        /// </summary>
        [TransformPath("Function/FrenzyButton/CoolDownTime")]
        public Image KuangBaoCoolDownTimeImage;
        [TransformPath("Function/FrenzyButton/CoolDownTime/Time")]
        public Text KuangBaoCoolDownTimeText;

        [TransformPath("Function/FrozenButton/Num")]
        public Text BingDongItemCountText;
        [TransformPath("Function/FrozenButton")]
        public Button BingDongButton;
        [TransformPath("Function/FrozenButton/CoolDownTime")]
        public Image BingDongCoolDownTimeImage;
        [TransformPath("Function/FrozenButton/CoolDownTime/Time")]
        public Text BingDongCoolDownTimeText;


        /// <summary>   
        /// Boss按钮服务器状态
        /// </summary>
        [TransformPath("Function/StateButton")]
        public Button BossAttackButton;
		/// <summary>  
		/// 怪物名称  
		/// </summary>  
		[TransformPath("NameInfo/Name/MonsterName")]
        public Text MonsterNameText;
        /// <summary>  
        /// 怪物的血量  
        /// </summary>  
        [TransformPath("HpBarInfo/HPbar/Fill Area/Fill")]
        public Image MonsterHpImagebar;
        /// <summary>  
        /// 刷新倒计时  
        /// </summary>  
        [TransformPath("HpBarInfo/FlushButton/FlushText")]
        public Text FlushCoolDownTimeText;
        /// <summary>  
        /// 刷新按钮  
        /// </summary>  
        [TransformPath("HpBarInfo/FlushButton")]
        public Button FlushButton;

        /// <summary>
        /// Active only while the current monster is a boss; OnBossLiveTime hides it when its
        /// countdown loop ends.
        /// </summary>
        [TransformPath("HpBarInfo/Boss")]
        public Transform GameBossTrans;
        [TransformPath("HpBarInfo/Boss/BossState/StateText")]
        public Text BossStateText;
        [TransformPath("HpBarInfo/Boss/Time/TimeNum")]
        public Text BossTimeText;

        /// <summary>
        /// 自动攻击按钮
        /// </summary>
        [TransformPath("Function/AutoFightButton")]
        public Button AutoAttackButton;

        /// <summary>
        /// 生命血量
        /// </summary>
        [TransformPath("HpBarInfo")]
        public Transform HpBarInfoTrans;
        /// <summary>
        /// 名字信息
        /// </summary>
        [TransformPath("NameInfo")]
        public Transform NameInfoTrans;
        [TransformPath("ClickAccount")]
        public Transform ClickAccountTrans;

        /// <summary>
        /// Filled from the fraction in each successful AttackMonster response, for example 0.375
        /// shown as 37.5%.
        /// </summary>
        [TransformPath("Function/StateButton/Name")]
        public Text BossActionPercent;
        [TransformPath("Function/StateButton/Bar")]
        public Image BossImagePercent;
        /// <summary>
        /// Kill log rows, newest first; each parent row stays hidden until its GoldLog slot holds a
        /// positive value.
        /// </summary>
        [TransformPath("Function/GameInfo/1/Sum")]
        private Text GameInfo1;
        [TransformPath("Function/GameInfo/2/Sum")]
        private Text GameInfo2;
        [TransformPath("Function/GameInfo/3/Sum")]
        private Text GameInfo3;

		/// <summary>
		/// Seconds the refresh button stays locked after a manual refresh.
		/// </summary>
		const int REFLUSHCOOLDOWNTIME = 30;
		/// <summary>
		/// Remaining refresh lock seconds; OnReflushTimeCoroutine counts it down and sets it back
		/// to the constant when done.
		/// </summary>
		int ReflushTime;
        /// <summary>
        /// Gate for FlushButton; false from a click until the refresh countdown finishes.
        /// </summary>
        bool CanUseReflush = true;
        /// <summary>
        /// Level of the last refreshed monster, kept so BatteryOrCannonChange can recompute the
        /// reward without a monster list.
        /// </summary>
        int MonsterLevel = 1;
        /// <summary>
        /// Local mirror of the AutoAttackChange value: the button flips it, and the listener then
        /// overwrites it with the published state.
        /// </summary>
        bool IsAutoFight;
        /// <summary>
        /// Boss seconds left: set on boss refresh, raised by successful item 102 responses, lowered
        /// by OnBossLiveTime; the coroutine reads it fresh on each tick.
        /// </summary>
        int LiveTime;
        /// <summary>
        /// Handle from IEnumeratorTool.StartCoroutine for the running boss countdown, used to stop
        /// it before a new one starts.
        /// </summary>
        int BossLiveTimeCoroutine;
        /// <summary>
        /// Loop condition of OnBossLiveTime; refresh sets it true and each successful attack sets
        /// it to !IsDead, so a kill ends the countdown after the current tick.
        /// </summary>
        bool IsAlive = true;
        List<long> GoldLog;
        #region

        /// <summary>  
        /// UI窗体类  
        /// </summary>  
        /// <param name="path"></param>   
        public Window_Main(string path) : base(path)
        {
        }

        /// <summary>   
        /// 窗体初始化   
        /// </summary>   
        public override void Init()
        {
            base.Init();
            ClickAccountTrans.gameObject.SetActive(false);
            GameInfo1.text = "";
            GameInfo2.text = "";
            GameInfo3.text = "";
            GameInfo1.transform.parent.gameObject.SetActive(false);
            GameInfo2.transform.parent.gameObject.SetActive(false);
            GameInfo3.transform.parent.gameObject.SetActive(false);
            // Zero marks an empty slot: the kill log shows empty text and keeps the row hidden for
            // a zero entry.
            GoldLog = new List<long> { 0, 0, 0 };
            // 赋值到意图
            NoviceComponent.Instance.SetStepGameObjectAndAction(3, this.GoldRewardText.transform.parent.gameObject, null);
            // Hands these widgets to NoviceComponent under the given step numbers with no action
            // attached.
            NoviceComponent.Instance.SetStepGameObjectAndAction(4, this.AutoAttackButton.gameObject, null);
            NoviceComponent.Instance.SetStepGameObjectAndAction(9, this.KuangBaoButton.gameObject, null);
            NoviceComponent.Instance.SetStepGameObjectAndAction(10, this.BingDongButton.gameObject, null);
            FlyingComponent.Instance.KuangBaoTrans = this.KuangBaoButton.transform;
            FlyingComponent.Instance.BingDongTrans = this.BingDongButton.transform;
            FlyingComponent.Instance.LingPaiTrans = this.LingPaiButton.transform;
            // Cooldown overlays start hidden; OnKuangBaoCoolDownCtrl and OnBingDongCoolDownCtrl
            // show them.
            KuangBaoCoolDownTimeText.transform.parent.gameObject.SetActive(false);
            BingDongCoolDownTimeText.transform.parent.gameObject.SetActive(false);
            RedDiamondRewardText.transform.parent.gameObject.SetActive(false);

            // On a successful attack, this updates the HP bar and boss progress, and on a kill
            // pushes the gold into the three-slot log.
            DataListenerTools.AddListener<Actor_AttackMonster>(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AttackMonster, (o) =>
            {
                if (o.Error == ErrorCode.ERR_Success)
                {
                    changeProgressBar(o);
                    BossActionPercent.text = "当前进度：<color=lime>" + (o.BossActionPercent * 100).ToString("#0.0") + "%</color>";
                    BossImagePercent.fillAmount = (float)o.BossActionPercent;
                    if (o.IsDead)
                    {
                        // Shifts from oldest to newest so no value is overwritten before it is
                        // copied; for example, [50,30,0] with 80 gold becomes [80,50,30].
                        GoldLog[2] = GoldLog[1];
                        GoldLog[1] = GoldLog[0];
                        GoldLog[0] = o.Gold;
                        GameInfo1.text = "<color=#ffffff>击杀怪物</color>金币+" + GoldLog[0];
                        GameInfo2.text = GoldLog[1] == 0 ? "" : ("<color=#ffffff>击杀怪物</color>金币+" + GoldLog[1]);
                        GameInfo3.text = GoldLog[2] == 0 ? "" : ("<color=#ffffff>击杀怪物</color>金币+" + GoldLog[2]);
                        // Rows are only ever switched on here, so once shown they stay visible; a
                        // kill worth 0 gold leaves its row hidden.
                        if (GoldLog[0] > 0)
                        {
                            GameInfo1.transform.parent.gameObject.SetActive(true);
                        }
                        if (GoldLog[1] > 0)
                        {
                            GameInfo2.transform.parent.gameObject.SetActive(true);
                        }
                        if (GoldLog[2] > 0)
                        {
                            GameInfo3.transform.parent.gameObject.SetActive(true);
                        }
                    }
                }
            });
			FlushCoolDownTimeText.text = "";
			CanUseReflush = true;
            //点击刷新按钮
            FlushButton.onClick.AddListener(() =>
            {
                // While locked, a click only shows a tip. Otherwise the refresh request is sent
                // and a 30-second lock starts.
                if (CanUseReflush)
                {

                    var session = SessionComponent.Instance.Session;
                    session.Send(new Actor_ManualRefreshMonster());
                    
                    // ReflushTime is set before the coroutine starts, so its first tick shows
                    // 00:30.
                    ReflushTime = REFLUSHCOOLDOWNTIME;
                    CanUseReflush = false;
                    IEnumeratorTool.StartCoroutine(OnReflushTimeCoroutine());
                }
                else
                {
                    FlyingComponent.Instance.ShowTips("还找到新的怪物，稍后在试哦~");
                }
            });
			
            AutoAttackButton.onClick.AddListener(() =>
            {
                IsAutoFight = !IsAutoFight;
                // The window publishes through the custom service instead of applying the change
                // directly; the AutoAttackChange listener below updates the button. The same
                // AddData then SetData pair is used everywhere AutoAttackChange is published.
                DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange);
                DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange, IsAutoFight, true);
            });
            DataListenerTools.AddListener(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange, (object state) =>
            {
                IsAutoFight = (bool)state;
                // The "btn" child of the auto attack button acts as the on indicator and follows
                // the published state.
                AutoAttackButton.transform.Find("btn").gameObject.SetActive((bool)state);
            });
            // Syncs the indicator with the initial IsAutoFight before any message arrives.
            AutoAttackButton.transform.Find("btn").gameObject.SetActive(IsAutoFight);
            //自动刷怪
            DataListenerTools.AddListener(DataListenerServer.GetService("AutoRefreshMonster"), Msg.AutoRefreshMonster, (o) =>
            {
                var monsters = o as RepeatedField<Monster>;
                var inBattleCount = MapHelper.GetInBattleCount();
                // Without equipped cannon info, the multiple defaults to 10. For example, level 3
                // with cannon level 20 and 2 in battle gives 120.
                long multiple = 10;
                var cannonMultipleInfo = MapHelper.GetEquipedCannonMultipleInfo();
                if(cannonMultipleInfo!=null)
                {
                    multiple = cannonMultipleInfo.Level;
                }
                // Every monster in the field overwrites level, name and reward, so the last one in
                // the list is what the HUD shows.
                foreach (var monster in monsters)
                {
                    MonsterLevel = monster.Level;
                    GoldRewardText.text = (monster.Level * multiple * inBattleCount).ToString();
                    MonsterNameText.text = monster.Name;
                    GameBossTrans.gameObject.SetActive(monster.IsBoos);
                    // Each boss refresh stops the OnBossLiveTime coroutine of an earlier boss and
                    // starts a new one, so only one counts the shared LiveTime.
                    if (monster.IsBoos)
                    {
                        IsAlive = true;
                        LiveTime = monster.LiveTime;
                        IEnumeratorTool.StopCoroutine(BossLiveTimeCoroutine);
                        BossLiveTimeCoroutine = IEnumeratorTool.StartCoroutine(OnBossLiveTime());
                    }
                }
                // Resets the HP bar to full for the newly shown monster.
                MonsterHpImagebar.fillAmount = 1;
            });

            // Handles the reply to FlushButton's request in the same way as the auto refresh,
            // including restarting the boss countdown.
            DataListenerTools.AddListener(DataListenerServer.GetService("ManualRefreshMonster"), Msg.ManualRefreshMonster, (o) =>
            {
                var monsters = o as RepeatedField<Monster>;
                
                var inBattleCount = MapHelper.GetInBattleCount();
                long multiple = 10;
                var cannonMultipleInfo = MapHelper.GetEquipedCannonMultipleInfo();
                if (cannonMultipleInfo != null)
                {
                    multiple = cannonMultipleInfo.Level;
                }
                
                foreach (var monster in monsters)
                { 
                    MonsterLevel = monster.Level;
                    GoldRewardText.text = (monster.Level * multiple * inBattleCount).ToString();
                    MonsterNameText.text = monster.Name;
                    GameBossTrans.gameObject.SetActive(monster.IsBoos);
                    if (monster.IsBoos)
                    {
                        IsAlive = true;
                        LiveTime = monster.LiveTime;
                        IEnumeratorTool.StopCoroutine(BossLiveTimeCoroutine);
                        BossLiveTimeCoroutine = IEnumeratorTool.StartCoroutine(OnBossLiveTime());
                    }
                }
                MonsterHpImagebar.fillAmount = 1;
            });
            DataListenerTools.AddListener(DataListenerComponent.Instance.CustomDataListenerServer, Msg.BatteryOrCannonChange, (o) =>
            {
                var inBattleCount = MapHelper.GetInBattleCount();
                long multiple = 10;
                var cannonMultipleInfo = MapHelper.GetEquipedCannonMultipleInfo();
                if (cannonMultipleInfo != null)
                {
                    multiple = cannonMultipleInfo.Level;
                }
                // Uses the stored MonsterLevel, for example 5 × 10 × 1 = 50 when no cannon info
                // exists and one is in battle.
                GoldRewardText.text = (MonsterLevel* multiple * inBattleCount).ToString();
            });

			KuangBaoButton.onClick.AddListener(OnKuangBaoButtonClick);
			BingDongButton.onClick.AddListener(OnBingDongButtonClick);
			ShengJianButton.onClick.AddListener(OnShengJianButtonClick);
            LingPaiButton.onClick.AddListener(OnLingPaiButtonClick);

            // Stores the bag list in BagComponent first, because the counts below and the item
            // click handlers read it from there.
            DataListenerTools.AddListener<RepeatedField<ItemInfo>>(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AllBagInfo, (data) =>
            {
                BagComponent.Instance.ItemInfos = data;
                Debug.Log("收到背包消息");
                ShengJianItemCountText.text = BagComponent.Instance.GetItemNumByItemId(3).ToString();
                KuangBaoItemCountText.text = BagComponent.Instance.GetItemNumByItemId(101).ToString();
                BingDongItemCountText.text = BagComponent.Instance.GetItemNumByItemId(102).ToString();
                LingPaiItemCountText.text = BagComponent.Instance.GetItemNumByItemId(103).ToString();
            });
            // 使用道具
            DataListenerTools.AddListener<Actor_UseItem>(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.UseItem, (data) =>
            {
                // Every successful use shows the server message and then calls GetBagInfos. Item
                // 101 forces auto attack on and starts a 30-second overlay, and item 102 adds
                // data.Value seconds to the boss time.
                if (data.Error == ErrorCode.ERR_Success)
                {
                    FlyingComponent.Instance.ShowTips(data.Message);
                    if (data.ItemId == 101)
                    {
                        DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange);
                        DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange, true, true);
                        IEnumeratorTool.StartCoroutine(OnKuangBaoCoolDownCtrl(30));
                    }
                    if (data.ItemId == 102)
                    {
                        // The running OnBossLiveTime reads this shared field on each tick, so the
                        // extension applies at once; for example, 5 seconds left plus 10 gives 15.
                        LiveTime = LiveTime + (int)data.Value;
                        IEnumeratorTool.StartCoroutine(OnBingDongCoolDownCtrl(30));
                    }
                    BagComponent.Instance.GetBagInfos();
                }
                else
                {
                    FlyingComponent.Instance.ShowTips(data.Message);
                }
            });
            // Places the name panel 0.4 units below and the HP bar 2.5 units above the world
            // position of the GameObject sent with RefreshUI.
            DataListenerTools.AddListener<GameObject>(DataListenerComponent.Instance.CustomDataListenerServer, Msg.RefreshUI, (p) =>
            {
                var pos = p.transform.position;
                NameInfoTrans.position = pos + new Vector3(0, -0.4f, 0);
                HpBarInfoTrans.position = pos + new Vector3(0, 2.5f, 0);
            });
            // A second AttackMonster listener, whose only job is to keep IsAlive in step with the
            // kill flag for OnBossLiveTime.
            DataListenerTools.AddListener<Actor_AttackMonster>(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.AttackMonster, (o) => {
                if (o.Error == ErrorCode.ERR_Success)
                {
                    IsAlive = !o.IsDead;
                }
            });
            // Placeholder text and empty bar until the first successful attack response.
            BossActionPercent.text = "请先点杀怪物获取进度";
            BossImagePercent.fillAmount = 0;
            this.BossAttackButton.onClick.AddListener(OnBossAttackButtonClick);
        }

        /// <summary>
        /// Sends an empty Actor_AttackBossMonster request; this class registers no listener for its
        /// reply.
        /// </summary>
        void OnBossAttackButtonClick()
        {
            SessionComponent.Instance.Session.Send(new Actor_AttackBossMonster() { });
        }

        /// <summary>
        /// Counts from value down to 0 inclusive, one step per second, with fill going from 1 to 0.
        /// For example, value 30 shows 30 through 0, which is 31 ticks. The break at 0 keeps num
        /// from reaching -1 and leaves the last value on screen for a full second.
        /// </summary>
        private IEnumerator OnBingDongCoolDownCtrl(long value)
        {
            long num = value;
            BingDongCoolDownTimeText.transform.parent.gameObject.SetActive(true);
            BingDongCoolDownTimeImage.fillAmount = (float)num / (float)value;
            while (num >= 0)
            {
                BingDongCoolDownTimeText.text = num.ToString();
                BingDongCoolDownTimeImage.fillAmount = (float)num / (float)value;
                yield return new WaitForSeconds(1f);
                if (num == 0)
                {
                    break;
                }
                num--;
            }
            BingDongCoolDownTimeText.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Same countdown as OnBingDongCoolDownCtrl, driving the KuangBao overlay instead.
        /// </summary>
        private IEnumerator OnKuangBaoCoolDownCtrl(long value)
		{
			long num = value;
			KuangBaoCoolDownTimeText.transform.parent.gameObject.SetActive(true);
            KuangBaoCoolDownTimeImage.fillAmount = (float)num / (float)value;
            while (num >= 0)
			{
				KuangBaoCoolDownTimeText.text = num.ToString();
                KuangBaoCoolDownTimeImage.fillAmount = (float)num / (float)value;
                yield return new WaitForSeconds(1f);
				if (num == 0)
				{
					break;
				}
				num--;
			}
			KuangBaoCoolDownTimeText.transform.parent.gameObject.SetActive(false);
		}


		/// <summary>  
		/// BOSS生存时间  
		/// </summary>  
		/// <returns></returns>  
		private IEnumerator OnBossLiveTime()
        {
			// Ends when IsAlive turns false or LiveTime reaches 0 after its last tick. While 10 or
			// fewer seconds remain, a warning clip plays on every tick.
			while (IsAlive)
			{
                if (LiveTime <= 10)
                {
                    SoundComponent.Instance.PlayClip("Prefabs/Audio/time", 0.8f);
                }
				BossTimeText.text = LiveTime.ToString();
				yield return new WaitForSeconds(1f);
				if (LiveTime == 0)
				{
					break;
				}

				LiveTime--;
			}
            // Runs after a kill or a timeout, but not when StopCoroutine ends the coroutine early
            // on a new boss refresh.
            GameBossTrans.gameObject.SetActive(false);
		}
        /// <summary>  
        /// 刷新倒计时  
        /// </summary>  
        /// <returns></returns>  
        private IEnumerator OnReflushTimeCoroutine()
        {
            while (ReflushTime >= 0)
            {
				// Hours are dropped by the modulo. For example, 75 gives fen 1 and miao 15, shown
				// as 01:15, and 30 shows as 00:30.
				var fen = ReflushTime % (60 * 60) / 60;
				var miao = ReflushTime % 60;
                var fenText = fen.ToString();
                var miaoText = miao.ToString();
                if (fen < 10)
                {
                    fenText = "0" + fen;
                }
                if (miao < 10)
                {
                    miaoText = "0" + miao;
                }
				string text = fenText + ":" + miaoText;
				FlushCoolDownTimeText.text = text;
                yield return new WaitForSeconds(1f);
                if (ReflushTime == 0)
                {
                    break;
                }

                ReflushTime--;
            }
			// Unlocks the refresh button and clears the timer text once the countdown ends.
			ReflushTime = REFLUSHCOOLDOWNTIME;
			FlushCoolDownTimeText.text = "";
			CanUseReflush = true;
		}

        /// <summary>  
        /// 刷新怪物的血量  
        /// </summary>  
        /// <param name="response">攻击怪物的返回消息</param>  
        void changeProgressBar(Actor_AttackMonster response)
        {
            // The float cast forces fractional division, so for example 40 of 100 gives 0.4
            // instead of a truncated integer.
            MonsterHpImagebar.fillAmount = (float)response.MonsterVariationHp / response.MonsterHp;
            if (response.IsDead)
            {
                // On a kill, the bar is refilled so it is already full for the next monster.
                MonsterHpImagebar.fillAmount = 1;
            }
        }

        void OnLingPaiButtonClick()
        {
			// Checks the local bag count before sending a request for one unit; with none left,
			// only a tip is shown.
			if (BagComponent.Instance.GetItemNumByItemId(103) > 0)
			{
				var request = new Actor_UseItem();
				request.ItemId = 103;
				request.Num = 1;
				SessionComponent.Instance.Session.Send(request);
			}
			else
			{
                FlyingComponent.Instance.ShowTips("道具不足，无法使用召唤BOSS！");
			}
		}

        void OnShengJianButtonClick()
        {
            if (BagComponent.Instance.GetItemNumByItemId(3) > 0)
            {
                var request = new Actor_UseItem();
                request.ItemId = 3;
                request.Num = 1;
                SessionComponent.Instance.Session.Send(request);
            }
            else
            {
                FlyingComponent.Instance.ShowTips("道具不足，无法使用圣剑！");
            }
        }

		void OnBingDongButtonClick()
		{
			// With none left, this also opens Win_BuyItem on the center layer and sends it a
			// message carrying the freeze card type.
			if (BagComponent.Instance.GetItemNumByItemId(102) > 0)
			{
				var request = new Actor_UseItem();
				request.ItemId = 102;
				request.Num = 1;
				SessionComponent.Instance.Session.Send(request);
			}
			else
			{
                FlyingComponent.Instance.ShowTips("道具不足，请兑换后使用");
                UIManager.Inst.ShowWindow(WinEnum.Win_BuyItem, true, UILayer.Center);
                UIMessageData data = new UIMessageData(WinMsg.FreezeCard, ItemIdType.FreezeCard);
                UIManager.Inst.SendMessage(WinEnum.Win_BuyItem, data);
			}
		}

        void OnKuangBaoButtonClick()
		{
			// Same flow as the BingDong click, but the Win_BuyItem message carries the frenzy card
			// type.
			if (BagComponent.Instance.GetItemNumByItemId(101) > 0)
			{
				var request = new Actor_UseItem();
				request.ItemId = 101;
				request.Num = 1;
				SessionComponent.Instance.Session.Send(request);
			}
			else
			{
                FlyingComponent.Instance.ShowTips("道具不足，请兑换后使用");
                UIManager.Inst.ShowWindow(WinEnum.Win_BuyItem, true, UILayer.Center);
                UIMessageData data = new UIMessageData(WinMsg.FrenzyCard, ItemIdType.FrenzyCard);
                UIManager.Inst.SendMessage(WinEnum.Win_BuyItem, data);
            }
		}
        /// <summary>   
        /// 打开窗体  
        /// </summary>   
        public override void Open()
        {
            base.Open();
            // Publishes false on each opening, so the AutoAttackChange listener resets IsAutoFight
            // and hides the indicator.
            DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange);
            DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.AutoAttackChange, false, true);
        }
        /// <summary>   
        /// 窗体轮询   
        /// </summary>   
        public override void Update()
        {
            base.Update();
        }

        /// <summary>   
        /// 关闭窗体   
        /// </summary>   
        public override void Close()
        {
            base.Close();
        }

        /// <summary>   
        /// 窗体销毁和回收   
        /// </summary>   
        public override void Destroy()
        {
            base.Destroy();
        }
        #endregion
    }

}
