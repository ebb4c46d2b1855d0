/*
 * Window_FuLi is a tabbed rewards window with five panels: daily sign-in, online time rewards,
 * Cat, Pig and Card. Init must run first. It registers server listeners for every response type
 * and wires the tab toggles. Choosing a tab, or calling Open, sends an info request, and the
 * matching listener rebuilds that panel from the reply. Claim buttons send reward requests, and on
 * success most handlers show the items and send the info request again so the panel redraws. The
 * signData and SignReward fields hold the last sign-in replies for the Daily panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BDFramework.DataListener;
using BDFramework.Mgr;
using BDFramework.ResourceMgr;
using BDFramework.UFlux;
using BDFramework.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ETHotfix
{
    /// <summary>
    /// Registers the window under WinEnum.Win_FuLi with the resource path its prefab is loaded
    /// from; the TransformPath fields below are matched to child objects of that prefab by these
    /// relative paths.
    /// </summary>
    [UIAttribute((int) WinEnum.Win_FuLi, "Windows/UFlux/FuLi/Window_FuLi")]
    public class Window_FuLi : AWindow
    {
        /// <summary>
        /// Last Actor_GetSign reply; it is set in the Msg.Sign listener just before ShowSignUI
        /// runs.
        /// </summary>
        public Actor_GetSign signData;
        /// <summary>
        /// Last successful sign reward reply; RenewSignData reads Day from this field rather than
        /// its parameter, so it must be assigned before that call.
        /// </summary>
        public Actor_GetSignReward SignReward;
        [TransformPath("BtnClose")]
        public Button BtnClose;
        [TransformPath("Btn/Viewport/Content/Daily")]
        public Toggle BtnDaily;
        [TransformPath("Btn/Viewport/Content/Online")]
        public Toggle BtnOnline;
        [TransformPath("Btn/Viewport/Content/Cat")]
        public Toggle BtnCat;
        [TransformPath("Btn/Viewport/Content/Pig")]
        public Toggle BtnPig;
        [TransformPath("Btn/Viewport/Content/Card")]
        public Toggle BtnCard;
        [TransformPath("Infos/Daily")]
        public Transform DailyInfo;
        [TransformPath("Infos/Online")]
        public Transform OnlineInfo;
        [TransformPath("Infos/Cat")]
        public Transform CatInfo;
        [TransformPath("Infos/Pig")]
        public Transform PigInfo;
        [TransformPath("Infos/Card")]
        public Transform CardInfo;
        /// <summary>
        /// Parent of the seven day buttons, whose children are named "1" to "7"; RenewSignData and
        /// showSignData find them by those names, while ShowSignUI walks them in hierarchy order.
        /// </summary>
        [TransformPath("Infos/Daily/DayList")]
        public Transform BtnDayList;
        /// <summary>
        /// Day 7 has several reward slots named Kuang1, Kuang2 and so on, so ShowSignUI fills it
        /// separately from the other days.
        /// </summary>
        [TransformPath("Infos/Daily/DayList/7")]
        public Button Day7;
        [TransformPath("Infos/Daily/DayList/1")]
        public Button Day1;
        [TransformPath("Infos/Daily/DayList/2")]
        public Button Day2;
        [TransformPath("Infos/Daily/DayList/3")]
        public Button Day3;
        [TransformPath("Infos/Daily/DayList/4")]
        public Button Day4;
        [TransformPath("Infos/Daily/DayList/5")]
        public Button Day5;
        [TransformPath("Infos/Daily/DayList/6")]
        public Button Day6;
        public Window_FuLi(String path) : base(path)
        {
        }

        /// <summary>
        /// Wiring happens once here: close button, day buttons, one listener per server reply type,
        /// and the tab toggles, ending with only the Daily panel visible.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // Closing sets the Daily toggle back on and hides every per-day marker, so the next
            // open starts on Daily without stale sign-in marks until new sign data arrives.
            BtnClose.onClick.AddListener(() =>
            {
                BtnDaily.isOn = true;
                foreach (Transform item in BtnDayList)
                {
                    item.transform.Find("Flag").gameObject.SetActive(false);
                    item.transform.Find("maskGet").gameObject.SetActive(false);
                    item.transform.Find("maskAgain").gameObject.SetActive(false);
                    item.transform.Find("next").gameObject.SetActive(false);
                }
                Close();
            });
            // The order Day1 to Day7 matters because the loop below turns each list position into
            // the day number sent to the server.
            List<Button> BtnDays = new List<Button>
            {
                Day1,
                Day2,
                Day3,
                Day4,
                Day5,
                Day6,
                Day7
            };
            for (int i = 0; i < BtnDays.Count; i++)
            {
                // Buttons are wired in Day1..Day7 order, so the list position plus 1 is the day
                // number sent to the server. index is a per-iteration copy so each lambda
                // captures its own value.
                int index = i + 1;
                BtnDays[i].onClick.AddListener(() =>
                {
                    // The reply comes back through the Msg.SignReward listener below, not as a
                    // return value.
                    Actor_GetSignReward msg = new Actor_GetSignReward();
                    msg.Day = index;
                    SessionComponent.Instance.Session.Send(msg);
                });
            }
            // Each sign info reply replaces signData and fully redraws the day buttons.
            DataListenerTools.AddListener<Actor_GetSign>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.Sign, p =>
                {
                    signData = p;
                    ShowSignUI(signData, BtnDayList);
                });
            DataListenerTools.AddListener<Actor_GetSignReward>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.SignReward, p =>
                {
                    // On success the reward popup is shown and only the claimed day's markers
                    // change; on failure the server message is shown as a tip and the buttons stay
                    // as they were.
                    if (p.Error == ErrorCode.ERR_Success)
                    {
                        ItemGetComponent.Instance.ShowItemGet(p.SignRewards);
                        SignReward = p;
                        RenewSignData(SignReward, BtnDayList);
                    }
                    else
                    {
                        FlyingComponent.Instance.ShowTips(p.Message);
                    }
                });
            // Online data replies go straight to ShowOnlineUI, which rebuilds both tier rows.
            DataListenerTools.AddListener<Actor_OnlineRewardData>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.OnlineRewardData, ShowOnlineUI);
            DataListenerTools.AddListener<Actor_GetOnlineReward>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.GetOnlineReward, p =>
                {
                    // Only the first entry of Rewards is shown in the popup, so the reply must
                    // carry at least one reward; the data request that follows redraws the tiers
                    // with the new claimed state.
                    if (p.Error == ErrorCode.ERR_Success)
                    {
                        //奖励飘物接口
                        ItemGetComponent.Instance.ShowItemGet((int)p.Rewards[0].ItemId, (int)p.Rewards[0].Num);
                        SessionComponent.Instance.Session.Send(new Actor_OnlineRewardData());
                    }
                    else
                    {
                        FlyingComponent.Instance.ShowTips(p.Message);
                    }
                });
            //猫
            DataListenerTools.AddListener<Actor_GetUserZhaoCaiInfo>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.ZhaoCaiInfo, ShowCatUI);
            // A successful Cat claim shows its Gold as gold items and re-requests Cat info so the
            // score and timer refresh.
            DataListenerTools.AddListener<Actor_GetZhaoCaiReward>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.GetZhaoCaiReward, p =>
                {
                    if (p.Error == ErrorCode.ERR_Success)
                    {
                        ItemGetComponent.Instance.ShowItemGet((int) ItemType.Gold, (int) p.Gold);
                        SessionComponent.Instance.Session.Send(new Actor_GetUserZhaoCaiInfo());
                    }
                    else
                    {
                        FlyingComponent.Instance.ShowTips(p.Message);
                    }
                });
            //存钱罐
            DataListenerTools.AddListener<Actor_GetUserCunQianBoxInfo>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.GetCunQianBoxReward, ShowPigUI);
            //月卡周卡
            DataListenerTools.AddListener<Actor_GetUserCardInfo>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.GetCardInfo, ShowCardUI);
            // A successful Card claim shows gold plus the item list, then re-requests card info so
            // the button switches to the already-claimed text.
            DataListenerTools.AddListener<Actor_GetUserCardReward>(DataListenerComponent.Instance.ProtoDataListenerServer,
                Msg.GetCardReward, p =>
                {
                    if (p.Error == ErrorCode.ERR_Success)
                    {
                        ItemGetComponent.Instance.ShowItemGet((int) p.Gold, 0, 0, p.Items);
                        SessionComponent.Instance.Session.Send(new Actor_GetUserCardInfo());
                    }
                    else
                    {
                        FlyingComponent.Instance.ShowTips(p.Message);
                    }
                });
            //菜单切换接口
            BtnDaily.onValueChanged.AddListener(OnMenuChange);
            BtnOnline.onValueChanged.AddListener(OnMenuChange);
            BtnCat.onValueChanged.AddListener(OnMenuChange);
            BtnPig.onValueChanged.AddListener(OnMenuChange);
            BtnCard.onValueChanged.AddListener(OnMenuChange);
            // Starting visibility assumes the Daily toggle is on in the prefab, because
            // OnMenuChange only runs when a toggle's value changes.
            DailyInfo.gameObject.SetActive(true);
            OnlineInfo.gameObject.SetActive(false);
            CatInfo.gameObject.SetActive(false);
            PigInfo.gameObject.SetActive(false);
            CardInfo.gameObject.SetActive(false);
        }

        /// <summary>
        /// 显示C卡界面
        /// </summary>
        /// <param name="obj"></param>
        private void ShowCardUI(Actor_GetUserCardInfo obj)
        {
            //初始化月卡还是周卡
            foreach (var item in obj.Datas)
            {
                // Week cards fill the "Week" subpanel; any other Type falls into "Month".
                var type = item.Type == (int) CardType.Week ? "Week" : "Month";
                CardInfo.Find(type + "/Gold").GetComponent<Text>().text = "x" + item.Gold;
                CardInfo.Find(type + "/1/Num").GetComponent<Text>().text = item.DayGold + "";
                // Only the first daily item is shown, so DayItems must not be empty.
                CardInfo.Find(type + "/2/Num").GetComponent<Text>().text = item.DayItems[0].Num + "";
                // This runs on every card info reply, so old click handlers are removed first;
                // without this, each refresh would stack another handler on the same button.
                CardInfo.Find(type + "/Buy").GetComponent<Button>().onClick.RemoveAllListeners();
                // New players see a discount layout: the original price is shown, the button shows
                // FirstPrice, and a click opens the pay window with the discount data.
                if (item.IsNewer)
                {
                    CardInfo.Find(type + "/CustomPrice").gameObject.SetActive(true);
                    CardInfo.Find(type + "/Image").gameObject.SetActive(true);
                    CardInfo.Find(type + "/CustomPrice").GetComponent<Text>().text = "原价" + item.CustomPrice + "元";
                    CardInfo.Find(type + "/Buy/Text").GetComponent<Text>().text = "现在" + item.FirstPrice + "元";
                    CardInfo.Find(type + "/Buy").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // The pay window gets one string joined by "|"; for example GoodId 101 and
                        // FirstPrice 6 give "101|6".
                        var iteminfo = item.GoodId + "|" + item.FirstPrice;
                        UIManager.Inst.ShowWindow(WinEnum.Win_Pay, true, UILayer.Top);
                        var cashdata = new UIMessageData(WinMsg.ShowDiscountInfo, iteminfo);
                        UIManager.Inst.SendMessage(WinEnum.Win_Pay, cashdata);
                    });
                }
                else
                {
                    CardInfo.Find(type + "/Image").gameObject.SetActive(false);
                    CardInfo.Find(type + "/CustomPrice").gameObject.SetActive(false);
                    // Bought cards show a claim button until today's reward is taken; unbought
                    // cards show the full price and open the pay window.
                    if (item.BuyState)
                    {
                        //已购买可以领取
                        if (item.GetState)
                        {
                            CardInfo.Find(type + "/Buy/Text").GetComponent<Text>().text = "今日已领取";
                        }
                        else
                        {
                            CardInfo.Find(type + "/Buy/Text").GetComponent<Text>().text = "领取奖励";
                            // Type is copied to a local so the handler sends the Type of this
                            // card, not one read later.
                            var idx = item.Type;
                            CardInfo.Find(type + "/Buy").GetComponent<Button>().onClick.AddListener(() =>
                            {
                                SessionComponent.Instance.Session.Send(new Actor_GetUserCardReward() {Type = idx});
                            });
                        }
                    }
                    else
                    {
                        CardInfo.Find(type + "/Buy/Text").GetComponent<Text>().text = item.CustomPrice + "元";
                        // The charge entry is looked up once when the panel is drawn, and the
                        // click handler uses that captured value.
                        var iteminfo = ChargeComponent.Instance.GetChargeByGoodId((int) item.GoodId);

                        CardInfo.Find(type + "/Buy").GetComponent<Button>().onClick.AddListener(() =>
                        {
                            UIManager.Inst.ShowWindow(WinEnum.Win_Pay, true, UILayer.Top);
                            var cashdata = new UIMessageData(WinMsg.ShowPayInfo, iteminfo);
                            UIManager.Inst.SendMessage(WinEnum.Win_Pay, cashdata);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 存钱罐信息显示
        /// </summary>
        /// <param name="obj"></param>
        private void ShowPigUI(Actor_GetUserCunQianBoxInfo obj)
        {
            // The Pig panel shows stored gold, the storage limit for the player's VIP level, and
            // progress toward the next level.
            PigInfo.Find("Gold").GetComponent<Text>().text = obj.Gold + "";
            PigInfo.Find("Down/Text").GetComponent<Text>().text = "当前VIP存储上限：" + obj.LimitGold;
            // The VIP level is worked out on the client from the total charge; this level decides
            // the progress bar below.
            var level = ChargeComponent.Instance.GetVipLevel(obj.TotalCharge);
            PigInfo.Find("Down/VIP").GetComponent<Text>().text = "VIP " + level;
            //计算VIP进度
            if (level < 9)
            {
                // Progress is total charge divided by the price of the next level; for example,
                // TotalCharge 300 with a next-level Price of 500 gives 0.6. This needs an entry
                // for level + 1 in VipDataList.
                var vipData = ChargeComponent.Instance.VipDataList.Find(p => p.Level == level + 1);

                PigInfo.Find("Down/Slider").GetComponent<Slider>().value = (float) obj.TotalCharge / vipData.Price;
            }
            else
            {
                // At level 9 and above there is no next level, so the bar is shown full.
                PigInfo.Find("Down/Slider").GetComponent<Slider>().value = 1f;
            }

            // The goods price is read here and only shown while purchases remain today.
            var iteminfo = ChargeComponent.Instance.GetChargeByGoodId(obj.GoodId);
            // Handlers are cleared because the button gets a different action depending on the
            // remaining count.
            PigInfo.Find("Buy").GetComponent<Button>().onClick.RemoveAllListeners();
            // While purchases remain, a click opens the popout window and passes it the whole info
            // reply; once none remain, the button leads to the shop instead.
            if (obj.TodayCanBuyCount > 0)
            {
                PigInfo.Find("Buy/Tips").GetComponent<Text>().text = "今日可砸 " + obj.TodayCanBuyCount + " 次";
                PigInfo.Find("Buy/Price").GetComponent<Text>().text = $"{iteminfo.price}元";
                PigInfo.Find("Buy").GetComponent<Button>().onClick.AddListener(() =>
                {
                    UIManager.Inst.ShowWindow(WinEnum.Win_Popout, true, UILayer.Top);
                    var cashdata = new UIMessageData(WinMsg.CunQianBox, obj);
                    UIManager.Inst.SendMessage(WinEnum.Win_Popout, cashdata);
                });
            }
            else
            {
                PigInfo.Find("Buy/Tips").GetComponent<Text>().text = "提升VIP等级可以解锁更多次数";
                PigInfo.Find("Buy/Price").GetComponent<Text>().text = "今日售完,明日再来";
                //前往间充值界面
                PigInfo.Find("Buy").GetComponent<Button>().onClick.AddListener(() =>
                {
                    UIManager.Inst.ShowWindow(WinEnum.Win_Shop, true, UILayer.Center);
                });
            }
        }

        /// <summary>
        /// 显示招财猫UI
        /// </summary>
        /// <param name="obj"></param>
        private void ShowCatUI(Actor_GetUserZhaoCaiInfo obj)
        {
            // The components are looked up once and reused by both the not-activated and activated
            // branches.
            var score = CatInfo.Find("Score").GetComponent<Text>();
            var gold = CatInfo.Find("Gold").GetComponent<Text>();
            var cost = CatInfo.Find("Cost").GetComponent<Text>();
            var buytext = CatInfo.Find("Buy/Text").GetComponent<Text>();
            var buybutton = CatInfo.Find("Buy").GetComponent<Button>();
            // Old click handlers are removed because the button's action differs between the
            // activate, claim and waiting states.
            buybutton.onClick.RemoveAllListeners();
            // Before activation the panel shows a zero score and a 1-yuan activation button tied
            // to the custom charge entry whose price is 1.
            if (!obj.BuyState)
            {
                score.text = 0 + "";
                gold.text = obj.Gold + "";
                cost.text = "";
                buytext.text = "1 元激活";
                var iteminfo = ChargeComponent.Instance.GetCustomCharge().Find(p => p.price == 1);
                buybutton.onClick.AddListener(() =>
                {
                    UIManager.Inst.ShowWindow(WinEnum.Win_Pay, true, UILayer.Top);
                    var cashdata = new UIMessageData(WinMsg.ShowPayInfo, iteminfo);
                    UIManager.Inst.SendMessage(WinEnum.Win_Pay, cashdata);
                });
            }
            else
            {
                score.text = obj.ZhaoCaiValue + "";
                gold.text = obj.Gold + "";
                cost.text = "领取需消耗 " + obj.CostZhaoCaiValue + " 招财值";
                // When CanGet is true the button sends the claim; otherwise the button has no
                // handler and shows a countdown.
                if (obj.CanGet)
                {
                    cost.text = "领取需消耗 " + obj.CostZhaoCaiValue + " 招财值";
                    buytext.text = "领取";
                    buybutton.onClick.AddListener(() =>
                    {
                        SessionComponent.Instance.Session.Send(new Actor_GetZhaoCaiReward());
                    });
                }
                else
                {
                    // GetSurplusTime is in seconds; for example 3725 becomes 1时2分5秒.
                    var timer = new TimeSpan(0, 0, obj.GetSurplusTime);
                    buytext.text = $"{timer.Hours}时{timer.Minutes}分{timer.Seconds}秒后可领取";
                }
            }
        }

        /// <summary>
        /// 显示在线奖励UI
        /// </summary>
        /// <param name="obj"></param>
        private void ShowOnlineUI(Actor_OnlineRewardData obj)
        {
            // TodayOnlineTime is in seconds and is turned into hours, minutes and seconds for the
            // header.
            TimeSpan timer = new TimeSpan(0, 0, obj.TodayOnlineTime);
            OnlineInfo.Find("Top/Timer/Text").GetComponent<Text>().text = $"今日在线时长：{timer.Hours}时{timer.Minutes}分{timer.Seconds}秒";
            // Entries with Type 1 are the timed tiers under "Top/{Index}"; all others are
            // day-count tiers under "Down/{Index}", which are compared against
            // FullDayOnlineTimeCount.
            foreach (var item in obj.RewardDatas)
            {
                {
                    // Index and Type are copied to locals so each button's handler sends its own
                    // tier.
                    var index = item.Index;
                    var type = item.Type;
                    if (item.Type == 1)
                    {
                        //显示档位值
                        OnlineInfo.Find("Top/" + item.Index + "/Get/Text").GetComponent<Text>().text =
                            item.Rewards[0].Num + "";

                        // The icon loads asynchronously, and its sprite is taken from the loaded
                        // prefab's SpriteRenderer; a null result leaves the previous icon in
                        // place.
                        BResources.AsyncLoad<GameObject>("Prefabs/Items/" + item.Rewards[0].ItemId,
                            (spr) =>
                            {
                                if (spr != null)
                                {
                                    OnlineInfo.Find("Top/" + item.Index + "/Get/Item").GetComponent<Image>().sprite =
                                        spr.GetComponent<SpriteRenderer>().sprite;
                                    OnlineInfo.Find("Top/" + item.Index + "/Get/Item").GetComponent<Image>()
                                        .SetNativeSize();
                                }
                            });
                        //时间显示
                        OnlineInfo.Find("Top/" + item.Index + "/Get/Timer/Text").GetComponent<Text>().text =
                            item.Time / 60 + "分钟";
                        //已领取状态显示
                        OnlineInfo.Find("Top/" + item.Index + "/Get/Status").gameObject.SetActive(item.IsGet);
                        //未领取的状态显示
                        if (!item.IsGet)
                        {
                            // The unlock highlight shows only for unclaimed tiers whose required
                            // seconds have been reached.
                            OnlineInfo.Find("Top/" + item.Index + "/Get/Unlock").gameObject.SetActive(
                                obj.TodayOnlineTime >= item.Time);
                        }
                        else
                        {
                            OnlineInfo.Find("Top/" + item.Index + "/Get/Unlock").gameObject.SetActive(false);
                        }
                        // Handlers are removed first because this method runs again after every
                        // claim.
                        OnlineInfo.Find("Top/" + item.Index + "/Get").GetComponent<Button>().onClick
                            .RemoveAllListeners();
                        // The button always sends the claim, and the server reply decides whether
                        // it succeeds or shows an error tip.
                        OnlineInfo.Find("Top/" + item.Index + "/Get").GetComponent<Button>().onClick.AddListener(() =>
                        {
                            SessionComponent.Instance.Session.Send(new Actor_GetOnlineReward()
                            {
                                Type = type,
                                Index = index
                            });
                        });
                        //第一个档位没有滑动条，进度100%
                        if (item.Index > 1)
                        {
                            //已经解锁
                            if (item.IsGet || obj.TodayOnlineTime >= item.Time)
                            {
                                // A claimed or reached tier fills the slider that leads up to it.
                                OnlineInfo.Find("Top/Slider_" + item.Index).GetComponent<Slider>().value = 1;
                            }
                            //在2个之间滚动
                            else if (obj.TodayOnlineTime >= obj.RewardDatas[item.Index - 2].Time &&
                                     obj.TodayOnlineTime <= obj.RewardDatas[item.Index - 1].Time)
                            {
                                // This assumes Index is 1-based and equals the entry's position
                                // plus one, so RewardDatas[Index-2] is the previous tier; for
                                // example, a previous Time of 600, this tier's Time of 1800 and an
                                // online time of 1200 give (1200-600)/(1800-600) = 0.5.
                                OnlineInfo.Find("Top/Slider_" + item.Index).GetComponent<Slider>().value =
                                    (float) (obj.TodayOnlineTime - obj.RewardDatas[item.Index - 2].Time) /
                                    (obj.RewardDatas[item.Index - 1].Time - obj.RewardDatas[item.Index - 2].Time);
                            }
                            //还没有进度
                            else
                            {
                                // Online time below the previous tier leaves this slider empty.
                                OnlineInfo.Find("Top/Slider_" + item.Index).GetComponent<Slider>().value = 0;
                            }
                        }
                    }
                    else
                    {
                        // Shows qualifying days over required days, for example "3/7".
                        OnlineInfo.Find("Down/" + item.Index + "/Count/Text").GetComponent<Text>().text =
                            obj.FullDayOnlineTimeCount + "/" + item.Time;
                        if (!item.IsGet)
                        {
                            // The day-count unlock highlight follows the same rule as the timed
                            // tiers, using FullDayOnlineTimeCount instead of seconds.
                            OnlineInfo.Find("Down/" + item.Index + "/unlock").gameObject.SetActive(
                                obj.FullDayOnlineTimeCount >= item.Time);
                        }
                        else
                        {
                            OnlineInfo.Find("Down/" + item.Index + "/unlock").gameObject.SetActive(false);
                        }
                        OnlineInfo.Find("Down/" + item.Index + "/lock").GetComponent<Button>().onClick
                            .RemoveAllListeners();
                        // Day-count tiers send their claim from the "lock" object's button, using
                        // the copied Type and Index.
                        OnlineInfo.Find("Down/" + item.Index + "/lock").GetComponent<Button>().onClick.AddListener(() =>
                        {
                            SessionComponent.Instance.Session.Send(new Actor_GetOnlineReward()
                            {
                                Type = type,
                                Index = index
                            });
                        });
                        // The claimed badge is shown straight from IsGet.
                        OnlineInfo.Find("Down/" + item.Index + "/Status").gameObject.SetActive(item.IsGet);
                    }
                }
            }
        }

        /// <summary>
        /// Every tab toggle calls this, but calls with isOn false return at once, so only a toggle
        /// turning on shows panels and sends requests.
        /// </summary>
        private void OnMenuChange(bool isOn)
        {
            if (!isOn)
                return;
            // Each panel's visibility follows its own toggle, so whichever toggles are on decide
            // what is shown.
            DailyInfo.gameObject.SetActive(BtnDaily.isOn);
            OnlineInfo.gameObject.SetActive(BtnOnline.isOn);
            CatInfo.gameObject.SetActive(BtnCat.isOn);
            PigInfo.gameObject.SetActive(BtnPig.isOn);
            CardInfo.gameObject.SetActive(BtnCard.isOn);
            //有选择事件初始化UI
            if (BtnDaily.isOn)
            {
                // Each selected tab requests fresh data; the reply's listener from Init redraws
                // that panel.
                SessionComponent.Instance.Session.Send(new Actor_GetSign());
            }

            if (BtnOnline.isOn)
            {
                SessionComponent.Instance.Session.Send(new Actor_OnlineRewardData());
            }
            if (BtnCat.isOn)
            {
                SessionComponent.Instance.Session.Send(new Actor_GetUserZhaoCaiInfo());
            }
            if (BtnPig.isOn)
            {
                SessionComponent.Instance.Session.Send(new Actor_GetUserCunQianBoxInfo());
            }
            if (BtnCard.isOn)
            {
                SessionComponent.Instance.Session.Send(new Actor_GetUserCardInfo());
            }
        }
        
        /// <summary>
        /// Day buttons 1 to 6 get one reward each, and day 7 gets all its rewards; then
        /// showSignData sets the claim markers.
        /// </summary>
        private void ShowSignUI(Actor_GetSign signData, Transform btnDayList)
        {
            // t counts the children filled; the first six children in hierarchy order get
            // SignConfigs[0] to [5], so they must be days 1 to 6 in that order, and SignConfigs
            // needs at least seven entries.
            int t = 0;
            string text="";
            string image="";
           
           var bkImage="";
            foreach (Transform item in btnDayList)
            {
                if (t < 6)
                {
                    item.transform.Find("Kuang/Text").GetComponent<Text>().text = signData.SignConfigs[t].ItemRewards[0].Num+"";
                    // The reward's ItemId chooses the label, icon and frame; gold and diamond have
                    // their own, and any other item gets a blank name, an empty icon name and
                    // frame "1".
                    switch (signData.SignConfigs[t].ItemRewards[0].ItemId)
                    {
                        case (long) ItemType.Gold:
                            text = "金币";
                            image = "j3";
                            bkImage = "4";
                            break;
                        case (long) ItemType.Diamond:
                            text = "红钻";
                            image = "z2";
                            bkImage = "6";
                            break;
                        default:
                            text = "";
                            image = "";

                            bkImage = "1";
                            break;
                    }

                    item.transform.Find("Kuang/Name").GetComponent<Text>().text = text;
                    // These loads are synchronous, and the sprite comes from each prefab's
                    // SpriteRenderer.
                    item.transform.Find("Kuang/Item").GetComponent<Image>().sprite =
                        BResources.Load<GameObject>($"Prefabs/Items/{image}").GetComponent<SpriteRenderer>().sprite;
                    // Icons are shrunk to 0.7 to fit the frame.
                    item.transform.Find("Kuang/Item").GetComponent<Image>().transform.localScale =
                        new Vector3(0.7f, 0.7f, 0.7f);
                    item.transform.Find("Kuang").GetComponent<Image>().sprite =
                        BResources.Load<GameObject>($"Prefabs/Quality/{bkImage}").GetComponent<SpriteRenderer>().sprite;
                    t++;
                }
            }

            // Day 7 reward i goes into slot Kuang{i+1}; for example, two rewards fill Kuang1 and
            // Kuang2, so Day7 needs at least as many slots as rewards.
            for (int i = 0; i < signData.SignConfigs[6].ItemRewards.Count; i++)
            {
                switch (signData.SignConfigs[6].ItemRewards[i].ItemId)
                {
                    case (long) ItemType.Gold:
                        text = "金币";
                        image = "j3";
                        bkImage = "4";
                        break;
                    case (long) ItemType.Diamond:
                        text = "红钻";
                        image = "z2";
                        bkImage = "6";
                        break;
                    default:
                        text = "";
                        image = "";
                        bkImage = "1";
                        break;
                }

                Day7.transform.Find(string.Format("Kuang{0}/Text", i + 1)).GetComponent<Text>().text =
                    signData.SignConfigs[6].ItemRewards[i].Num+"";
                Day7.transform.Find(string.Format("Kuang{0}/Name", i + 1)).GetComponent<Text>().text = text;
                Day7.transform.Find(string.Format("Kuang{0}/Item", i + 1)).GetComponent<Image>().sprite =
                    BResources.Load<GameObject>($"Prefabs/Items/{image}").GetComponent<SpriteRenderer>().sprite;
                Day7.transform.Find(string.Format("Kuang{0}/Item", i + 1)).GetComponent<Image>().transform.localScale =
                    new Vector3(0.7f, 0.7f, 0.7f);
                Day7.transform.Find(string.Format("Kuang{0}", i + 1)).GetComponent<Image>().sprite =
                    BResources.Load<GameObject>($"Prefabs/Quality/{bkImage}").GetComponent<SpriteRenderer>().sprite;
            }

            // Markers are set after the rewards are drawn, from DayCount and IsGet.
            showSignData(signData, btnDayList);
        }

        /// <summary>
        /// After a successful claim, the markers are updated in place rather than waiting for new
        /// sign data.
        /// </summary>
        private void RenewSignData(Actor_GetSignReward signReward, Transform btnDayList)
        {
            // For days 1 to 6, the claimed day gets its mask and the next marker moves forward;
            // for example, Day 3 turns on 3/maskGet and 4/next.
            if (SignReward.Day < 7)
            {
                btnDayList.Find(string.Format("{0}/Flag", signReward.Day)).gameObject.SetActive(false);
                btnDayList.Find(string.Format("{0}/maskGet", signReward.Day)).gameObject.SetActive(true);
                btnDayList.Find(string.Format("{0}/next", signReward.Day)).gameObject.SetActive(false);
                btnDayList.Find(string.Format("{0}/next", signReward.Day + 1)).gameObject.SetActive(true);
            }
            else
            {
                // Claiming day 7 ends the cycle, so all markers are cleared and the next marker
                // returns to day 1.
                foreach (Transform item in btnDayList)
                {
                    item.Find("Flag").gameObject.SetActive(false);
                    item.Find("maskGet").gameObject.SetActive(false);
                    item.Find("next").gameObject.SetActive(false);
                }
                btnDayList.Find("1/next").gameObject.SetActive(true);
            }
        }
        
        /// <summary>
        /// The first DayCount days are marked claimed. Day DayCount+1 shows "next" if today's claim
        /// is done, or the claimable Flag if not. Later days are cleared.
        /// </summary>
        private void showSignData(Actor_GetSign signData, Transform btnDayList)
        {
            for (int i = 1; i <= 7; i++)
            {
                if (i <= signData.DayCount)
                {
                    // maskGet is only ever turned on here; the close handler is what turns it off
                    // again.
                    btnDayList.Find(string.Format("{0}", i)).transform.Find("maskGet").gameObject.SetActive(true);
                    btnDayList.Find(string.Format("{0}/Flag", i)).gameObject.SetActive(false);
                    btnDayList.Find(string.Format("{0}/next", i)).gameObject.SetActive(false);
                    continue;
                }

                if (i == signData.DayCount + 1)
                {
                    // For example, with DayCount 2 and IsGet false, days 1 and 2 are masked, day 3
                    // gets the Flag, and days 4 to 7 are cleared.
                    if (signData.IsGet)
                    {
                        btnDayList.Find(string.Format("{0}/next", i)).gameObject.SetActive(true);
                    }
                    else
                    {
                        btnDayList.Find(string.Format("{0}/Flag", i)).gameObject.SetActive(true);
                        btnDayList.Find(string.Format("{0}/next", i)).gameObject.SetActive(false);
                    }

                    continue;
                }

                btnDayList.Find(string.Format("{0}/Flag", i)).gameObject.SetActive(false);
                btnDayList.Find(string.Format("{0}/next", i)).gameObject.SetActive(false);
            }
        }

        
        /// <summary>
        /// 打开界面
        /// </summary>
        public override void Open()
        {
            // Sign data is requested directly because Daily is the starting tab, and a toggle that
            // is already on does not call OnMenuChange.
            base.Open();
            var m = new Actor_GetSign();
            SessionComponent.Instance.Session.Send(m);
        }


        /// <summary>
        /// The payload is a number string from "1" to "5" that picks a tab, and setting a toggle on
        /// runs OnMenuChange, which sends that tab's request. Any other number is ignored, and a
        /// non-numeric string makes int.Parse throw a FormatException.
        /// </summary>
        [UIMessageAttribute(WinMsg.ShowFuLiMessage)]
        private void ShowFuLiMessage(UIMessageData msg)
        {
            switch (int.Parse(msg.GetData<string>()))
            {
                case 1:
                    BtnDaily.isOn = true;
                    break;
                case 2:
                    BtnOnline.isOn = true;
                    break;
                case 3:
                    BtnCat.isOn = true;
                    break;
                case 4:
                    BtnPig.isOn = true;
                    break;
                case 5:
                    BtnCard.isOn = true;
                    break;
                default:
                    break;
            }
        }
    }
}
