/*
 * Runs a step-by-step tutorial overlay. A NoviceMessage carrying a step number shows the matching
 * "StepN" child, swaps the step voice clip, cuts a highlight hole in that step's background over a
 * target control, and wires the background button to that step's action. SetClickArea stores the
 * target rectangle in the background material as a center and two half-sizes, and IsInClickArea
 * reads those values back to test the pointer. Both sides use canvas-local coordinates, which
 * WorldToScreenPoint supplies. Most step actions close the window and then send a game packet,
 * open another window, or request the next step from NoviceComponent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BDFramework.UI;
using BDFramework.UFlux;
using BDFramework.DataListener;
using BDFramework.Mgr;
using ETModel;

namespace ETHotfix
{
    [UI((int)WinEnum.Win_Novice, "Windows/UFlux/Novice/Window_Novice")]
    public class Window_Novice : AWindow
    {
        /// <summary>
        /// Canvas on the scene object "UIRoot"; both the corner conversion and the pointer hit
        /// tests use its RectTransform and worldCamera.
        /// </summary>
        private Canvas GameCanvas;
        private DateTime LastDateTime;
        public Window_Novice(string path) : base(path)
        {
        }

        public override void Init()
        {
            base.Init();
            // GameObject.Find searches the scene by name, so this window needs a root object named
            // "UIRoot" with a Canvas; if none exists, Find returns null and this line throws.
            GameCanvas = GameObject.Find("UIRoot").GetComponent<Canvas>();
            LastDateTime = DateTime.Now;
           
        }

        /// <summary>
        /// 接收引导数据，根据所在步骤打开窗口
        /// </summary>
        /// <param name="msg"></param>
        [UIMessage((int)WinMsg.NoviceMessage)]
        private void NoviceMessage(UIMessageData msg)
        {
            // The payload is the step as a string, for example "3". It is appended to "Step" to
            // find the panel, and it is parsed as an int for the audio and the switch below.
            string step = msg.GetData<string>();
            Debug.Log("收到引导提示信息:" + step);
            Transform trans = Transform.Find("Step"+step);
            // A step with no matching child logs null and is ignored below.
            Log.Info(trans?.name);
            if (trans != null)
            {
                // Hides every step panel, including the one just found, so exactly one direct
                // child is active after the next line re-enables it.
                for (int i = 0; i < this.Transform.childCount; i++)
                {
                    this.Transform.GetChild(i).gameObject.SetActive(false);
                }
                trans.gameObject.SetActive(true);
                //停止语音
                if (int.Parse(step) > 1)
                {
                    SoundComponent.Instance.Stop("Prefabs/Audio/step"+(int.Parse(step)-1).ToString());
                }
                //开始下一个语音
                SoundComponent.Instance.PlayClip("Prefabs/Audio/step"+step,1f);
                // Looked up once per message and captured by the click handler, where steps 5 and
                // 7 publish the window to switch to through it.
                var mapDataListenerServer = DataListenerServer.GetService("ChangeWindow");
                // The hole must be written before any click, because IsInClickArea reads back the
                // material values set here. Passing false selects the rectangular form.
                SetClickArea(int.Parse(step), trans.Find("BackGround"),false);
                // Clears earlier handlers first, so that receiving the same step again does not
                // stack a second handler that would run the step's action twice per click.
                trans.Find("BackGround").GetComponent<Button>().onClick.RemoveAllListeners();
                // The handler captures step and trans from this message. Every click first plays
                // the click sound, and then the switch dispatches on the step number; a step with
                // no case only plays that sound.
                trans.Find("BackGround").GetComponent<Button>().onClick.AddListener((() =>
                {
                    SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
                    switch (int.Parse(step))
                    {
                        case 1:
                            // Step 1 uses the circular check, which takes the material's "_Slider"
                            // value as the half-side of a square around "_Center".
                            if (IsInClickArea(trans.Find("BackGround"), true))
                            {
                                SessionComponent.Instance.Session.Send(new Actor_AttackMonster());
                                SoundComponent.Instance.PlayClip("Prefabs/Audio/attack", 0.3f);
                                // Each click inside the area sends one attack and adds to a
                                // counter that belongs to NoviceComponent, not to this window.
                                // When the counter reaches 5, the window closes and step 2 is
                                // requested.
                                NoviceComponent.Instance.AttackMonsterCount++;
                                if (NoviceComponent.Instance.AttackMonsterCount >= 5)
                                {
                                    Close();
                                    NoviceComponent.Instance.ShowNoviceStep(2);
                                }
                            }
                            else
                            {
                                // A click outside the highlighted area only shows a reminder tip.
                                // The step stays open and its action does not run.
                                FlyingComponent.Instance.ShowTips("请按照引导步骤来哦！");
                            }
                            break;
                        // Steps 2, 3, 9 and 14 accept a click anywhere on the background and move
                        // straight to the next step.
                        case 2:
                            Close();
                            NoviceComponent.Instance.ShowNoviceStep(3);
                            break;
                        case 3:
                            Close();
                            NoviceComponent.Instance.ShowNoviceStep(4);
                            break;
                        case 4:
                            if (IsInClickArea(trans.Find("BackGround"),false))
                            {
                                //修改自动攻击的状态
                                //添加自动攻击是否开启的监听
                                DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer,Msg.AutoAttackChange);
                                //发送自动攻击的状态
                                DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer,Msg.AutoAttackChange,true,true);
                                // The window closes only after auto attack has been switched on
                                // through the custom listener service, and then step 5 is
                                // requested.
                                Close();
                                NoviceComponent.Instance.ShowNoviceStep(5);
                            }
                            else
                            {
                                FlyingComponent.Instance.ShowTips("请按照引导步骤来哦！");
                            }
                            break;
                        case 5:
                            if (IsInClickArea(trans.Find("BackGround"),false))
                            {
                                // Unlike steps 4, 6 and 8, this handler requests no next step; it
                                // only closes and publishes the battery window value.
                                Close();
                                DataListenerTools.AddData(mapDataListenerServer, Msg.ChangeWindow);
                                // The battery window's value is passed through the ChangeWindow listener service;
                                // windows such as Window_Pocket compare this value against their
                                // own WinEnum value.
                                DataListenerTools.SetData(mapDataListenerServer, Msg.ChangeWindow, (int)WinEnum.Win_Battery, true);
                                SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
                            }
                            else
                            {
                                FlyingComponent.Instance.ShowTips("请按照引导步骤来哦！");
                            }
                            break;
                        case 6:
                            if (IsInClickArea(trans.Find("BackGround"),false))
                            {
                                // Closes the battery window, then equips battery id 2 with
                                // IsInBattle set and requests step 7.
                                ManagerBase<UIManager, UIAttribute>.Inst.CloseWindow(WinEnum.Win_Battery);
                                Close();
                                var packet = new Actor_BatteryEquip(){BatteryId = 2,IsInBattle = true};
                                SessionComponent.Instance.Session.Send(packet);
                                NoviceComponent.Instance.ShowNoviceStep(7);
                            }
                            else
                            {
                                FlyingComponent.Instance.ShowTips("请按照引导步骤来哦！");
                            }
                            break;
                        case 7:
                            if (IsInClickArea(trans.Find("BackGround"),false))
                            {
                                Close();
                                DataListenerTools.AddData(mapDataListenerServer, Msg.ChangeWindow);
                                // Works like step 5, but passes the cannon multiple window. This step
                                // does not move the tutorial on by itself.
                                DataListenerTools.SetData(mapDataListenerServer, Msg.ChangeWindow, (int)WinEnum.Win_CannonMultiple, true);
                                SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
                            }
                            else
                            {
                                FlyingComponent.Instance.ShowTips("请按照引导步骤来哦！");
                            }
                            break;
                        case 8:
                            if (IsInClickArea(trans.Find("BackGround"),false))
                            {
                                // Mirrors step 6 for the cannon multiple window: close it, set
                                // multiple id 2 on the server, and request step 9.
                                ManagerBase<UIManager, UIAttribute>.Inst.CloseWindow(
                                    WinEnum.Win_CannonMultiple);
                                Close();
                                //修改子弹倍率
                                var cannonmultipleCM =
                                    new Actor_CannonMultipleEquip() {CannonMultipleId = 2};
                                SessionComponent.Instance.Session.Send(cannonmultipleCM);
                                NoviceComponent.Instance.ShowNoviceStep(9);
                            }
                            else
                            {
                                FlyingComponent.Instance.ShowTips("请按照引导步骤来哦！");
                            }
                            break;
                        case 9:
                            Close();
                            NoviceComponent.Instance.ShowNoviceStep(10);
                            break;
                        // Step 10 only closes the overlay and requests no further step.
                        case 10:
                            Close();
                            break;
                        // Steps 11, 12, 13 and 16 close the overlay and then open a window or send
                        // a packet, without requesting a next step from this handler.
                        case 11:
                            if (IsInClickArea(trans.Find("BackGround"),false))
                            {
                                Close();
                                ManagerBase<UIManager, UIAttribute>.Inst.ShowWindow(WinEnum.Win_RedPocket);
                            }
                            else
                            {
                                FlyingComponent.Instance.ShowTips("请按照引导步骤来哦！");
                            }
                            break;
                        case 12:
                            if (IsInClickArea(trans.Find("BackGround"),false))
                            {
                                Close();
                                // Sends the red pocket request with progress 1.
                                var getRedPacket = new Actor_GetRedPocket() {RedPocketProgress = 1};
                                SessionComponent.Instance.Session.Send(getRedPacket);
                            }
                            else
                            {
                                FlyingComponent.Instance.ShowTips("请按照引导步骤来哦！");
                            }
                            break;
                        case 13:
                            if (IsInClickArea(trans.Find("BackGround"),false))
                            {
                                Close();
                                ManagerBase<UIManager, UIAttribute>.Inst.ShowWindow(WinEnum.Win_Exchange);
                                SoundComponent.Instance.PlayClip("Prefabs/Audio/click", 0.6f);
                            }
                            else
                            {
                                FlyingComponent.Instance.ShowTips("请按照引导步骤来哦！");
                            }
                            break;
                        case 14:
                            Close();
                            NoviceComponent.Instance.ShowNoviceStep(15);
                            break;
                        case 15:
                            if (IsInClickArea(trans.Find("BackGround"),false))
                            {
                                Close();
                                // Sends the exchange window a ShowRedPacket message with an empty
                                // payload, then requests step 16.
                                UIMessageData data1 = new UIMessageData(WinMsg.ShowRedPacket, "");
                                ManagerBase<UIManager, UIAttribute>.Inst.SendMessage(WinEnum.Win_Exchange, data1);
                                NoviceComponent.Instance.ShowNoviceStep(16);
                            }
                            else
                            {
                                FlyingComponent.Instance.ShowTips("请按照引导步骤来哦！");
                            }
                            break;
                        case 16:
                            if (IsInClickArea(trans.Find("BackGround"),false))
                            {
                                Close();
                                //发送兑换消息
                                var packet= new Actor_ExchangeItem() {ExchangeId = 101, ExchangeNum = 1};
                                // Asks the server to exchange one unit of entry 101.
                                SessionComponent.Instance.Session.Send(packet);
                            }
                            else
                            {
                                FlyingComponent.Instance.ShowTips("请按照引导步骤来哦！");
                            }
                            break;
                        // The final step closes the overlay, shows the help window and logs the
                        // end of the tutorial in red.
                        case 17:
                            Close();
                            ManagerBase<UIManager, UIAttribute>.Inst.ShowWindow(WinEnum.Win_Help);
                            BDebug.Log("新手引导结束","red");
                            break;
                    }
                }));
            }
        }

        /// <summary>
        /// 设置点击区域
        /// </summary>
        /// <param name="step"></param>
        private void SetClickArea(int step, Transform backGround, bool iscircle=false)
        {
            // Does nothing when NoviceSteps has no entry for the step, so the material keeps
            // whatever hole values it held before.
            if (NoviceComponent.Instance.NoviceSteps.ContainsKey(step))
            {
                NoviceStep ns = NoviceComponent.Instance.NoviceSteps[step];
                if (!iscircle)
                {
                    Vector3[] corners = new Vector3[4];
                    Vector3 center = new Vector3();
                    // The hole is passed to the background Image's material through "_Center",
                    // "_SliderX" and "_SliderY", the same properties that IsInClickArea reads.
                    Material mat = backGround.GetComponent<Image>().material;
                    RectTransform rectTransform = ns.GameObject.GetComponent<RectTransform>();
                    //如果有点击区域则设置四个顶点
                    if (rectTransform != null)
                    {
                        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right.
                        // After conversion to canvas-local points, corners[3] minus corners[0]
                        // spans the width and corners[1] minus corners[0] spans the height.
                        rectTransform.GetWorldCorners(corners);
                        for (int i = 0; i < corners.Length; i++)
                        {
                            corners[i] = WorldToScreenPoint(GameCanvas,corners[i]);
                        }
                        
                        // Worked example: converted corners (-100,-50), (-100,50), (100,50),
                        // (100,-50) give center (0,0), half-width 100 and half-height 50, so
                        // _SliderX becomes 100 and _SliderY becomes 50.
                        center.x = corners[0].x + (corners[3].x - corners[0].x) / 2;
                        center.y = corners[0].y + (corners[1].y - corners[0].y) / 2;
                        mat.SetVector("_Center", center);

                        var x = (corners[3].x - corners[0].x) / 2;
                        var y = (corners[1].y - corners[0].y) / 2;
                        mat.SetFloat("_SliderX", (corners[3].x - corners[0].x) / 2); //固定区域大小
                        mat.SetFloat("_SliderY", (corners[1].y - corners[0].y) / 2); //固定区域大小
                        // The "Hand" sibling of the background is offset from the center by half
                        // of each half-size, toward the lower right. With the numbers above, its
                        // localPosition is (50,-25).
                        backGround.transform.parent.Find("Hand").localPosition = new Vector3(center.x + x/2, center.y - y/2, 0);
                    }
                    else
                    {
                        center = Vector3.zero;
                        corners[0] = new Vector3(-2000, -2000, 0);
                        corners[1] = new Vector3(-2000, 2000, 0);
                        corners[2] = new Vector3(2000, 2000, 0);
                        corners[3] = new Vector3(2000, -2000, 0);

                    }
                }
            }
        }

        /// <summary>
        /// 判断点是否在镂空区域
        /// </summary>
        private bool IsInClickArea(Transform backGround,bool iscircle=false)
        {
            // The pointer is mapped into the UIRoot canvas's local space. This is the same space
            // WorldToScreenPoint produced when the hole was stored, so both sides of the
            // comparison share units.
            Vector2 mousePos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GameCanvas.transform as RectTransform,
                Input.mousePosition, GameCanvas.worldCamera, out mousePos);
            Material mat = backGround.GetComponent<Image>().material;
            Vector4 center = mat.GetVector("_Center");
            if (iscircle)
            {
                float slider = mat.GetFloat("_Slider");

                var centralLeft = center.x - slider;
                var centralRight = center.x + slider;
                var centralTop = center.y + slider;
                var centralBottom = center.y - slider;

                Debug.Log("鼠标的x:" + mousePos.x + "鼠标的y:" + mousePos.y);
                Debug.Log("x:[" + centralLeft + "," + centralRight + "],    y:[" + centralBottom + "," +
                          centralTop + "]");

                // Edges are exclusive: with center (0,0) and _Slider 40, a pointer at x 40 is
                // outside and a pointer at x 39 is inside.
                if (mousePos.x > centralLeft && mousePos.x < centralRight && mousePos.y > centralBottom &&
                    mousePos.y < centralTop)
                {
                    return true;
                }
            }
            else
            {
                float slidex = mat.GetFloat("_SliderX");
                float slidey = mat.GetFloat("_SliderY");
                var centralLeft = center.x - slidex;
                var centralRight = center.x + slidex;
                var centralTop = center.y + slidey;
                var centralBottom = center.y - slidey;
                // With center (0,0), _SliderX 100 and _SliderY 50, the hit region is x in
                // (-100,100) and y in (-50,50), open at the edges, so a pointer exactly at (100,0)
                // returns false.
                if (mousePos.x > centralLeft && mousePos.x < centralRight && mousePos.y > centralBottom &&
                    mousePos.y < centralTop)
                {
                    return true;
                }
            }
            
            return false;
        }
        //世界坐标转UGUI该Canvas下的局部坐标  
        public Vector2 WorldToScreenPoint(Canvas canvas, Vector3 world)  
        {  
            // Despite the name, the result is a point in the canvas RectTransform's local space.
            // The world point is projected to screen space with the canvas camera, then mapped
            // back into the canvas rectangle with that same camera.
            Vector2 point = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, world);  
            Vector2 res;  
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), point,  
                canvas.worldCamera, out res);  
            return res;  
        }
    }
}
