/*
 * Runs a virtual mouse and menu navigation layer on top of Unity input. Refresh runs once per
 * frame and merges real mouse input or one tracked touch into a pointer and three button states.
 * It then reads the Horizontal and Vertical axes to move the selection inside the highest-priority
 * registered InputMTMenu, using the screen bounds of its InputMTButton items. Last, it raycasts
 * from the pointer through the game cameras and sends Enter, Exit, Over, Down, Drag and Up
 * messages to the hit object. Public getters call Update first, so callers running earlier in a
 * frame still see that frame's data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Beldero.Utils;

namespace UnityEngine {
    // Multitouch control.
    [MonoBehaviourSingletonAttribute(true, true, true)]
    public class InputMT : MonoBehaviourSingleton<InputMT> {
        // For solving conflict with late receiving of message with empty collider.
        const float min_navigation_delay = 0.05f;

        /// <summary>
        /// Axis values of smaller magnitude read as zero in AxisSign. A navigation press within
        /// min_navigation_delay seconds of the last one is dropped, and that delay is also the
        /// floor of both repeat intervals.
        /// </summary>
        const float AxisSign_Threshold = 0.1f;

        // How to select the way to track.
        public enum TrackingMode {
            Unity,  // Only from Input.mousePosition etc.
            Any,    // Multiple trackings
            First,  // Tracking First touch.
            Last    // Always moving tracking to last touched.
        }

        // Condition in Last tracking mode.
        public enum SwitchingCondition {
            /// <summary>
            /// NotWhileDrag blocks switching while an object is dragged. OnCollider switches only
            /// when the new touch raycasts onto an object.
            /// </summary>
            Always,
            NotWhileDrag,
            OnCollider,
        }

        /// <summary>
        /// Applies when one camera's ray hits both a 3D and a 2D collider: Closest compares hit
        /// distances, and the others always take their kind.
        /// </summary>
        public enum RaycastPreference {
            Closest,
            Collider2D,
            Collider3D,
        }

        // Multi touch mouse position.
        static Vector3 _mousePosition;

        // Tracking mode
        static public TrackingMode trackingMode {get;set;}

        // Switching condition in Last tracking mode
        static public SwitchingCondition switchingCondition {get;set;}

        // 2D/3D collider preference
        static public RaycastPreference raycastPreference {get;set;}

        // Multi touch current frame.
        static int frame_count = 0;

        // This code can be called from multiple sources in one frame.
        // This variable holds processed frame (last_frame < frame_count).
        static int last_frame = -1;

        // Stored tracking info.
        static bool     tracking    = false;
        /// <summary>
        /// Finger id of the tracked touch, or -1 while nothing is tracked.
        /// </summary>
        static int      tracking_id = -1;

        // Hit object of previous frame.
        static GameObject prev_hit_obj = null;

        // Dragging object.
        static GameObject drag_obj = null;

        // Real time of navigation event.
        static float last_navigation_time = 0;

        /// <summary>
        /// A change of AnyKey in either direction counts as a press.
        /// </summary>
        static bool any_key_prev = false;
        /// <summary>
        /// Axis signs, each -1, 0 or 1, for this and the previous Refresh. Their edges drive
        /// navigation and the axis-named buttons.
        /// </summary>
        static int moveX = 0;
        static int moveY = 0;
        static int moveX_prev = 0;
        static int moveY_prev = 0;

        // Begin key repeat wait duration.
        static float key_repeat_period = 0;

        // Markup menu
        static List<InputMTMenu> menus = new List<InputMTMenu>();
        /// <summary>
        /// Lets OnActivation be sent only when the top menu changes.
        /// </summary>
        static InputMTMenu last_menu = null;

        /// <summary>
        /// The tracking mode and switching condition are assigned here, replacing values set before
        /// Start. raycastPreference keeps its default, Closest.
        /// </summary>
        void Start() {
            StartCoroutine(EndFrameCoroutine());

            _mousePosition = new Vector3(Screen.width, Screen.height, 0) * 0.5f;

            any_key_prev = AnyKey;

            trackingMode       = TrackingMode.Last;
            switchingCondition = SwitchingCondition.OnCollider;
        }

        /// <summary>
        /// Both callbacks call Refresh. The frame guard lets only the first call in a rendered
        /// frame do work, and non-singleton instances do nothing.
        /// </summary>
        void FixedUpdate() {
            if(this == Instance) {
                Refresh();
            }
        }

        void Update() {
            if(this == Instance) {
                Refresh();
            }
        }

        /// <summary>
        /// The counter advances only after rendering, so physics steps and Update between two
        /// end-of-frame points share one number.
        /// </summary>
        IEnumerator<YieldInstruction> EndFrameCoroutine() {
            while(true) {
                yield return new WaitForEndOfFrame();
                frame_count++;
            }
        }

        // Default values.
        static float DEFAULT_touchPressure  = 1.0f;
        /// <summary>
        /// Altitude of a pen held straight up, used for mouse and finger input.
        /// </summary>
        static float DEFAULT_touchAltitude  = Mathf.PI / 2;
        static float DEFAULT_touchAzimuth   = 0.0f;

        // Stored touch parameters.
        static float _touchPressure  = DEFAULT_touchPressure;
        static float _touchAltitude  = DEFAULT_touchAltitude;
        static float _touchAzimuth   = DEFAULT_touchAzimuth;

        /// <summary>
        /// Gives 0 to 3. It is stored each Refresh so a combined button-down can require that
        /// nothing was held before.
        /// </summary>
        static int CountHeldButtons() {
            int count = 0;
            if(_mouseButton0.held) {
                count ++;
            }
            if(_mouseButton1.held) {
                count ++;
            }
            if(_mouseButton2.held) {
                count ++;
            }
            return count;
        }

        static int _count_held_buttons = 0;
        static int _prev_count_held_buttons = 0;

        /// <summary>
        /// The order matters. Pointer and buttons come first, then axis edges and menu navigation,
        /// then the raycast and mouse messages. Navigation may move the pointer and press button 0
        /// before the raycast and drag logic read them.
        /// </summary>
        static void Refresh() {
            // If there is second caller of Update in same frame, ignore it.
            int current_frame = frame_count;
            if(current_frame == last_frame) {
                return;
            }
            last_frame = current_frame;

            // Unity's own touch-to-mouse simulation is on only in Unity mode, where the pointer
            // comes solely from the mouse API.
            Input.simulateMouseWithTouches = (trackingMode == TrackingMode.Unity);

            bool newTrackingFrame = false;  // 同じフレームで前回からトラック状態を切り替えた
            bool positionUpdated = false;

            bool readMouse =
                (trackingMode == TrackingMode.Unity);
            
            bool mouseDown = Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2);
            // A held real mouse button takes over from touch in every mode. In Unity mode the
            // mouse is read even with no button held.
            bool trackingFrame = (mouseDown || readMouse);

            if(trackingFrame) {

                _mousePosition = Input.mousePosition;

                positionUpdated = true;

                _mouseButton0.Read(0);
                _mouseButton1.Read(1);
                _mouseButton2.Read(2);

                // Reset.
                _touchPressure  = DEFAULT_touchPressure;
                _touchAltitude  = DEFAULT_touchAltitude;
                _touchAzimuth   = DEFAULT_touchAzimuth;

                // Reading the mouse drops touch tracking, so touch resumes only once a touch
                // qualifies anew below.
                tracking    = false;
                tracking_id = -1;

            } else {

                if(Input.touchCount == 0) {

                    tracking    = false;
                    tracking_id = -1;

                } else if(!tracking) {

                    // Picks a touch to start tracking: the last Began touch in list order, or in
                    // Any mode the first Moved or Stationary touch before a Began one. Other modes
                    // start only on a Began touch, so a finger already resting on the screen is
                    // ignored.
                    bool found_moved = false;
                    bool found_fixed = false;

                    Touch touch_moved = new Touch(); // 移動しているタッチ
                    Touch touch_fixed = new Touch(); // 移動していないタッチ

                    for(int i = 0; i < Input.touchCount; ++ i) {
                        var t = Input.GetTouch(i);
                        switch(t.phase) {
                        case TouchPhase.Began:  // Begin
                            // May fit for toggle in mouse emulation.
                            found_fixed = true;
                            touch_fixed = t;
                            break;
                        case TouchPhase.Moved:  // Moving
                        case TouchPhase.Stationary:
                            if(!found_moved) {
                                found_moved = true;
                                touch_moved = t;
                            }
                            break;
                        }
                    }

                    if(trackingMode == TrackingMode.Any) {
                        tracking = (found_moved || found_fixed);
                        if(tracking) {
                            Touch tracking_info = found_moved ? touch_moved : touch_fixed;
                            tracking_id = tracking_info.fingerId;
                        }
                    } else {
                        tracking = found_fixed;
                        if(tracking) {
                            tracking_id = touch_fixed.fingerId;
                        }
                    }
                } else if(trackingMode == TrackingMode.Last) {
                    // Last mode only: a new Began touch takes over, subject to switchingCondition,
                    // and of several the last passing one wins. newTrackingFrame makes this frame
                    // release button 0 without moving the pointer, so the next frame gives a fresh
                    // down at the new finger.
                    if(switchingCondition != SwitchingCondition.NotWhileDrag || !drag_obj) {
                        for(int i = 0; i < Input.touchCount; ++ i) {
                            var t = Input.GetTouch(i);
                            if(t.phase == TouchPhase.Began) {
                                // May fit for toggle in mouse emulation.
                                if(switchingCondition != SwitchingCondition.OnCollider || Raycast(t.position)) {
                                    tracking    = true;
                                    tracking_id = t.fingerId;
                                    newTrackingFrame = true;
                                }
                            }
                        }
                    }
                }

                // Stylus touches carry pressure and angles, and others get the defaults. An Ended
                // or Canceled touch still moves the pointer once, then stops tracking so button 0
                // is released below.
                if(tracking && !newTrackingFrame) {
                    for(int i = 0; i < Input.touchCount; ++ i) {
                        var t = Input.GetTouch(i);
                        if(t.fingerId == tracking_id) {
                            _mousePosition = new Vector3(t.position.x, t.position.y, 0);
                            // Apply extension infos.
                            if(t.type == TouchType.Stylus) {
                                _touchPressure  = t.pressure;
                                _touchAltitude  = t.altitudeAngle;
                                _touchAzimuth   = t.azimuthAngle;
                            } else {
                                _touchPressure  = DEFAULT_touchPressure;
                                _touchAltitude  = DEFAULT_touchAltitude;
                                _touchAzimuth   = DEFAULT_touchAzimuth;
                            }
                            positionUpdated = true;
                            if(t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
                                tracking = false;
                                tracking_id = -1;
                                break;
                            }
                        }
                    }
                    // Press sets down only on the first held frame, so each contact yields one
                    // down event.
                    if(tracking) {
                        _mouseButton0.Press();
                    }
                } 

                // バーチャルマウスの各ボタンの状態更新
                if(!tracking || newTrackingFrame) {
                    // トラック外
                    _mouseButton0.Unpress();
                    // Reset.
                    _touchPressure  = DEFAULT_touchPressure;
                    _touchAltitude  = DEFAULT_touchAltitude;
                    _touchAzimuth   = DEFAULT_touchAzimuth;
                }

                // Touch drives only the left virtual button, so the other two are released on
                // every touch frame.
                _mouseButton1.Unpress();
                _mouseButton2.Unpress();
            }

            _prev_count_held_buttons = _count_held_buttons;
            _count_held_buttons = CountHeldButtons();

            // Markup button processing.

            // 移動ボタンの状態を更新
            moveX_prev = moveX;
            moveY_prev = moveY;

            moveX = AxisSign("Horizontal", true, AxisSign_Threshold);
            moveY = AxisSign("Vertical", true, AxisSign_Threshold);

            // Fires when the axis turns nonzero or flips sign, for example 0 to 1 or 1 to -1, but
            // not while it stays at 1. Holding relies on key repeat below.
            bool  pressX = moveX != 0 && moveX != moveX_prev;
            bool  pressY = moveY != 0 && moveY != moveY_prev;

            bool  pressA = (AnyKey != any_key_prev);
            any_key_prev = AnyKey;

            // 優先度の高い順番に並び替え
            menus.Sort( (menuA, menuB) => {
                            // Ascending Priority puts the highest priority last, where the loop
                            // below reads it.
                            return menuA.Priority.CompareTo(menuB.Priority);
                        } );

            // Destroyされていないメニューでもっとも優先度の高いものを採用
            InputMTMenu menu = null;

            // Destroyed menus fail Unity's null check and are popped off the end until a live one
            // is found. A destroyed menu below the top stays listed.
            while(menus.Count != 0) {
                menu = menus[menus.Count - 1];
                if(menu) {
                    break;
                }
                menus.RemoveAt(menus.Count - 1);
            }

            // AXIS の入力がゼロの時は前回の設定値を初期値に(ユーザー設定途中でも)戻す
            if(moveX == 0 && moveY == 0 && menu) {
                // With the axis idle, the wait resets to the initial delay. For example,
                // RepeatDelay 0.4 and RepeatTime 0.1 give 0.4 s before the first repeat, then 0.1
                // s per repeat, and never under 0.05 s.
                key_repeat_period = Mathf.Max(menu.RepeatDelay,
                                              Mathf.Max(menu.RepeatTime, min_navigation_delay));
            }

            if(menu) {
                if(last_menu != menu) {
                    // Also sent on the first frame a menu exists, since last_menu starts null.
                    menu.OnActivation();
                }

                // Real time keeps navigation timing running when Time.timeScale is zero.
                float now = Time.realtimeSinceStartup;

                if(pressX || pressY) {
                    // Prevent too fast key transition.
                    // It's problems with communicate between UI components.
                    if(now > last_navigation_time + min_navigation_delay) {
                        last_navigation_time = now;
                    } else {
                        pressX   = false;
                        pressY   = false;
                    }
                }

                // Key repeating.
                if((moveX != 0 || moveY != 0) && menu.RepeatTime > 0 && now > last_navigation_time + key_repeat_period) {
                    // A repeat acts as a fresh press on every held axis and switches the wait to
                    // RepeatTime. A RepeatTime of zero or less turns repeating off.
                    last_navigation_time = now;
                    key_repeat_period    = Mathf.Max(menu.RepeatTime, min_navigation_delay);
                    pressX = moveX != 0;
                    pressY = moveY != 0;
                }

                if(pressA || pressX || pressY) {

                    // Each selectable button recomputes its bounds into total_bounds, the extent
                    // used for the search and for wrapping. Non-selectable buttons are only tested
                    // for their own named buttons.
                    Bounds total_bounds = new Bounds();
                    bool bounds_init = false;
                    menu.Process(
                        delegate(InputMTButton btn) {
                            if(btn.Selectable) {
                                btn.UpdateBounds(ref total_bounds, ref bounds_init);
                            } else {
                                //ゲージ系ボタンを判定する
                                CheckButton(menu, btn);
                            }
                        });

                    // Needs at least one selectable button with renderers, and is skipped while an
                    // object is dragged.
                    if((pressX || pressY) && bounds_init && !drag_obj) {

                        // Fix marked selection.

                        // 選択情報が外部変更されているならそちらを採用
                        GameObject next_selected = MoveSelection(menu, total_bounds, pressX, pressY);

                        // Navigate messages go to the item being left. If a receiver changes
                        // menu.Selected, that choice is kept and next_selected is dropped.
                        GameObject old_selected = menu.Selected;

                        // Message
                        if(pressX) {
                            TrySendMessage(menu.Selected, "OnMouseNavigate" + (moveX < 0 ? "Left" : "Right") + "MT");
                        }
                        if(pressY) {
                            TrySendMessage(menu.Selected, "OnMouseNavigate" + (moveY < 0 ? "Down" : "Up") + "MT");
                        }

                        if(next_selected && menu.Selected == old_selected) {
                            menu.Selected = next_selected;
                        }

                        // With mouse emulation, the pointer jumps to the new selection's center,
                        // and ReactToSelection items are clicked as soon as they are reached.
                        if(menu.Selected && menu.EmulateMouse) {
                            var btn = menu.Selected.GetComponent<InputMTButton>();
                            var bounds = btn ? btn.bounds : InputMTButton.CalcBounds(menu.Selected);
                            MousePosFromBounds(bounds);

                            // Button routing
                            if(btn && btn.ReactToSelection) {
                                _mouseButton0.Press();
                                TrySendMessage(menu.Selected, "OnMouseDownMT");
                                TrySendMessage(menu.Selected, "OnMouseUpAsButtonMT");
                                TrySendMessage(menu.Selected, "OnMouseUpMT");
                            }
                        }
                    }

                    if(menu.Selected) {
                        var btn = menu.Selected.GetComponent<InputMTButton>();
                        if(btn) {
                            // The selection answers its own ButtonName and also the menu-wide
                            // ButtonName, unless its ReactToDefault is off.
                            CheckButton(menu, btn, menu.ButtonName); //新規にクリックできることを期待するボタン用の処理
                        }
                    }
                }
            }

            last_menu = menu;

            // 一番手前に表示されているオブジェクトにタッチ状態を伝える         
            GameObject hit_obj = menu ? menu.Selected : prev_hit_obj;

            // Without fresh pointer data, the hit stays the menu selection. Otherwise the raycast
            // result replaces it and is written back as the selection, so pointing and navigation
            // share one selection. The mousePosition getter's nested Refresh returns at once
            // through the frame guard.
            if(readMouse || positionUpdated) {
                hit_obj = Raycast(mousePosition);
            }

            if(menu) {
                menu.Selected = hit_obj;
            }

            // MouseEnter,Exit メッセージ処理
            if(prev_hit_obj != hit_obj) {
                TrySendMessage(prev_hit_obj, "OnMouseExitMT");
                TrySendMessage(hit_obj, "OnMouseEnterMT");

                // Highlight リスナにハイライトオブジェクトが移動したことを知らせる
                if(Messenger.eventTable.ContainsKey("OnHightlightChange")) {
                    // Broadcast only when a listener is registered under this event name.
                    Messenger.Broadcast("OnHightlightChange", prev_hit_obj, hit_obj);
                }
            } 

            if(hit_obj) { // マウスが現在なんらかの見えるオブジェクト上にある              
                TrySendMessage(hit_obj, "OnMouseOverMT");
                // A down counts only if no virtual button was held last frame, so adding a second
                // button mid-press starts no new drag.
                if(_GetMouseButtonDown()) {
                    drag_obj = hit_obj;
                    TrySendMessage(drag_obj, "OnMouseDownMT");
                }
            } else {
                hit_obj = null;
            }

            // The drag lasts until every button is released. The click message needs the release
            // over the same object and not on a finger-switch frame. Sliding off an item cancels
            // the click but still sends OnMouseUpMT.
            if(drag_obj) {
                // ドラッグ操作
                if(_GetMouseButtonUp() || !_GetMouseButton()) {
                    if(drag_obj == hit_obj && !newTrackingFrame) {
                        TrySendMessage(drag_obj, "OnMouseUpAsButtonMT");
                    }
                    TrySendMessage(drag_obj, "OnMouseUpMT");
                    drag_obj = null;
                } else {
                    TrySendMessage(drag_obj, "OnMouseDragMT");
                }
            } else {
                drag_obj = null;
            }

            prev_hit_obj = hit_obj;
        }

        /// <summary>
        /// Tests cameras front to back and returns the first object hit, using each camera's
        /// culling mask for both 3D and 2D physics. When both kinds hit, raycastPreference decides,
        /// and Collider3D keeps the 3D hit.
        /// </summary>
        static GameObject Raycast(Vector3 screen_pos) {

            foreach(var cam in IterCameras(screen_pos)) {

                Ray ray = cam.ScreenPointToRay(screen_pos);

                GameObject go3 = null;

                RaycastHit hit3;
                hit3 = new RaycastHit();
                if(Physics.Raycast(ray, out hit3, Mathf.Infinity, cam.cullingMask)) {
                    go3 = hit3.transform.gameObject;
                }

                RaycastHit2D hit2 = Physics2D.GetRayIntersection(ray, Mathf.Infinity, cam.cullingMask);
                if(hit2.transform) {
                    if(go3 == null) {
                        go3 = hit2.transform.gameObject;
                    } else if(raycastPreference == RaycastPreference.Closest) {
                        // どっちが手前かをみて適用
                        if(hit2.distance < hit3.distance) {
                            go3 = hit2.transform.gameObject;
                        }
                    } else {
                        if(raycastPreference == RaycastPreference.Collider2D) {
                            go3 = hit2.transform.gameObject;
                        }
                    }
                }

                if(go3) {
                    return go3;
                }
            }

            return null;
        }

        /// <summary>
        /// Yields active game cameras that draw to the screen and whose pixel rect holds the point,
        /// highest depth first. After a camera that clears with skybox or color is yielded, the
        /// cameras beneath it are skipped.
        /// </summary>
        static IEnumerable<Camera> IterCameras(Vector3 pos) {

            // スクリーン上判定をかける順序はdepth順
            List<Camera> sortedCams = null;
            Camera[] cams = Camera.allCameras;
            for(int nCam = 0; nCam < cams.Length; nCam ++) {
                var cam = cams[nCam];
                if(cam.cameraType != CameraType.Game) {
                    continue;
                }

                if(!cam.isActiveAndEnabled) {
                    continue;
                }

                if(cam.targetTexture != null) {
                    continue;
                }

                if(!cam.pixelRect.Contains(pos)) {
                    continue;
                }

                if(sortedCams == null) {
                    sortedCams = new List<Camera>();
                }
                sortedCams.Add(cam);
            }

            if(sortedCams == null) {
                yield break;
            }

            sortedCams.Sort( (cam0, cam1) => {
                                  return -cam0.depth.CompareTo(cam1.depth);
                              } );

            for(int nCam = 0; nCam < sortedCams.Count; nCam ++) {
                var cam = sortedCams[nCam];
                yield return cam;

                // Ignore following camera when this camera clears background.
                switch(cam.clearFlags) {
                case CameraClearFlags.Skybox:
                case CameraClearFlags.Color:
                    // The loop increment turns int.MaxValue - 1 into int.MaxValue, which ends the
                    // loop without overflow.
                    nCam = int.MaxValue - 1;
                    break;
                }
            }
        }

        /// <summary>
        /// Missing or destroyed objects are skipped, and the receiver method is optional.
        /// </summary>
        static void TrySendMessage(GameObject obj, string msg) {
            if(!obj) {
                return;
            }
            obj.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
        }
        
        /// <summary>
        /// Runs this frame's Refresh before registering, so a menu added now is first processed on
        /// a later frame. A menu already listed is not added twice.
        /// </summary>
        static public void AddMenu(InputMTMenu menu) {
            InputMT.Instance.Update();
            if(!menus.Contains(menu)) {
                menus.Add(menu);
            }
        }
        
        static public void RemoveMenu(InputMTMenu menu) {
            menus.Remove(menu);
        }
        
        // ********************************************************
        // Mark menu functions.

        // UIの特定のボタンのメッセージは　OnMouseDownMT と OnMouseUpMT に変更する必要がある
        // Virtual mouse buttons.
        struct ButtonState {
            /// <summary>
            /// held is the current state, while down and up mark only the frame it changed.
            /// </summary>
            public bool held;
            public bool down;
            public bool up;

            public void Read(int button) {
                held = Input.GetMouseButton(button);
                down = Input.GetMouseButtonDown(button);
                up   = Input.GetMouseButtonUp(button);
            }

            /// <summary>
            /// Press after Unpress gives down for one frame, and a repeated Press keeps held with
            /// down false.
            /// </summary>
            public void Press() {
                up   = false;
                down = !held;
                held = true;
            }

            /// <summary>
            /// up is true only on the first released frame.
            /// </summary>
            public void Unpress() {
                up   = held;
                down = false;
                held = false;
            }
        }

        static ButtonState _mouseButton0;
        static ButtonState _mouseButton1;
        static ButtonState _mouseButton2;

        /// <summary>
        /// Sends Down on press, and UpAsButton then Up on release, for either the menu default
        /// btnName or the button's own name. With EmulateMouse, the pointer moves to the button and
        /// button 0 follows, so the drag logic sees the same press.
        /// </summary>
        static void CheckButton(InputMTMenu menu, InputMTButton btn, string btnName = null) {
            if(!btn.ReactToDefault) {
                btnName = null;
            }

            if(_BtnDown(btnName) || _BtnDown(btn.ButtonName)) {
                TrySendMessage(btn.gameObject, "OnMouseDownMT");
                // Emulate mouse
                if(menu.EmulateMouse) {
                    MousePosFromBounds(btn.bounds);
                    _mouseButton0.Press();
                }
            }
            if(_BtnUp(btnName) || _BtnUp(btn.ButtonName)) {
                TrySendMessage(btn.gameObject, "OnMouseUpAsButtonMT");
                TrySendMessage(btn.gameObject, "OnMouseUpMT");
                // Emulate mouse
                if(menu.EmulateMouse) {
                    MousePosFromBounds(btn.bounds);
                    _mouseButton0.Unpress();
                }
            }
        }

        /// <summary>
        /// Four axis names map to axis-sign edges; for example, Horizontal:Left is down when moveX
        /// becomes -1 from 0 or 1. Any other non-empty name is a Unity input button.
        /// </summary>
        static bool _BtnDown(string btnName) {
            if(btnName == "Horizontal:Left") {
                return (moveX < 0) && (moveX_prev >= 0);
            } else if(btnName == "Horizontal:Right") {
                return (moveX > 0) && (moveX_prev <= 0);
            } else if(btnName == "Vertical:Up") {
                return (moveY > 0) && (moveY_prev <= 0);
            } else if(btnName == "Vertical:Down") {
                return (moveY < 0) && (moveY_prev >= 0);
            }
            return string.IsNullOrEmpty(btnName) ? false : Input.GetButtonDown(btnName);
        }
        
        /// <summary>
        /// Mirror of _BtnDown: Horizontal:Left is up when moveX leaves -1 for 0 or 1.
        /// </summary>
        static bool _BtnUp(string btnName) {
            if(btnName == "Horizontal:Left") {
                return (moveX >= 0) && (moveX_prev < 0);
            } else if(btnName == "Horizontal:Right") {
                return (moveX <= 0) && (moveX_prev > 0);
            } else if(btnName == "Vertical:Up") {
                return (moveY <= 0) && (moveY_prev > 0);
            } else if(btnName == "Vertical:Down") {
                return (moveY >= 0) && (moveY_prev < 0);
            }
            return string.IsNullOrEmpty(btnName) ? false : Input.GetButtonUp(btnName);
        }
        
        /// <summary>
        /// For example, with the 0.1 threshold a value of 0.05 gives 0 and -0.7 gives -1. Raw
        /// reading skips Unity's smoothing.
        /// </summary>
        static int AxisSign(string axis, bool raw = true, float threshold = AxisSign_Threshold) {
            float axis_value = raw ? Input.GetAxisRaw(axis):Input.GetAxis(axis);
            return Mathf.Abs(axis_value) < threshold ? 0 : (int) Mathf.Sign(axis_value);
        }

        static private bool AnyKey { get { return Input.anyKey; } }

        /// <summary>
        /// The screen-space bounds center keeps camera depth in z, so z is cleared to match mouse
        /// coordinates.
        /// </summary>
        static void MousePosFromBounds(Bounds bounds) {
            _mousePosition = bounds.center;
            _mousePosition.z = 0;
        }
        
        /// <summary>
        /// Returns the object to select next, or null. With no selection, FistItem is returned at
        /// once, unless FirstImplicit makes it the selection and the search continues from it. An
        /// explicit transition on the selected button wins next. Otherwise every selectable,
        /// connected button ahead within AngleLimit degrees is scored, and the lowest cost wins.
        /// </summary>
        static GameObject MoveSelection(InputMTMenu menu, Bounds total_bounds, bool pressX, bool pressY) {
            if(!menu.Selected && menu.FistItem) {
                if(menu.FirstImplicit) {
                    menu.Selected = menu.FistItem;
                } else {
                    return menu.FistItem;
                }
            }
            
            // Bounds total_bounds
            Bounds sel_bounds = new Bounds(total_bounds.center, Vector3.zero);
            InputMTButton sel_btn = null;
            
            // With no selection, the search starts from the center of all selectable items.
            if(menu.Selected) {
                sel_btn = menu.Selected.GetComponent<InputMTButton>();
                sel_bounds = sel_btn ? sel_btn.bounds
                    : InputMTButton.CalcBounds(menu.Selected);
            }
            
            // 次に飛ぶ品目が指定されていればその品目を返す
            if(sel_btn) {
                // x & -1 keeps x and x & 0 is 0, so only axes pressed this frame pick a
                // transition. For example, a held moveX=1 with only Y pressed passes (0, moveY).
                var next = sel_btn.GetTransition(moveX&(pressX?-1:0), moveY&(pressY?-1:0));
                if(next && next.activeInHierarchy) {
                    return next;
                }
            }
            
            Vector3 p0 = sel_bounds.center;
            
            // With looping, each candidate is also tried shifted one total width or height either
            // way, so moving past an edge reaches the far side.
            int flipX = menu.LoopX ? 1 : 0;
            int flipY = menu.LoopY ? 1 : 0;
            
            // Diagonal input is normalized; for example, (1,1) becomes about (0.707, 0.707).
            Vector2 direction = new Vector2(moveX, moveY).normalized;
            
            float best_cost = float.PositiveInfinity;
            InputMTButton best_btn = null;
            
            menu.Process(
                delegate(InputMTButton btn) {
                    if(!btn.Selectable) {
                        return;
                    }
                    
                    if(!btn.bounds_initialized) {
                        return;
                    }
                    
                    // Same object - ignore.
                    if(menu.Selected == btn.gameObject) {
                        return;
                    }
                    
                    // Connection info.
                    if(!btn.CanConnect(menu.Selected, pressX, pressY)) {
                        return;
                    }
                    // Connections are checked both ways: the candidate must accept the selection,
                    // and the selection must accept the candidate.
                    if(sel_btn && !sel_btn.CanConnect(btn.gameObject, pressX, pressY)) {
                        return;
                    }
                    
                    for(int flip_y = -flipY; flip_y <= flipY; ++ flip_y) {
                        for(int flip_x = -flipX; flip_x <= flipX; ++ flip_x) {
                            Vector3 bounds_center = btn.bounds.center;
                            bounds_center.x += total_bounds.size.x * flip_x;
                            bounds_center.y += total_bounds.size.y * flip_y;
                            
                            // The cast drops z, so depth does not affect the choice.
                            Vector2 diff = (Vector2) (bounds_center - p0);
                            
                            float axis_dot = Vector2.Dot(diff, direction);
                            
                            // Backward item.
                            if(axis_dot <= 0) {
                                continue;
                            }
                            
                            // Calc (Angle, Distance).
                            float axis_ortho = (diff - direction * axis_dot).magnitude;
                            // For example, direction (1,0) and diff (3,4) give axis_dot 3,
                            // axis_ortho 4 and an angle of about 53.1 degrees.
                            float angle = Mathf.Atan2(axis_ortho, axis_dot) * Mathf.Rad2Deg;
                            
                            // Out of angle limit.
                            if(angle > menu.AngleLimit) {
                                continue;
                            }
                            
                            // The sideways offset is counted twice, favouring items in line. The
                            // example above costs 5 + 4 = 9.
                            float cost = diff.magnitude + axis_ortho;
                            if(cost < best_cost) {
                                best_cost = cost;
                                best_btn = btn;
                            }
                        }
                    }
                });
            return best_btn ? best_btn.gameObject : null;
        }
        
        /// <summary>
        /// Each getter runs this frame's Refresh if it has not run yet, so values are current
        /// whatever the script order.
        /// </summary>
        static public Vector3 mousePosition {
            get {
                InputMT.Instance.Update();
                return _mousePosition;
            }
        }

        static public float touchPressure {
            get {
                InputMT.Instance.Update();
                return _touchPressure;
            }
        }

        static public float touchAltitude {
            get {
                InputMT.Instance.Update();
                return _touchAltitude;
            }
        }

        static public float touchAzimuth {
            get {
                InputMT.Instance.Update();
                return _touchAzimuth;
            }
        }

        /// <summary>
        /// Returns false for indices other than 0 to 2.
        /// </summary>
        static public bool GetMouseButton(int button) {
            InputMT.Instance.Update();
            switch(button) {
            case 0:
                return _mouseButton0.held;
            case 1:
                return _mouseButton1.held;
            case 2:
                return _mouseButton2.held;
            default:
                return false;
            }
        }

        static public bool _GetMouseButton() {
            return _mouseButton0.held || _mouseButton1.held || _mouseButton2.held;
        }

        static public bool GetMouseButton() {
            InputMT.Instance.Update();
            return _GetMouseButton();
        }

        static public bool GetMouseButtonDown(int button) {
            InputMT.Instance.Update();
            switch(button) {
            case 0:
                return _mouseButton0.down;
            case 1:
                return _mouseButton1.down;
            case 2:
                return _mouseButton2.down;
            default:
                return false;
            }
        }

        /// <summary>
        /// True only if no button was held last frame and one went down now.
        /// </summary>
        static public bool _GetMouseButtonDown() {
            if(_prev_count_held_buttons != 0) {
                return false;
            }
            return _mouseButton0.down || _mouseButton1.down || _mouseButton2.down;
        }

        static public bool GetMouseButtonDown() {
            InputMT.Instance.Update();
            return _GetMouseButtonDown();
        }

        static public bool GetMouseButtonUp(int button) {
            InputMT.Instance.Update();
            switch(button) {
            case 0:
                return _mouseButton0.up;
            case 1:
                return _mouseButton1.up;
            case 2:
                return _mouseButton2.up;
            default:
                return false;
            }
        }

        /// <summary>
        /// True only once every button is released, so releasing one of two held buttons does not
        /// count.
        /// </summary>
        static public bool _GetMouseButtonUp() {
            if(CountHeldButtons() != 0) {
                return false;
            }
            return _mouseButton0.up || _mouseButton1.up || _mouseButton2.up;
        }

        static public bool GetMouseButtonUp() {
            InputMT.Instance.Update();
            return _GetMouseButtonUp();
        }
    }
}
