/*
 * Defines the lobby menu window, registered with the UI system under Win_LobbyMenu and its prefab
 * path, whose Button and Transform fields are filled from the child objects named in their
 * TransformPath attributes. Init wires five menu buttons, hands three of them to NoviceComponent,
 * hides three Spine effect overlays and starts the bg music. It then subscribes to two monster
 * refresh messages and to the UseItem message. The refresh messages replay the BossLaiXi overlay
 * and swap between bg and bossbg music, and UseItem plays the KuangBao or BingDong overlay or a
 * clip for specific item ids. Every menu button posts its own WinEnum value on the shared
 * ChangeWindow pipe and plays a click sound.
 */
using BDFramework.UFlux;
using BDFramework.UI;
using System;
using BDFramework.DataListener;
using BDFramework.Mgr;
using ETModel;
using Google.Protobuf.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ETHotfix
{
    [UI((int)WinEnum.Win_LobbyMenu, "Windows/UFlux/Lobby/Window_LobbyMenu")]
    public class Window_LobbyMenu : AWindow
    {
        /// <summary>
        /// 炮倍按钮
        /// </summary>
        [TransformPath("CannonMultipleButton")]
        private Button btnCannonMultiple;

        /// <summary>
        /// 电池按钮
        /// </summary>
        [TransformPath("BatteryButton")]
        private Button btnBattery;

        /// <summary>
        /// 用户按钮
        /// </summary>
        [TransformPath("MainButton")]
        private Button btnMain;

        /// <summary>
        /// 背包按钮
        /// </summary>
        [TransformPath("PocketButton")]
        private Button btnPocket;

        /// <summary>
        /// 兑换按钮
        /// </summary>
        [TransformPath("ExchangeButton")]
        private Button btnExchange;
        /// <summary>
        /// Each of these three overlay roots holds a child named spine with a SkeletonGraphic; Init
        /// hides them, and they are shown only while their one-shot animation plays.
        /// </summary>
        [TransformPath("BossLaiXi")]
        private Transform BossLaiXiTrans;
        [TransformPath("KuangBao")]
        private Transform KuangBaoTrans;
        [TransformPath("BingDong")]
        private Transform BingDongTrans;
        /// <summary>
        /// True while bossbg is the music this window last started; it starts false because Init
        /// plays bg, and the refresh handlers only stop and restart music when a monster's IsBoos
        /// value differs from it, so a run of bosses does not restart the boss track.
        /// </summary>
        private bool IsBoss;
        public Window_LobbyMenu(string path) : base(path)
        {
        }

        public override async void Init()
        {
            base.Init();

            btnCannonMultiple.onClick.AddListener(OnBtnCannonMultipleClick);
            btnBattery.onClick.AddListener(OnBtnBatteryClick);
            btnMain.onClick.AddListener(OnBtnMainClick);
            btnPocket.onClick.AddListener(OnBtnPocketClick);
            btnExchange.onClick.AddListener(OnBtnExchangeClick);

            // Registers the battery, cannon multiple and exchange buttons' GameObjects with
            // NoviceComponent for steps 5, 7 and 13.
            NoviceComponent.Instance.SetStepGameObjectAndAction(5, btnBattery.gameObject);
            NoviceComponent.Instance.SetStepGameObjectAndAction(7, btnCannonMultiple.gameObject);
            NoviceComponent.Instance.SetStepGameObjectAndAction(13, btnExchange.gameObject);

            // Overlays start hidden; each is shown only by a handler below and hidden again by its
            // animation's Complete callback.
            BossLaiXiTrans.gameObject.SetActive(false);
            KuangBaoTrans.gameObject.SetActive(false);
            BingDongTrans.gameObject.SetActive(false);

            // This bg track matches IsBoss starting false; the boss branches below stop bg by the
            // same path before switching.
            SoundComponent.Instance.PlayMusic("Prefabs/Audio/bg");
            // Treats the message as a list of monsters checked in order, so the music ends up
            // following the last monster in the list; for example, with IsBoss false, [boss,
            // normal] starts bossbg, then stops it and restarts bg, while [normal, boss] leaves
            // bossbg playing.
            DataListenerTools.AddListener(DataListenerServer.GetService("AutoRefreshMonster"),Msg.AutoRefreshMonster,o =>
            {
                var monsters = o as RepeatedField<Monster>;
                foreach (var monster in monsters)
                {
                    if (monster.IsBoos)
                    {
                        BossLaiXiTrans.gameObject.SetActive(true);
                        SoundComponent.Instance.PlayClip("Prefabs/Audio/bosswarn", 0.8f);
                        // SetAnimation on track 0 without looping restarts the warning for each
                        // boss in the list and returns a new TrackEntry, whose Complete handler
                        // hides the overlay when the animation ends; unlike the manual refresh
                        // handler, this one leaves the overlay's position unchanged.
                        BossLaiXiTrans.Find("spine").GetComponent<SkeletonGraphic>().AnimationState
                            .SetAnimation(0, "animation", false)
                            .Complete += p =>
                        {
                            BossLaiXiTrans.gameObject.SetActive(false);
                        };
                        if(!IsBoss)
                        {
                            IsBoss = true;
                            SoundComponent.Instance.Stop("Prefabs/Audio/bg");
                            SoundComponent.Instance.PlayMusic("Prefabs/Audio/bossbg",0,0.3f);
                        }
                        
                    }
                    else
                    {
                        if (IsBoss)
                        {
                            IsBoss = false;
                            SoundComponent.Instance.Stop("Prefabs/Audio/bossbg");
                            SoundComponent.Instance.PlayMusic("Prefabs/Audio/bg");
                        }
                    }
                }
            });
            // Same handling as the automatic refresh, except that the warning overlay is first
            // moved to the screen's vertical midpoint.
            DataListenerTools.AddListener(DataListenerServer.GetService("ManualRefreshMonster"),Msg.ManualRefreshMonster,o =>
            {
                var monsters = o as RepeatedField<Monster>;
                foreach (var monster in monsters)
                {
                    if (monster.IsBoos)
                    {
                        BossLaiXiTrans.gameObject.SetActive(true);
                        // Places the overlay at y = Screen.height / 2 in its parent's local space,
                        // e.g. 540 on a 1080-pixel-high screen; dividing by 2.0f keeps the
                        // fraction for odd heights, such as 540.5 for 1081.
                        BossLaiXiTrans.localPosition = new Vector3(0, Screen.height / 2.0f, 0);
                        SoundComponent.Instance.PlayClip("Prefabs/Audio/bosswarn", 0.8f);
                        BossLaiXiTrans.Find("spine").GetComponent<SkeletonGraphic>().AnimationState
                            .SetAnimation(0, "animation", false)
                            .Complete += p =>
                        {
                            BossLaiXiTrans.gameObject.SetActive(false);
                        };
                        if(!IsBoss)
                        {
                            IsBoss = true;
                            SoundComponent.Instance.Stop("Prefabs/Audio/bg");
                            SoundComponent.Instance.PlayMusic("Prefabs/Audio/bossbg",0,0.3f);
                        }
                    }
                    else
                    {
                        if (IsBoss)
                        {
                            IsBoss = false;
                            SoundComponent.Instance.Stop("Prefabs/Audio/bossbg");
                            SoundComponent.Instance.PlayMusic("Prefabs/Audio/bg");
                        }
                    }
                }
            });
            
            // Typed listener on the proto data server; a result whose Error is not ERR_Success is
            // ignored entirely, and ids other than 101, 102 and 103 produce nothing.
            DataListenerTools.AddListener<Actor_UseItem>(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.UseItem,data =>
            {
                if (data.Error == ErrorCode.ERR_Success)
                {
                    if (data.ItemId == 101)
                    {
                        KuangBaoTrans.gameObject.SetActive(true);
                        KuangBaoTrans.localPosition = new Vector3(0, Screen.height / 2.0f, 0);
                        // Keeps the TrackEntry so Complete can be attached after the sound starts;
                        // the callback hides the overlay when the one-shot animation ends.
                        var result = KuangBaoTrans.Find("spine").GetComponent<SkeletonGraphic>().AnimationState
                            .SetAnimation(0, "animation", false);
                        SoundComponent.Instance.PlayClip("Prefabs/Audio/kuangbao",0.6f);
                        result.Complete += p =>
                        {
                            KuangBaoTrans.gameObject.SetActive(false);
                        };
                    }

                    if (data.ItemId == 102)
                    {
                        BingDongTrans.gameObject.SetActive(true);
                        BingDongTrans.localPosition = new Vector3(0, Screen.height / 2.0f, 0);
                        var result = BingDongTrans.Find("spine").GetComponent<SkeletonGraphic>().AnimationState
                            .SetAnimation(0, "animation", false);
                        SoundComponent.Instance.PlayClip("Prefabs/Audio/bingdong",0.6f);
                        result.Complete += p =>
                        {
                            BingDongTrans.gameObject.SetActive(false);
                        };
                    }

                    // Item 103 has no overlay and only plays a sound.
                    if (data.ItemId == 103)
                    {
                        SoundComponent.Instance.PlayClip("Prefabs/Audio/lingpai", 0.8f);
                    }
                }
            });
        }

        private void OnBtnCannonMultipleClick()
        {
            var pipe = DataListenerServer.GetService("ChangeWindow");
            // Each menu button posts its own window's WinEnum value on the ChangeWindow pipe.
            DataListenerTools.AddData(pipe, Msg.ChangeWindow);
            DataListenerTools.SetData(pipe, Msg.ChangeWindow, (int)WinEnum.Win_CannonMultiple);
            SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
        }

        private void OnBtnBatteryClick()
        {
            var pipe = DataListenerServer.GetService("ChangeWindow");
            DataListenerTools.AddData(pipe, Msg.ChangeWindow);
            DataListenerTools.SetData(pipe, Msg.ChangeWindow, (int)WinEnum.Win_Battery);
            SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
        }

        private void OnBtnExchangeClick()
        {
            var pipe = DataListenerServer.GetService("ChangeWindow");
            DataListenerTools.AddData(pipe, Msg.ChangeWindow);
            DataListenerTools.SetData(pipe, Msg.ChangeWindow, (int)WinEnum.Win_Exchange);
            // Besides posting its value, this button also opens the exchange window directly in the
            // center layer.
            UIManager.Inst.ShowWindow(WinEnum.Win_Exchange, false, UILayer.Center);
            SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
        }

        private void OnBtnPocketClick()
        {
            var pipe = DataListenerServer.GetService("ChangeWindow");
            DataListenerTools.AddData(pipe, Msg.ChangeWindow);
            DataListenerTools.SetData(pipe, Msg.ChangeWindow, (int)WinEnum.Win_Pocket);
            SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
        }

        /// <summary>
        /// 点击用户按钮时
        /// </summary>
        private void OnBtnMainClick()
        {
            var pipe = DataListenerServer.GetService("ChangeWindow");
            DataListenerTools.AddData(pipe, Msg.ChangeWindow);
            DataListenerTools.SetData(pipe, Msg.ChangeWindow, (int)WinEnum.Win_Main);
            SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
        }

        /// <summary>
        /// Adds nothing to the base Open; buttons and listeners are wired once in Init, not on each
        /// open.
        /// </summary>
        public override async void Open()
        {
            base.Open();
        }
    }
}
