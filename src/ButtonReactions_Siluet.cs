/*
 * A drag-and-drop matching mini game. Draggable pieces are laid out on a board, the player drags
 * each one onto the spot it held in the scene, and when every piece is placed a celebration plays
 * and the scene returns to the content selector. On its first frame the component locks all button
 * groups, subscribes to the messenger events and calls StartGame, which records each piece's
 * starting position and scale, sizes the board for the screen orientation and has
 * MoveToStartPositions slide pieces into board slots while extra pieces wait in ObjectsPool. Each
 * drag release goes to StartCheckingPosition, which either snaps the piece to its target and lets
 * AddNewObject close the gap and refill from the pool, or slides the piece back. ReturnBack tears
 * down particles and effects, then either shows the rating window or requests the content selector
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EnumLibrary;
using EngineObjects;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Derives from ButtonReactions and overrides StartReturnBack; the game's behaviour is in this
/// class.
/// </summary>
public class ButtonReactions_Siluet : ButtonReactions
{
    #region Global variables

    /// <summary>
    /// Set once the first Update has subscribed the listeners and started the game; it gates that
    /// one-time setup and keeps InterfaceReactions inert before it.
    /// </summary>
    private bool bListenerAdded;
    /// <summary>
    /// Group of the last clicked or released piece; Escape handling checks whether this group is
    /// locked, and ShowCharacter and StartCheckingPosition lock and unlock it.
    /// </summary>
    private ButtonGroupType BtnGrpType;
    /// <summary>
    /// OrigScale is the scale StartCheckingPosition restores on a missed drop; ShowCharacter fills
    /// these fields when a piece is clicked.
    /// </summary>
    private Vector3 OrigPos;
    private Vector3 OrigScale;
    private Vector3 NewPos;
    /// <summary>
    /// Seconds for the slide when AddNewObject shifts pieces to neighbouring slots or brings a
    /// pooled piece onto the board.
    /// </summary>
    private float Interval_MovingOnDesc = 0.5f;
    private float HidingInterval = 0.3f;
    /// <summary>
    /// Pieces beyond the board capacity, in group order; AddNewObject takes the first one whenever
    /// a placed piece frees a slot.
    /// </summary>
    private List<ButtonObjParams> ObjectsPool = new List<ButtonObjParams>();
    private int MaxNumOfObjectsOnBottomDesc = 8;
    private ButtonObjParams LocalBtnObj;
    /// <summary>
    /// Number of board slots, kept as a float because it divides the board length; the horizontal
    /// layout sets it to the full piece count, so nothing is pooled, and the vertical layout uses
    /// MaxNumOfObjectsOnRightDesc.
    /// </summary>
    private float NumOfObjectsOnDesc;
    /// <summary>
    /// FixedObjectsCntr counts pieces snapped into place, and the game closes when it reaches the
    /// group size; TotalNumOfObjects is set only by the horizontal layout.
    /// </summary>
    private int FixedObjectsCntr, TotalNumOfObjects;
    /// <summary>
    /// Slot occupants indexed by slot; AddNewObject shifts entries left and clears the entries it
    /// vacates.
    /// </summary>
    private ButtonObjParams[] ObjectsOnDesc;
    /// <summary>
    /// World position for each index of ObjectsOnDesc, paired index by index.
    /// </summary>
    private Vector3[] ObjectsPositions;
    /// <summary>
    /// Largest XY distance in world units between a released piece and its recorded target that
    /// still counts as a match; a drop 150 units away snaps, and one 200 units away slides back.
    /// </summary>
    private float MinDistToFinalPos = 180f;
    /// <summary>
    /// The object named Settings and its starting position; the vertical layout moves it beside the
    /// board, and OnDestroy and ReturnBack put it back.
    /// </summary>
    private Vector3 OrigMusicPos;
    private GameObject MusicBtn;
    /// <summary>
    /// Keyed by piece name, these hold the local scale and world position captured before layout;
    /// Positions are the drop targets and Scales the size a clicked piece returns to.
    /// Dictionary.Add throws on a repeated name, so piece names must be distinct.
    /// </summary>
    private Dictionary<string, Vector3> Scales, Positions;
    /// <summary>
    /// Slot count for the vertical layout along the right screen edge.
    /// </summary>
    private int MaxNumOfObjectsOnRightDesc = 3;
    /// <summary>
    /// Becomes true 2.5 s after setup; Escape is ignored until then.
    /// </summary>
    private bool _unlockEsc;
    /// <summary>
    /// Celebration objects built by AsyncCreateParticles; a list stays null if teardown starts
    /// before it is created.
    /// </summary>
    private List<GameObject> _baloons, _balls, _confetti;
    /// <summary>
    /// Set by DestroyParticles so that a still-running AsyncCreateParticles creates nothing more.
    /// </summary>
    private bool _isDestroyParticles;

    #endregion

    #region Unity methods

    /// <summary>
    /// Static, so it keeps counting across game instances during a run; PlayFinalSound cycles it 0,
    /// 1, 2 to rotate balloons, confetti and balls.
    /// </summary>
    private static int showCntr = 0;

    /// <summary>
    /// The first frame performs setup; later frames only watch for Escape.
    /// </summary>
    void Update()
    {
        if (!bListenerAdded)
        {
            // Groups stay locked while the pieces slide in; LateUnlock releases them one second
            // later.
            ButtonsGroup.LockAllGroups();

            StartCoroutine(AsyncCreateParticles());

            Messenger.AddListener<ButtonObjParams>("ButtonClicked", ReactionsProcessor);
            Messenger.AddListener<ButtonObjParams>("DraggedObjReleased", CheckPosition);
            Messenger.AddListener("GoToPreviousLevel", InterfaceReactions);
            Messenger.AddListener("Rate_App_Close", StartReturnBack);
            // Setting the flag here makes InterfaceReactions active from now on and stops this
            // branch from running again.
            bListenerAdded = true;

            StartGame();

            StartCoroutine(LateUnlock());

            StartCoroutine(UnlockEsc());
        }

        else if (_unlockEsc && Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is ignored while all groups are locked or a UI view is open, so it cannot cut
            // into the layout, the closing sequence or an open view.
            if (ButtonsGroup.bAllLocked || AppState.instance.isShowUIView)
            {
                return;
            }
            // Also ignored while the group of the last touched piece is locked, which covers the
            // 0.3 s move and snap animations.
            if (ButtonsGroup.GroupsList.ContainsKey(BtnGrpType) && ButtonsGroup.GroupsList[BtnGrpType].bLocked)
            {
                return;
            }

            // Consumes the key event and resets input so this press is not read again this frame,
            // then flags the Escape for ButtonReactions_Menu_Start before leaving.
            if (Event.current != null)
            {
                Event.current.Use();
            }
            Input.ResetInputAxes();
            ButtonReactions_Menu_Start.isEscPressed = true;

            InterfaceReactions();
        }
    }

    /// <summary>
    /// The one-second wait outlasts the 0.5 s slide that MoveToStartPositions starts.
    /// </summary>
    IEnumerator LateUnlock()
    {
        yield return new WaitForSeconds(1.0f);
        ButtonsGroup.UnlockAllGroups();
    }

    /// <summary>
    /// Serves both Escape and the GoToPreviousLevel event: it locks every group and starts
    /// ReturnBack, but only after setup has run.
    /// </summary>
    private void InterfaceReactions()
    {
        if (bListenerAdded)
        {
            ButtonsGroup.LockAllGroups();
            StartCoroutine(ReturnBack());
        }
    }

    /// <summary>
    /// Each listener is removed only while the event table still holds its name; ButtonClicked may
    /// already be gone because ReturnBack removes it. The Settings button is also moved back to its
    /// original position.
    /// </summary>
    void OnDestroy()
    {
        if (Messenger.eventTable.ContainsKey("ButtonClicked"))
        {
            Messenger.RemoveListener<ButtonObjParams>("ButtonClicked", ReactionsProcessor);
        }
        if (Messenger.eventTable.ContainsKey("DraggedObjReleased"))
        {
            Messenger.RemoveListener<ButtonObjParams>("DraggedObjReleased", CheckPosition);
        }
        if (Messenger.eventTable.ContainsKey("GoToPreviousLevel"))
        {
            Messenger.RemoveListener("GoToPreviousLevel", InterfaceReactions);
        }
        if (Messenger.eventTable.ContainsKey("Rate_App_Close"))
        {
            Messenger.RemoveListener("Rate_App_Close", StartReturnBack);
        }
        if (MusicBtn != null)
        {
            MusicBtn.transform.position = OrigMusicPos;
        }
    }

    #endregion

    #region Game functions

    /// <summary>
    /// Requires a Draggable group and otherwise only logs an error. Both branches stretch one board
    /// for the screen orientation and hide the other, place every piece at a start point off the
    /// board, scale it to fit the board's thickness, hide its children other than the _copy one,
    /// then give MoveToStartPositions the first slot position and the slot spacing.
    /// </summary>
    private void StartGame()
    {
        if (ButtonsGroup.GroupsList.ContainsKey(ButtonGroupType.Draggable))
        {
            Vector3 PosOnDesc, OrigScreenRight, MaxObjSize;
            // Pieces sit 25 units lower in z than the board.
            float dZ = 25.0f;

            // Default slot count and arrays; the horizontal branch replaces all three with the
            // full piece count.
            NumOfObjectsOnDesc = MaxNumOfObjectsOnRightDesc;
            ObjectsOnDesc = new ButtonObjParams[(int)NumOfObjectsOnDesc];
            ObjectsPositions = new Vector3[(int)NumOfObjectsOnDesc];
            // Must run before any piece is moved, because the positions captured here become the
            // drop targets.
            CollectObjectScales();
            // When there is no Settings object, OrigMusicPos falls back to the position stored by
            // the start menu.
            MusicBtn = GameObject.Find("Settings");
            if (MusicBtn != null)
            {
                OrigMusicPos = MusicBtn.transform.position;
            }
            else
            {
                OrigMusicPos = ButtonReactions_Menu_Start.musicBtnPos;
            }

            // Horizontal screens use DOSKA1 as a strip across the screen that holds every piece at
            // once; DOSKA2 is deactivated.
            if (DeviceObj.DeviceScreen == Devices.HorisontalScreen)
            {
                NumOfObjectsOnDesc = ButtonsGroup.GroupsList[ButtonGroupType.Draggable].ButtonsInGroup.Count;
                OrigScreenRight = new Vector3(DeviceObj.WorldScreenRect.xMax, 0.0f, 0.0f);

                GameObject Descript = GameObject.Find("DOSKA2");
                Descript.SetActive(false);
                Descript = GameObject.Find("DOSKA1");
                Vector3 ObjScale = Descript.transform.localScale;
                MeshFilter meshFilter = Descript.GetComponent<MeshFilter>();
                // Sets the board's x scale from the ratio of world screen width to mesh width,
                // divided by the current lossy x scale; a 1000-unit screen, a 10-unit mesh and a
                // lossy scale of 1 give 100.
                float tmpScale = DeviceObj.WorldScreenRect.width / meshFilter.sharedMesh.bounds.size.x / Descript.transform.lossyScale.x;
                ObjScale.x = tmpScale;
                Descript.transform.localScale = ObjScale;

                // Pieces are fitted to 80% of the board's rendered height.
                float ObjHeight = Descript.GetComponent<Renderer>().bounds.size.y * 0.8f;
                float ZPosOnDesc, xPosOnDesc;
                ZPosOnDesc = Descript.transform.position.z - dZ;
                float displace = 10.0f;
                // The start point is at 1.2 times the screen's right edge x, at the board's y
                // before the lift below, so pieces slide in from the side.
                xPosOnDesc = OrigScreenRight.x*1.2f;
                float yPosOnDesc = Descript.transform.position.y;

                // Lifts the board by 10 units; the pieces' start y was read before this lift.
                PosOnDesc = Descript.transform.position;
                PosOnDesc.y += displace;
                Descript.transform.position = PosOnDesc;
                PosOnDesc = new Vector3(xPosOnDesc, yPosOnDesc, ZPosOnDesc);

                ButtonsGroup BtnGrp = ButtonsGroup.GroupsList[ButtonGroupType.Draggable];
                TotalNumOfObjects = BtnGrp.ButtonsInGroup.Count;
                ObjectsOnDesc = new ButtonObjParams[(int)NumOfObjectsOnDesc];
                ObjectsPositions = new Vector3[(int)NumOfObjectsOnDesc];
                // The board width is split evenly into slots, and Shift is a little under half a
                // step: a width of 1200 with 6 pieces gives Step 200 and Shift about 90.9.
                float DescWidth = Descript.GetComponent<Renderer>().bounds.size.x;
                float Step = DescWidth / NumOfObjectsOnDesc;
                float Shift = Step / 2.2f;
                Vector3 FirstObjPosition = PosOnDesc;
                // Slot offsets are measured from the board's left edge.
                FirstObjPosition.x = Descript.GetComponent<Renderer>().bounds.min.x;

                foreach (ButtonObjParams btnObj in BtnGrp.ButtonsInGroup)
                {
                    GameObject go = btnObj.gObj;
                    go.transform.position = PosOnDesc;

                    MeshFilter mF = go.GetComponent<MeshFilter>();
                    Bounds Bnd = mF.sharedMesh.bounds;
                    MaxObjSize = Bnd.size;
                    float MaxSize = Mathf.Max(MaxObjSize.x, MaxObjSize.y);
                    // The piece's larger mesh side is scaled to 97% of ObjHeight; ObjHeight 160
                    // and a mesh 200 units tall give a scale of 0.776.
                    float ItemScale = 0.97f*ObjHeight / MaxSize;


                    // A piece named DOLPHIN is drawn 25% larger than this fit.
                    if(go.name == "DOLPHIN")
                    {
						ItemScale *= 1.25F;
                    }

                    go.transform.localScale = new Vector3(ItemScale, ItemScale, 1);
                    // Children without _copy in their name start fully transparent; the _copy
                    // child, which StartCheckingPosition treats as the shadow, is moved to local z
                    // 5.
                    foreach (Transform tr in go.transform)
                    {
                        if (!tr.name.ToLower().Contains("_copy"))
                        {
                            AlphaObj.SetAlpha(tr.gameObject, 0.0f);
                        }
                        else
                        {
                            Vector3 pos = tr.localPosition;
                            pos.z = 5;
                            tr.localPosition = pos;
                        }
                    }
                }
                StartCoroutine(MoveToStartPositions(true, FirstObjPosition, Shift, Step));

            }
            else
            {
                GameObject ButtonsParent = GameObject.Find("MainSceneObject");

                // World point of the screen's top-right corner; its y places the start point above
                // the screen.
                OrigScreenRight = EngineObjects.CameraObj.camera.ScreenToWorldPoint(new Vector3(Screen.width,Screen.height, 0));

                // Vertical screens use DOSKA2 as a column on the right, stretched to 1.005 times
                // the screen height, with three slots and the remaining pieces pooled.
                GameObject Descript = GameObject.Find("DOSKA1");
                Descript.SetActive(false);
                Descript = GameObject.Find("DOSKA2");
                Vector3 ObjScale = Descript.transform.localScale;
                ObjScale.x = 1;
                ObjScale.y = 1.005f * EngineObjects.DeviceObj.WorldScreenRect.height / Descript.GetComponent<Renderer>().bounds.size.y;
                Descript.transform.localScale = ObjScale;

                //shift objects
                PosOnDesc = Descript.transform.position;
                // Moves the board so that its right edge meets the screen's right edge.
                PosOnDesc.x = DeviceObj.WorldScreenRect.xMax - Descript.GetComponent<Renderer>().bounds.size.x/2;
                Descript.transform.position = PosOnDesc;


                //Settings button
                //reducing DOSKA
                PosOnDesc = OrigMusicPos;
                // The Settings button moves left from its original spot by the board width less 3%
                // of the screen width.
                PosOnDesc.x -= ((Descript.GetComponent<Renderer>().bounds.size.x) - DeviceObj.WorldScreenRect.width * 0.03f);
                if (MusicBtn != null) MusicBtn.transform.position = PosOnDesc;

                // In this branch pieces fit 80% of the board's width, with no 97% factor.
                float ObjHeight = Descript.GetComponent<Renderer>().bounds.size.x * 0.8f;
                float ZPosOnDesc, xPosOnDesc;
                ZPosOnDesc = Descript.transform.position.z - dZ;
                // The start point is 5% of the board width right of the board centre, at 2.4 times
                // the top edge's y.
                xPosOnDesc = Descript.transform.position.x + Descript.GetComponent<Renderer>().bounds.size.x * 0.05f;
                float yPosOnDesc = OrigScreenRight.y*2.4f;

                PosOnDesc = new Vector3(xPosOnDesc, yPosOnDesc, ZPosOnDesc);
                NumOfObjectsOnDesc = MaxNumOfObjectsOnRightDesc;
                ButtonsGroup BtnGrp = ButtonsGroup.GroupsList[ButtonGroupType.Draggable];

                // The board height less 20 units is split into three slots: a height of 620 gives
                // Step 200 and Shift 100.
                float DescHeight = (Descript.GetComponent<Renderer>().bounds.size.y-20);
                float Step = DescHeight / NumOfObjectsOnDesc;
                float Shift = Step / 2.0f;
                Vector3 FirstObjPosition = PosOnDesc;
                FirstObjPosition.y = Descript.GetComponent<Renderer>().bounds.min.y;

                foreach (ButtonObjParams btnObj in BtnGrp.ButtonsInGroup)
                {
                    GameObject go = btnObj.gObj;
                    go.transform.position = PosOnDesc;
                    Texture tTex = go.GetComponent<Renderer>().sharedMaterial.mainTexture;

                    MeshFilter mF = go.GetComponent<MeshFilter>();
                    Bounds Bnd = mF.sharedMesh.bounds;
                    MaxObjSize = Bnd.size;
                    float MaxSize = Mathf.Max(MaxObjSize.x, MaxObjSize.y);
                    float ItemScale = ObjHeight / MaxSize;
                    go.transform.localScale = new Vector3(ItemScale, ItemScale, 1);

                    foreach (Transform tr in go.transform)
                    {
                        if (!tr.name.ToLower().Contains("_copy"))
                        {
                            AlphaObj.SetAlpha(tr.gameObject, 0.0f);
                        }
                        else
                        {
                            Vector3 pos = tr.localPosition;
                            pos.z = 5;
                            tr.localPosition = pos;
                        }
                    }
                }
                StartCoroutine(MoveToStartPositions(false, FirstObjPosition, Shift, Step));
            }
        }
        else
        {
            Debug.LogError("SILUET game: Buttons are not initialized!\n" + "Did you set buttons as DRAGGABLE?");
        }
    }

    /// <summary>
    /// Besides recording scales and target positions, this moves every _copy child to local z 5
    /// before the layout changes anything.
    /// </summary>
    private void CollectObjectScales()
    {
        Scales = new Dictionary<string, Vector3>();
        Positions = new Dictionary<string, Vector3>();
        ButtonsGroup BtnGrp = ButtonsGroup.GroupsList[ButtonGroupType.Draggable];
        foreach (ButtonObjParams btnObj in BtnGrp.ButtonsInGroup)
        {
            Scales.Add(btnObj.gObj.name, btnObj.gObj.transform.localScale);
            Positions.Add(btnObj.gObj.name, btnObj.gObj.transform.position);
            foreach (Transform tr in btnObj.gObj.transform)
            {
                if (tr.name.ToLower().Contains("_copy"))
                {
                    Vector3 pos = tr.localPosition;
                    pos.z = 5;
                    tr.localPosition = pos;
                }
            }
        }
    }

    /// <summary>
    /// Depth-first search, starting with Parent itself, for the first object whose name split on
    /// underscores has at least two parts and whose first part equals name, ignoring case. A name
    /// with no underscore never matches, so "Cat_copy" matches "cat" but "Cat" does not; the result
    /// is null when nothing matches.
    /// </summary>
    private GameObject GetObjectByPartialName(Transform Parent, string name)
    {
        GameObject ReqChild = null;

        string[] PartialNames = (Parent.gameObject).name.Trim().Split("_".ToCharArray());
        if (PartialNames.Length > 1)
        {
            string CompareName = PartialNames[0];
            if (CompareName.ToLower() == name.ToLower())
            {
                ReqChild = Parent.gameObject;
            }
        }
        if (ReqChild == null)
        {
            foreach (Transform tr in Parent)
            {
                ReqChild = GetObjectByPartialName(tr, name);
                if (ReqChild != null)
                {
                    break;
                }
            }
        }
        return ReqChild;
    }

    /// <summary>
    /// Finishes in a single frame and only starts the slides. The first NumOfObjectsOnDesc pieces
    /// move to their slots in 0.5 s and later pieces go to ObjectsPool; each placed piece's OrigPos
    /// becomes its slot, so a missed drop returns it there.
    /// </summary>
    IEnumerator MoveToStartPositions(bool bHorisontalMove, Vector3 PosOnDesc, float Shift, float Step)
    {
        int iObj = 0;
        GameObject go;
        ButtonsGroup BtnGrp = ButtonsGroup.GroupsList[ButtonGroupType.Draggable];
        

        float coef = 1.3f;

        GeneralGameObject wgo;

        float dT = 0.5f;

        foreach(ButtonObjParams btnObj in BtnGrp.ButtonsInGroup)
        {
            if (iObj >= NumOfObjectsOnDesc)
            {
                ObjectsPool.Add(btnObj);
            }
            else
            {
                go = btnObj.gObj;

                wgo = GeneralGameObject.GeneralObjectsList[go];

                if (bHorisontalMove)
                {
                    Vector3 tmpPos = PosOnDesc;
                    // Slot x is (i + 0.5) × Step − Shift from the board's left edge, odd slots are
                    // raised by Shift, and the whole row is lowered by 120. With Step 200 and
                    // Shift 90.9, slot 0 is at x +9.1 and slot 1 at x +209.1 and y −29.1.
                    tmpPos.x += (iObj + 1.0f / 2.0f) * Step - Shift;
                    tmpPos.y += (iObj % 2) * Shift;

                    tmpPos.y -= 120;


                    MovingObj.CreateMovingObject(go, tmpPos, false, true, dT);
                    wgo.OrigPos = tmpPos;
                }
                else
                {
                    Vector3 tmpPos = PosOnDesc;
                    // Slot y grows by index from the board's bottom, odd slots move right by
                    // Shift, and z keeps the piece's current depth; with Step 200 and Shift 100
                    // the slots sit at y +0, +200 and +400.
                    tmpPos.x += (iObj % 2) * Shift;
                    tmpPos.y += ((iObj + 1.0f / 2.0f) * Step - Shift);
                    tmpPos.z = go.transform.position.z;

                    MovingObj.CreateMovingObject(go, tmpPos, false, true, dT);
                    wgo.OrigPos = tmpPos;
                }

                Transform tr;
                tr = btnObj.gObj.transform.GetChild(0); //Correction for "Game complete" button
                // The first child's x and y scales become half the reciprocal of their current
                // values, so 2 becomes 0.25, its z scale becomes 0, and it moves to local z 10.
                tr.localScale = new Vector3(1 / tr.localScale.x / 2, 1 / tr.localScale.y / 2, 0);
                tr.localPosition = new Vector3(0, 0, 10);

                //correction
                Vector3 pos = go.GetComponent<BoxCollider>().size;
                pos.x *= coef;
                pos.y *= coef;
                go.GetComponent<BoxCollider>().size = pos;
                //correction
                foreach(Transform trs in go.transform)
               {
					pos = trs.localScale;
					pos.x *= coef;
					pos.y *= coef;
					trs.localScale = pos;
               }
            }
            iObj++;
        }

        // Both arrays are rebuilt over the whole group, so pooled pieces get entries too, with
        // positions read from their current OrigPos.
        ObjectsOnDesc = BtnGrp.ButtonsInGroup.ToArray();
        ObjectsPositions = (from BtnObjParam in BtnGrp.ButtonsInGroup
                            let GObj = BtnObjParam.gObj
                            let wGObj = GeneralGameObject.GeneralObjectsList[GObj]
                            select wGObj.OrigPos).ToArray();

        // Unlocks the Draggable group at once, while the global lock from setup is still released
        // by LateUnlock.
        StartCoroutine(WaitForUnlockButtons(0, ButtonGroupType.Draggable));
        yield break;
    }


    /// <summary>
    /// Unlocks one group after the given delay, which is measured in scaled time.
    /// </summary>
    IEnumerator WaitForUnlockButtons(float WaitInterval, ButtonGroupType GroupType)
    {
        yield return new WaitForSeconds(WaitInterval);
        ButtonsGroup.UnlockAll(GroupType);
    }


    /// <summary>
    /// Acts only while the pool holds pieces. It finds the placed piece, moves every later entry
    /// one index left, updating OrigPos and sliding it, then puts the first pooled piece at the
    /// last slot index and removes it from the pool. With three slots and pieces A, B, C on board
    /// and D pooled, placing A moves B and C to slots 0 and 1, and D arrives in slot 2.
    /// </summary>
    IEnumerator AddNewObject(ButtonObjParams ObjectToDelete)
    {
        if (ObjectsPool.Count > 0)
        {
            int iObj = 0;
            while (iObj < ObjectsOnDesc.Length)
            {
                if (ObjectsOnDesc[iObj] == ObjectToDelete)
                {
                    int NextObj = iObj + 1;
                    while (NextObj < ObjectsOnDesc.Length)
                    {
                        ButtonObjParams wBtn = ObjectsOnDesc[NextObj];
                        // Each entry is cleared before it is moved, so a null or unregistered
                        // piece leaves an empty entry behind.
                        ObjectsOnDesc[NextObj] = null;
                        if (wBtn != null && GeneralGameObject.GeneralObjectsList.ContainsKey(wBtn.gObj))
                        {
                            GeneralGameObject.GeneralObjectsList[wBtn.gObj].OrigPos = ObjectsPositions[NextObj - 1];
                            ObjectsOnDesc[NextObj - 1] = wBtn;
                            MovingObj.CreateMovingObject(wBtn.gObj, ObjectsPositions[NextObj - 1], false, true, Interval_MovingOnDesc);
                        }
                        NextObj++;
                    }
                    if (ObjectsPool.Count > 0)
                    {
                        ButtonObjParams btnObj = ObjectsPool.First();
                        ObjectsOnDesc[(int)NumOfObjectsOnDesc - 1] = btnObj;
                        GeneralGameObject.GeneralObjectsList[btnObj.gObj].OrigPos = ObjectsPositions[(int)NumOfObjectsOnDesc - 1];
                        MovingObj.CreateMovingObject(btnObj.gObj, ObjectsPositions[(int)NumOfObjectsOnDesc - 1], false, true, Interval_MovingOnDesc);

                        int idx = ObjectsPool.IndexOf(btnObj);
                        ObjectsPool.RemoveAt(idx);
                    }
                }
                iObj++;
            }
        }
        yield break;
    }

    /// <summary>
    /// Handler for DraggedObjReleased; the check runs as a coroutine because it can wait before
    /// revealing extra parts.
    /// </summary>
    void CheckPosition(ButtonObjParams btnObj)
    {
        StartCoroutine(StartCheckingPosition(btnObj));
    }


    /// <summary>
    /// Does nothing while everything is locked or the piece is missing. Otherwise it takes the
    /// piece out of the z stack, stops its current move and compares its XY distance from the
    /// recorded target with MinDistToFinalPos.
    /// </summary>
    IEnumerator StartCheckingPosition(ButtonObjParams btnObj)
    {
        if (ButtonsGroup.bAllLocked)
        {
            yield break;
        }

        if (btnObj == null)
        {
            yield break;
        }

        GameObject gObj = btnObj.gObj;

        if (gObj == null)
        {
            yield break;
        }

        // The indexer throws if the piece is not registered in GeneralObjectsList.
        GeneralGameObject GGO = GeneralGameObject.GeneralObjectsList[gObj];

        zStackManager.RemoveFrom_zStack(GGO);

        MovingObj.Stop(GGO.mObj);

        Vector3 FinalPose = Positions[gObj.name];
        Vector3 diff = gObj.transform.position - Positions[gObj.name];
        float MovingInterval = 0.3f;

        BtnGrpType = btnObj.ButtonGroupType;
        // Locks the piece's group for the 0.3 s animation; WaitForUnlockButtons releases it 0.1 s
        // after the animation ends.
        ButtonsGroup.LockAll(BtnGrpType);

        bool bShowStars = false;
        bool bShowAdditionalParts = false;
        GameObject Shadow = null;
        float WaitingInterval = 0;

        // A match starts the slot refill, snaps the piece onto its target in 0.3 s, fades the
        // _copy child out and counts the piece as placed.
        if (new Vector2(diff.x, diff.y).magnitude <= MinDistToFinalPos)
        {

            StartCoroutine(AddNewObject(btnObj));
            MovingObj.CreateMovingObject(gObj, FinalPose, false, true, MovingInterval, true);

            Shadow = EngineUtils.GetChild(gObj.transform, gObj.name + "_copy");

			// A piece with more than one child reveals its other children once the snap has
			// finished.
			if(gObj.transform.childCount > 1)
			{
				bShowAdditionalParts = true;
				WaitingInterval = MovingInterval;
			}

            AlphaObj.CreateAlphaObj(Shadow, 0.0f, true, MovingInterval);

            FixedObjectsCntr++;
            bShowStars = true;

            // The last piece locks every group, skips the single-piece stars and starts CloseGame.
            if (FixedObjectsCntr >= btnObj.BtnGroup.ButtonsInGroup.Count)
            {
                ButtonsGroup.LockAllGroups();
                bShowStars = false;
                StartCoroutine(CloseGame(btnObj, MovingInterval + 0.2f));
            }
        }
        else
        {
            // A miss stops any scaling, plays the slide sound, scales the piece back to OrigScale
            // and slides it back to its slot in 0.3 s.
            ScalingObj.Stop(GGO.sObj);
            SoundObject.PlaySound("Service/Slide");

            ScalingObj.CreateScalingObj(gObj, OrigScale, true, MovingInterval);

            MovingObj.CreateMovingObject(gObj, GGO.OrigPos, false, true, MovingInterval);
        }

        // Runs for both a match and a miss.
        StartCoroutine(WaitForUnlockButtons(MovingInterval + 0.1f, BtnGrpType));

        if (bShowStars)
        {
            SoundObject.PlaySound("Service/PlaceFixed");
            StartCoroutine(ShowStars(gObj, MovingInterval));
        }

        // WaitingInterval is 0 unless extra parts are to be revealed, in which case it waits out
        // the 0.3 s snap.
        yield return new WaitForSeconds(WaitingInterval);
        
        if(bShowAdditionalParts)
        {
			int n = gObj.transform.childCount;
			int iChild = 0;
			while(iChild < n)
			{
				GameObject Child = gObj.transform.GetChild(iChild).gameObject;
				// Every child other than the _copy child fades in to full opacity over one second.
				if(Child != Shadow)
				{
					AlphaObj.CreateAlphaObj(Child, 1.0f, false, 1.0f, true, true);
				}
				iChild++;
			}
        }
        yield break;
    }

    /// <summary>
    /// Sends a small star effect through the messenger once the snap has had time to finish.
    /// </summary>
    IEnumerator ShowStars(GameObject gObj, float MovingInterval)
    {
        yield return new WaitForSeconds(MovingInterval);
        Messenger.Broadcast<GameObject, EffectsObj.EffectType, EffectsObj.StarSize>("ShowEffect", gObj, EffectsObj.EffectType.Stars, EffectsObj.StarSize.Small);
    }

    /// <summary>
    /// Stars burst on every piece, then after one second the celebration starts, and ReturnBack
    /// begins 0.3 s after its clip ends; a 2 s clip gives 3.3 s in all, and no clip gives 1.3 s.
    /// </summary>
    IEnumerator CloseGame(ButtonObjParams btnObj, float Interval)
    {
        ButtonsGroup.LockAllGroups();
        //show stars
        foreach (ButtonObjParams childBtn in btnObj.BtnGroup.ButtonsInGroup)
        {
            Messenger.Broadcast<GameObject, EffectsObj.EffectType, EffectsObj.StarSize>("ShowEffect", childBtn.gObj, EffectsObj.EffectType.Stars, EffectsObj.StarSize.Small);
        }
        yield return new WaitForSeconds(1);
        float MusicLength = PlayFinalSound();
        yield return new WaitForSeconds(MusicLength + 0.3f);
        StartCoroutine(ReturnBack());
    }

    /// <summary>
    /// Handler for ButtonClicked: each click on a piece starts ShowCharacter.
    /// </summary>
    void ReactionsProcessor(ButtonObjParams btnObj)
    {
        StartCoroutine(ShowCharacter(btnObj));
    }

    IEnumerator UnlockEsc()
    {
        yield return new WaitForSeconds(2.5f);
        _unlockEsc = true;
    }

    /// <summary>
    /// Locks input, removes particles and saved effects, waits until no rating window is present,
    /// starts a right-moving scene mover, restores the Settings button, then either shows the
    /// rating window or requests the content selector, and finally logs a MiniGame analytics event.
    /// </summary>
    IEnumerator ReturnBack()
    {
        ButtonsGroup.LockAllGroups();

        yield return new WaitForSeconds(0.35f);

        // This also stops AsyncCreateParticles if it has not finished.
        DestroyParticles();

        yield return new WaitForSeconds(0.1f);

        // удалить все сохранённые эффекты наград
        if (EngineScript.Effects != null && EngineScript.Effects.Count > 0)
        {
            foreach (var wEffect in EngineScript.Effects)
            {
                Destroy(wEffect);
            }
            EngineScript.Effects.Clear();
        }

        // WaitWhile checks every frame until no object named RateThisApp(Clone) can be found.
        yield return new WaitWhile(() => GameObject.Find("RateThisApp(Clone)") != null);

        GameObject SceneMover = SceneMoverObj.CreateSceneMoverObj(SceneMoverObj.MovingDirection.Right);
        SceneMoverObj SMO = SceneMover.GetComponent<SceneMoverObj>();
        yield return null;

        // Activate is called one frame after the mover is created.
        SMO.Activate();

        // Only the click listener is removed here, so further clicks no longer start
        // ShowCharacter; the other listeners stay until OnDestroy.
        Messenger.RemoveListener<ButtonObjParams>("ButtonClicked", ReactionsProcessor);
        EngineScript.SceneDescriptor.GameType = ScreenType.ContentSelector;
        EngineScript.levelsChangeDirection = false;

        if (MusicBtn != null)
        {
            MusicBtn.transform.position = OrigMusicPos;
        }

        ButtonReactions_Menu_Start.ResetMusicButton();

        // The rating window comes up when firstStart is positive or the counter equals either run
        // threshold; otherwise the counter advances and the content selector is requested
        // directly.
        if (EngineScript.firstStart > 0 || EngineScript.runRateThisApp == EngineScript.counterRateThisApp || EngineScript.runRateThisAppless == EngineScript.counterRateThisApp)
        {
            // The scene mover is pushed to local z −200 and the rating window to local z −10.
            GameObject.Find("SceneMover").transform.localPosition = new Vector3(GameObject.Find("SceneMover").transform.localPosition.x, GameObject.Find("SceneMover").transform.localPosition.y, -200f);
            EngineScript.RateThisAppBack(this);
            Vector3 positionRate = new Vector3(0, 0, -10);
            if (GameObject.Find("RateThisApp(Clone)") != null)
                GameObject.Find("RateThisApp(Clone)").transform.localPosition = positionRate;
        }
        else
        {
            EngineScript.counterRateThisApp++;
            Messenger.Broadcast<string, bool>("SetNewScene", "Select_Content", false);
        }
		string eventType = "MiniGame";
		Dictionary<string, object> eventArguments = new Dictionary<string, object> ();
		eventArguments.Add("fullName", EngineScript.SceneDescriptor.fullGameName);
		eventArguments.Add("timeSinceStartup", Time.realtimeSinceStartup);
		// timeSinceGame is the real time elapsed since the scene descriptor's recorded game start.
		eventArguments.Add("timeSinceGame", Time.realtimeSinceStartup - EngineScript.SceneDescriptor.timeSinceStartGame);
		Analytics.CustomEvent (eventType, eventArguments);
    }

    /// <summary>
    /// Handler for Rate_App_Close: it only requests the content selector scene and does none of the
    /// cleanup that ReturnBack performs.
    /// </summary>
    public override void StartReturnBack()
    {
        Messenger.Broadcast<string, bool>("SetNewScene", "Select_Content", false);
    }

    /// <summary>
    /// Only pieces recorded in Scales respond. It locks the group, reads the group type from
    /// ButtonObj.ClickedButton rather than from the argument, scales the piece back to its
    /// pre-layout scale in 0.3 s and starts a 0.3 s move to ShiftedPos, built per orientation to
    /// stay on screen.
    /// </summary>
    IEnumerator ShowCharacter(ButtonObjParams btnObj)
    {
        BtnGrpType = ButtonObj.ClickedButton.ButtonGroupType;
        LocalBtnObj = btnObj;
        float TransormTime = 0.3f;

        Vector3 ScaleOfOrigObj = Vector3.zero;
        if (Scales.ContainsKey((btnObj.gObj).name))
        {
            ScaleOfOrigObj = Scales[(btnObj.gObj).name];
        }
        else
        {
            yield break;
        }

        ButtonsGroup.LockAll(BtnGrpType);

        OrigPos = btnObj.gObj.transform.position;
        OrigScale = btnObj.gObj.transform.localScale;

        NewPos = OrigPos;
        OrigScale = btnObj.gObj.transform.localScale;

        ScalingObj.CreateScalingObj(btnObj.gObj, ScaleOfOrigObj, true, TransormTime);

        OrigPos = btnObj.gObj.transform.position;
        Vector3 ShiftedPos;
        // z is one heap step past the z stack minimum in both orientations.
        ShiftedPos.z = zStackManager.Min_zHeap + zStackManager.Heap_zStep;
        if (DeviceObj.DeviceScreen == Devices.HorisontalScreen)
        {
            ShiftedPos.x = OrigPos.x;
            ShiftedPos.y = btnObj.gObj.GetComponent<Renderer>().bounds.extents.y + 20;
            float xShift = btnObj.gObj.GetComponent<Renderer>().bounds.extents.x;
            // y is half the piece's height plus 20, and x is half its width, made negative when a
            // point two half-widths further right would land within 10 pixels of the right screen
            // edge or beyond it.
            if (Camera.main.WorldToScreenPoint(new Vector3(ShiftedPos.x + 2.0f * xShift, ShiftedPos.y, ShiftedPos.z)).x <= Screen.width - 10)
            {
                ShiftedPos.x = xShift;
            }
            else
            {
                ShiftedPos.x = -xShift;
            }
            MovingObj.CreateMovingObject(btnObj.gObj, ShiftedPos, true, true, TransormTime);
        }
        else
        {
            ShiftedPos.y = OrigPos.y;
            ShiftedPos.x = -btnObj.gObj.GetComponent<Renderer>().bounds.extents.x - 10;
            float yShift = btnObj.gObj.GetComponent<Renderer>().bounds.extents.y;
            // x is minus half the width less 10, and y is half the height, or minus a quarter of
            // the height when a point one full height higher would come within 10 pixels of the
            // top edge.
            if (Camera.main.WorldToScreenPoint(new Vector3(ShiftedPos.x, ShiftedPos.y + 2.0f * yShift, ShiftedPos.z)).y <= Screen.height - 10)
            {
                ShiftedPos.y = yShift;
            }
            else
            {
                ShiftedPos.y = -yShift / 2.0f;
            }
            MovingObj.CreateMovingObject(btnObj.gObj, ShiftedPos, true, true, TransormTime);
        }


        yield break;
    }

    #endregion

    /// <summary>
    /// After 2.1 s, builds the three celebration sets under MainSceneObject, one set per frame, and
    /// checks the stop flag before each step so that a teardown during the wait leaves the
    /// remaining lists null.
    /// </summary>
    private IEnumerator AsyncCreateParticles()
    {
        yield return new WaitForSeconds(2.1f);

        if (_isDestroyParticles)
        {
            yield break;
        }

        GameObject mainGO = GameObject.Find("MainSceneObject");

        _balls = ServiceFunctions.CreateParticles(ParticliesKind.Balls, mainGO);

        yield return null;
        if (_isDestroyParticles)
        {
            yield break;
        }

        _baloons = ServiceFunctions.CreateParticles(ParticliesKind.Baloons, mainGO);

        yield return null;
        if (_isDestroyParticles)
        {
            yield break;
        }

        _confetti = ServiceFunctions.CreateParticles(ParticliesKind.Confetti, mainGO);
    }

    /// <summary>
    /// Sets the stop flag, then destroys whatever sets exist; lists that are still null are
    /// skipped.
    /// </summary>
    private void DestroyParticles()
    {
        _isDestroyParticles = true;

        if (_balls != null)
        {
            for (var i = 0; i < _balls.Count; i++)
            {
                Destroy(_balls[i]);
            }
        }
        if (_baloons != null)
        {
            for (var i = 0; i < _baloons.Count; i++)
            {
                Destroy(_baloons[i]);
            }
        }
        if (_confetti != null)
        {
            for (var i = 0; i < _confetti.Count; i++)
            {
                Destroy(_confetti[i]);
            }
        }
    }

    /// <summary>
    /// Requires _confetti to be non-null. Each piece drops from just above the top edge to below
    /// the bottom in 1–1.5 s, starting at a random x inside the screen moved left by about 13.3% of
    /// the screen width, and pieces start 10–50 ms apart.
    /// </summary>
    private IEnumerator ShowConfetti()
    {
        float ObjectsZ = Camera.main.transform.position.z + 20;
        float x_shift = -DeviceObj.WorldScreenRect.width * 0.4f;

        SoundObject.PlaySound("win_confetti");

        for (int i = 0; i < _confetti.Count; i++)
        {
            GameObject gObj = _confetti[i];
            // Scale is a random value between 0.7 and 1.
            gObj.transform.localScale = Vector3.one * UnityEngine.Random.Range(1, 0.7f);
            float Amplitude = UnityEngine.Random.Range(15f, 30f);
            gObj.transform.position = new Vector3(x_shift/3 + UnityEngine.Random.Range(
                                                    DeviceObj.WorldScreenRect.xMin + gObj.GetComponent<Renderer>().bounds.extents.x,  
                                                    DeviceObj.WorldScreenRect.xMax - gObj.GetComponent<Renderer>().bounds.extents.x),
                                                    DeviceObj.WorldScreenRect.yMax + gObj.GetComponent<Renderer>().bounds.extents.y + 20, 
                                                  ObjectsZ);
            float xFinalShift = UnityEngine.Random.Range(-1.0f*x_shift, -3.5f*x_shift);

            Vector3 pos = new Vector3(gObj.transform.position.x, DeviceObj.WorldScreenRect.yMin - gObj.GetComponent<Renderer>().bounds.extents.y - 100, ObjectsZ);
            float Interval = UnityEngine.Random.Range(1.0f, 1.5f);
            MovingObj.CreateMovingObject(gObj, pos, false, true, Interval);

            float nCycles = UnityEngine.Random.Range(1.5f, 3.0f);
            float Decrement = UnityEngine.Random.Range(0.5f, 1.5f);
            // Adds a position bounce and then a rotation bounce with a larger 45–60 amplitude;
            // both share the cycle count, duration and decrement.
            BouncingObj bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval, Decrement, Vector3.zero, 1, BouncingObj.BounceParam.Position);
            Amplitude = UnityEngine.Random.Range(45f, 60f);
            bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval, Decrement, Vector3.zero, 1, BouncingObj.BounceParam.Rotation);

            float delay = UnityEngine.Random.Range(0.01f, 0.05f);
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// Same pattern as ShowConfetti, but balls rise from below the bottom edge to above the top
    /// with 0.5–1.5 bounce cycles.
    /// </summary>
    private IEnumerator ShowBalls()
    {
        float ObjectsZ = Camera.main.transform.position.z + 20;
        float x_shift = -DeviceObj.WorldScreenRect.width * 0.4f;

        SoundObject.PlaySound("win_bubbles");

        for (int i = 0; i < _balls.Count; i++)
        {
            GameObject gObj = _balls[i];
            gObj.transform.localScale = Vector3.one * UnityEngine.Random.Range(1, 0.7f);
            gObj.transform.position = new Vector3(x_shift / 3 + UnityEngine.Random.Range(
                                                    DeviceObj.WorldScreenRect.xMin + gObj.GetComponent<Renderer>().bounds.extents.x, 
                                                    DeviceObj.WorldScreenRect.xMax - gObj.GetComponent<Renderer>().bounds.extents.x),
                                                   DeviceObj.WorldScreenRect.yMin - gObj.GetComponent<Renderer>().bounds.extents.y - 20,
                                                    ObjectsZ);
            float xFinalShift = UnityEngine.Random.Range(-1.0f * x_shift, -3.5f * x_shift);

            Vector3 pos = new Vector3(gObj.transform.position.x, DeviceObj.WorldScreenRect.yMax + gObj.GetComponent<Renderer>().bounds.extents.y + 20, ObjectsZ);
            float Interval = UnityEngine.Random.Range(1.0f, 1.5f);
            MovingObj.CreateMovingObject(gObj, pos, false, true, Interval);

            float nCycles = UnityEngine.Random.Range(0.5f, 1.5f);
            float Amplitude = UnityEngine.Random.Range(15f, 30f);
            float Decrement = UnityEngine.Random.Range(0.5f, 1.5f);
            BouncingObj bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval, Decrement, Vector3.zero, 1, BouncingObj.BounceParam.Position);
            Amplitude = UnityEngine.Random.Range(45f, 60f);
            bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval, Decrement, Vector3.zero, 1, BouncingObj.BounceParam.Rotation);

            float delay = UnityEngine.Random.Range(0.01f, 0.05f);
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// Balloons start below the screen, shifted left by 40% of the screen width, and rise to 350
    /// units above the top while drifting 0.4–1.4 screen widths right. They use scale 1–2 and a
    /// position bounce only, which ends 0.15 s before the move, and start 50–150 ms apart.
    /// </summary>
    private IEnumerator ShowBaloons()
    {
        float ObjectsZ = Camera.main.transform.position.z + 20;
        float x_shift = -DeviceObj.WorldScreenRect.width * 0.4f;

        SoundObject.PlaySound("win_balloon");

        for (int i = 0; i < _baloons.Count; i++)
        {
            GameObject gObj = _baloons[i];
            gObj.transform.localScale = Vector3.one * UnityEngine.Random.Range(1, 2f);
            float Amplitude = UnityEngine.Random.Range(15f, 30f);
            gObj.transform.position = new Vector3(x_shift + UnityEngine.Random.Range(
                                                       DeviceObj.WorldScreenRect.xMin + gObj.GetComponent<Renderer>().bounds.extents.x,
                                                       DeviceObj.WorldScreenRect.xMax - gObj.GetComponent<Renderer>().bounds.extents.x),
                                                  DeviceObj.WorldScreenRect.yMin - gObj.GetComponent<Renderer>().bounds.extents.y - 20,
                                                      ObjectsZ);
            float xFinalShift = UnityEngine.Random.Range(-1.0f * x_shift, -3.5f * x_shift);

            Vector3 pos = new Vector3(gObj.transform.position.x + xFinalShift, DeviceObj.WorldScreenRect.yMax + gObj.GetComponent<Renderer>().bounds.extents.y + 350, ObjectsZ);
            float Interval = UnityEngine.Random.Range(1.0f, 1.5f);
            MovingObj.CreateMovingObject(gObj, pos, false, true, Interval);

            float nCycles = UnityEngine.Random.Range(1.5f, 3.0f);
            float Decrement = UnityEngine.Random.Range(0.5f, 1.5f);
            BouncingObj bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval - 0.15f, Decrement, Vector3.zero, 1, BouncingObj.BounceParam.Position);

            float delay = UnityEngine.Random.Range(0.05f, 0.15f);
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// Chooses the celebration by showCntr, starts it, advances the counter modulo 3 and returns
    /// the clip length for CloseGame's wait, or 0 when no clip is returned. In the third game of a
    /// run showCntr is 2, so balls play and the counter resets to 0.
    /// </summary>
    private float PlayFinalSound()
    {
        AudioClip clip = null;
        float MusicLength = 0;
        switch (showCntr)
        {
            case 0:
                clip = SoundObject.PlaySound("win_balloon", 0.5f);
                StartCoroutine(ShowBaloons());
                break;
            case 1:
                clip = SoundObject.PlaySound("win_confetti", 0.5f);
                StartCoroutine(ShowConfetti());
                break;
            case 2:
                clip = SoundObject.PlaySound("win_bubbles", 0.5f);
                StartCoroutine(ShowBalls());
                break;
        }

        showCntr++;
        if (showCntr >= 3)
        {
            showCntr = 0;
        }
        if (clip != null)
        {
            MusicLength = clip.length;
        }
        return MusicLength;
    }
}
