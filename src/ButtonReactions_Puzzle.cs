/*
 * Runs a picture-puzzle scene. The first frame subscribes to messenger events. A click on a
 * picture enlarges it over a white screen, cuts it into pieces through
 * ButtonReactions_Puzzle_Distributed and scatters them. Each dragged piece is checked when it is
 * released: it either snaps to its final position or slides back. When the count of snapped pieces
 * reaches the piece count, the picture is restored and a celebration may play. Back, Escape and
 * the rate-app close event all go through InterfaceReactions, which either closes an open puzzle
 * or leaves for the content selector through ReturnBack. Timed coroutines lock all button groups
 * while they run, and a set of bool flags shared between them tracks the puzzle's stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using SceneScripts;
using EngineObjects;

public class ButtonReactions_Puzzle : ButtonReactions
{
    // Script specific parameter
    private float MovingInterval = 0.5f;
    private Texture ScreenTex;
    private ButtonGroupType BtnGrpType;
    /// <summary>
    /// OrigPos and OrigScale hold the clicked picture's transform before enlargement. NewPos is
    /// OrigPos with z moved to the puzzle layer, the spot the picture animates back to before
    /// OrigPos is restored exactly.
    /// </summary>
    private Vector3 OrigPos, OrigScale, NewPos;
    /// <summary>
    /// Backdrop created in ShowCharacter behind the enlarged picture; CreatePuzzle turns its object
    /// into a locked button and HideCharacter deletes it.
    /// </summary>
    private AlphaObj WhiteScreen;
    private ButtonObjParams LocalBtnObj;
    private AudioClip aClip;
    /// <summary>
    /// When set, it is stopped and released at the end of HideCharacter.
    /// </summary>
    private SoundObject.SoundInfo SndInfo;
    private GameObject Background;
    /// <summary>
    /// Number of pieces that must be snapped to finish; CreatePuzzle overwrites this default with
    /// the number of pieces actually created.
    /// </summary>
    private int NumOfPuzzles = 4;
    private List<ButtonObj> PuzzlePieces;
    /// <summary>
    /// Snapped pieces so far, reset by ShowCharacter and compared with NumOfPuzzles in
    /// PositionCheck.
    /// </summary>
    private int FixedPuzzlesCntr;
    private GameObject[] PuzzleSheets;
    /// <summary>
    /// Largest distance in the XY plane, in world units, between a dropped piece and its final
    /// position that still counts as a correct placement.
    /// </summary>
    public float MinDistToFinalPos = 80f;
    private SoundObject.SoundInfo PlayedSoundInfo;
    private bool listenerAdded = false;
    /// <summary>
    /// Blocks further picture clicks once a puzzle is opening; it is cleared again at the end of
    /// HideCharacter.
    /// </summary>
    private bool bPuzzleStarted = false;
    private bool bPuzzleCreated = false;
    /// <summary>
    /// True from CreatePuzzle until HideCharacter; it decides whether back closes the puzzle or
    /// leaves the scene.
    /// </summary>
    private bool bPuzzleActive = false;
    private bool bPuzzleFinished = false;
    /// <summary>
    /// Set when back should leave the scene; HideCharacter then runs ReturnBack instead of
    /// unlocking the groups, and skips the final celebration.
    /// </summary>
    private bool bReturnBack = false;
    /// <summary>
    /// Becomes true 2.5 seconds after start; until then Escape is ignored.
    /// </summary>
    private bool _unlockEsc;
    /// <summary>
    /// Set when the clicked picture has no layout; back then goes straight to ReturnBack because
    /// there is no puzzle to hide.
    /// </summary>
    private bool bPuzzleInfoCorrupted = false;
    private ButtonReactions_Puzzle_Distributed PuzzleCreator;
    private List<GameObject> _baloons;
    private List<GameObject> _balls;
    private List<GameObject> _confetti;
    /// <summary>
    /// Set by DestroyParticles so AsyncCreateParticles stops creating particle sets for a scene
    /// that is being left.
    /// </summary>
    private bool _isDestroyParticles;
    /// <summary>
    /// Picks the celebration in PlayFinalSound, cycling through 0, 1 and 2.
    /// </summary>
    private int showCntr;
    #region base logic
    private void ReactionsProcessor(ButtonObjParams btnObj)
    {
        // Only the first click starts a puzzle, and every group is locked at once so no other
        // button reacts while it opens.
        if (!bPuzzleStarted)
        {
            bPuzzleStarted = true;

            ButtonsGroup.LockAllGroups();

            StartCoroutine(ShowCharacter(btnObj));
        }
    }
    private void CheckPosition(ButtonObjParams btnObj)
    {
        // Drops are ignored while a transition holds every group locked, and when the button or
        // its object is missing.
        if (ButtonsGroup.bAllLocked) return;
        if (null == btnObj) return;
        
        GameObject localGO = btnObj.gObj;
        if (null == localGO) return;
        
        StartCoroutine(PositionCheck(btnObj));
    }
    private void InterfaceReactions()
    {
        // When the rate-app prompt is due (first start, or the counter equals either run
        // threshold) and no puzzle is open, control passes to RateThisAppBack and the back press
        // ends here.
        if (EngineScript.firstStart > 0 || EngineScript.runRateThisApp == EngineScript.counterRateThisApp || EngineScript.runRateThisAppless == EngineScript.counterRateThisApp)
        {
            if (!bPuzzleActive)
            {
                EngineScript.RateThisAppBack(this);
                return;
            }
        }

        // Before the first Update nothing is subscribed yet, so back is ignored.
        if (!listenerAdded) return;

        ButtonsGroup.LockAllGroups();

        // With no open puzzle, back means leaving the scene, and each such press raises the
        // counter tested above.
        if (!bPuzzleActive)
        {
            bReturnBack = true;
            Debug.Log(EngineScript.counterRateThisApp);

            EngineScript.counterRateThisApp++;
        }

        // HideCharacter also covers the no-puzzle case: with LocalBtnObj null it goes straight to
        // ReturnBack or unlocks the groups. When the layout was missing, only the leave path
        // applies.
        if (!bPuzzleInfoCorrupted)
        {
            StartCoroutine(HideCharacter());
        }
        else
        {
            if (bReturnBack) StartCoroutine(ReturnBack(0.3f));
        }
    }
	/// <summary>
	/// Back request from outside the messenger events. It branches like InterfaceReactions but has
	/// no rate-app check or counter, and it does nothing while a transition already holds every
	/// group locked.
	/// </summary>
	public override void StartReturnBack()
	{
		if (!listenerAdded) return;

		if (ButtonsGroup.bAllLocked) return;
		ButtonsGroup.LockAllGroups();
		
		if (!bPuzzleActive)
		{
			bReturnBack = true;
		}

		if (!bPuzzleInfoCorrupted)
		{
			StartCoroutine(HideCharacter());
		}
		else
		{
			if (bReturnBack) StartCoroutine(ReturnBack(0.3f));
		}
	}

    private IEnumerator UnlockEsc()
    {
        yield return new WaitForSeconds(2.5f);
        _unlockEsc = true;
    }

    /// <summary>
    /// Leaves the scene. It clears particles and effects, fades the played sound to zero over
    /// MuteLength and waits for any rate-app dialog to close. Then it slides the scene to the right
    /// and asks for the Select_Content scene.
    /// </summary>
    private IEnumerator ReturnBack(float MuteLength)
    {
        ButtonsGroup.LockAllGroups();
        yield return new WaitForSeconds(0.35f);
        DestroyParticles();

        float TimeCntr = 0, OrigVol = 0;

        // Remove active effects
        if (null != EngineScript.Effects && EngineScript.Effects.Count > 0)
        {
            foreach (GameObject GOb in EngineScript.Effects)
            {
                Destroy(GOb);
            }
            EngineScript.Effects.Clear();
        }

        if (null != PlayedSoundInfo && null != PlayedSoundInfo.source)
        {
            OrigVol = PlayedSoundInfo.source.volume;
            while (TimeCntr <= MuteLength)
            {
                TimeCntr += Time.deltaTime;
                // Linear fade: with MuteLength 0.3 and 0.15 s elapsed, the volume is half of
                // OrigVol. The loop exits once the elapsed time passes MuteLength, and the volume
                // is then pinned to 0.
                PlayedSoundInfo.source.volume = OrigVol * (1 - TimeCntr / MuteLength);
                yield return null;
            }
            PlayedSoundInfo.source.volume = 0;
        }

        // The scene change waits for as long as a rate-app dialog clone exists.
        yield return new WaitWhile(() => GameObject.Find("RateThisApp(Clone)") != null);

        {
            SceneMoverObj ScrMv;
            GameObject ScrMvGm = SceneMoverObj.CreateSceneMoverObj(SceneMoverObj.MovingDirection.Right);
            ScrMv = ScrMvGm.GetComponent<SceneMoverObj>();
            // The mover is activated only after another MuteLength has passed.
            yield return new WaitForSeconds(MuteLength);

            ScrMv.Activate();
            // Only ButtonClicked is unsubscribed here; OnDestroy removes the remaining
            // subscriptions.
            Messenger.RemoveListener<ButtonObjParams>("ButtonClicked", ReactionsProcessor);

            // Order to crossfade with levels
            EngineScript.SceneDescriptor.GameType = EnumLibrary.ScreenType.ContentSelector;
            // These two values set how the selector scene is entered after the broadcast below.
            EngineScript.levelsChangeDirection = false;

            ButtonReactions_Menu_Start.ResetMusicButton(string.Empty);
            Messenger.Broadcast<string, bool>("SetNewScene", "Select_Content", false);

            // Reports the session with the total time since startup and the time since this game
            // began.
            Analytics.CustomEvent("MiniGame", new Dictionary<string, object>
            {
              { "fullName", EngineScript.SceneDescriptor.fullGameName },
              { "timeSinceStartup", Time.realtimeSinceStartup },
              { "timeSinceGame", Time.realtimeSinceStartup - EngineScript.SceneDescriptor.timeSinceStartGame }
            });
        }
    }
    #endregion

    #region custom methods
    private void Update()
    {
        // The first frame performs setup once. Groups stay locked until StartGame unlocks them one
        // second later.
        if (!listenerAdded)
        {
            ButtonsGroup.LockAllGroups();

            // Start script specific actions
            Messenger.AddListener<ButtonObjParams>("ButtonClicked", ReactionsProcessor);
            Messenger.AddListener<ButtonObjParams>("DraggedObjReleased", CheckPosition);
            Messenger.AddListener("GoToPreviousLevel", InterfaceReactions);
            Messenger.AddListener("Rate_App_Close", InterfaceReactions);
            listenerAdded = true;

            ScreenTex = Resources.Load("Scenes/All_Images/bg_pink") as Texture;

            // On each play button, children whose names contain _copy (case-insensitive) are
            // hidden.
            foreach (var localBtnObj in ButtonsGroup.GroupsList[ButtonGroupType.PlayButton].ButtonsInGroup)
            {
                foreach (Transform child in localBtnObj.gObj.transform)
                {
                    if (child.name.ToLower().Contains("_copy"))
                    {
                        child.gameObject.SetActive(false);
                    }
                }
            }

            StartCoroutine(AsyncCreateParticles());
            StartCoroutine(StartGame());
            StartCoroutine(UnlockEsc());
        }
        else
        {
            // Escape acts only after UnlockEsc has fired, when no transition holds the groups and
            // no UI view is shown. ResetInputAxes clears the input state for this frame, so the
            // same press is not handled twice.
            if (_unlockEsc && Input.GetKeyDown(KeyCode.Escape))
            {
                if (ButtonsGroup.bAllLocked || AppState.instance.isShowUIView) return;

                Input.ResetInputAxes();

                InterfaceReactions();
            }
        }
    }
    private void OnDestroy()
    {
        bPuzzleStarted = false;

        // Each removal is guarded by a check that the event still has an entry in the table.
        if (Messenger.eventTable.ContainsKey("ButtonClicked")) {
            Messenger.RemoveListener<ButtonObjParams>("ButtonClicked", ReactionsProcessor);
        }
        if (Messenger.eventTable.ContainsKey("DraggedObjReleased")) {
            Messenger.RemoveListener<ButtonObjParams>("DraggedObjReleased", CheckPosition);
        }
        if (Messenger.eventTable.ContainsKey("GoToPreviousLevel")) {
            Messenger.RemoveListener("GoToPreviousLevel", InterfaceReactions);
        }
        if (Messenger.eventTable.ContainsKey("Rate_App_Close")) {
            Messenger.RemoveListener("Rate_App_Close", InterfaceReactions);
        }
    }

    /// <summary>
    /// Decides what happens to a dropped piece by the distance from its current position to
    /// FinalPos in the XY plane; z is ignored.
    /// </summary>
    private IEnumerator PositionCheck(ButtonObjParams btnObj)
    {
        ButtonsGroup.LockAllGroups();
        // The piece stays locked during the check and is unlocked again only if it slid back, so a
        // snapped piece can no longer be dragged.
        btnObj.bLocked = true;

        GameObject gObj = btnObj.gObj;
        GeneralGameObject GGO = GeneralGameObject.GeneralObjectsList[gObj];
        Vector3 diff = gObj.transform.position - GGO.FinalPos;

        // This local value shadows the field, so snap and slide animations take 0.3 s instead of
        // 0.5 s.
        float MovingInterval = 0.3f;
        // Groups are unlocked right away, so other pieces can be dragged while this one animates.
        ButtonsGroup.UnlockAllGroups();
        bool bFixPosition = false;
        // Example: a diff of (60, 50, 3) gives a magnitude of about 78.1, which is within 80, so
        // the piece snaps; a diff of (70, 50, 0) gives about 86 and slides back.
        if (MinDistToFinalPos >= new Vector2(diff.x, diff.y).magnitude)
        {
            MovingObj.CreateMovingObject(gObj, GGO.FinalPos, false, true, MovingInterval, true);
            SoundObject.PlaySound("Service/PlaceFixed");
            bFixPosition = true;
            FixedPuzzlesCntr++;
            // The last snapped piece ends the game once its 0.3 s snap animation has had 0.1 s
            // more.
            if (FixedPuzzlesCntr >= NumOfPuzzles)
            {
                bPuzzleFinished = true;
                StartCoroutine(CloseGame(MovingInterval + 0.1f));
            }
        }
        else
        {
            SoundObject.PlaySound("Service/Slide");

            MovingObj.CreateMovingObject(gObj, GGO.OrigPos, false, false, MovingInterval);
        }
        yield return new WaitForSeconds(MovingInterval + 0.05f);

        if (!bFixPosition)
        {
            btnObj.bLocked = false;
        }

        GameObject StarsParent = null;
        if (bFixPosition)
        {
            StarsParent = new GameObject("StarsParent");
            BoxCollider bc = gObj.GetComponent<BoxCollider>();
            // The star effect is centered on the collider: the collider's center offset is added
            // to the piece position.
            StarsParent.transform.position = gObj.transform.position + bc.center;
            // Create Stars effect
            Messenger.Broadcast<GameObject, EffectsObj.EffectType, EffectsObj.StarSize>("ShowEffect", StarsParent, EffectsObj.EffectType.Stars, EffectsObj.StarSize.Small);
        }

        yield return new WaitForSeconds(1f);

        // The stars are removed one second after the effect starts.
        Destroy(StarsParent);
    }
    /// <summary>
    /// Opens a puzzle for the clicked picture. It looks up the target position and scale, moves the
    /// picture to the puzzle layer, enlarges it over a white screen and then hands over to
    /// CreatePuzzle.
    /// </summary>
    private IEnumerator ShowCharacter(ButtonObjParams btnObj)
    {
        FixedPuzzlesCntr = 0;

        BtnGrpType = ButtonObj.ClickedButton.ButtonGroupType;
        LocalBtnObj = btnObj;

        // Create puzzle sheets
        PuzzleCreator = new ButtonReactions_Puzzle_Distributed();
        Vector3 PosAndScale = PuzzleCreator.GetPosAndScale(btnObj.gObj.name);
        // A zero vector means there is no layout for this picture name. The puzzle is abandoned,
        // and bPuzzleInfoCorrupted makes back skip HideCharacter.
        if (Vector3.zero == PosAndScale)
        {
            ButtonsGroup.UnlockAllGroups();

            bPuzzleInfoCorrupted = true;
            bPuzzleActive = false;
            yield break;
        }

        OrigPos = btnObj.gObj.transform.position;
        OrigScale = btnObj.gObj.transform.localScale;

        NewPos = OrigPos;
        Camera cam = Camera.main;
        Vector3 CamPos = cam.transform.position;
        // The picture sits one heap step past Min_zHeap, and the white screen one step further
        // along z.
        float z = zStackManager.Min_zHeap + zStackManager.Heap_zStep;

        NewPos.z = z;
        btnObj.gObj.transform.position = NewPos;

        // Center the picture and bring it to a desired size
        float NewScale = PosAndScale.z;
        // PosAndScale packs the target center in x and y and a uniform scale in z.
        MovingObj mObj = new MovingObj(btnObj.gObj, new Vector3(PosAndScale.x, PosAndScale.y, z), false, true, MovingInterval);
        ScalingObj sObj = new ScalingObj(btnObj.gObj, new Vector3(NewScale, NewScale, 1), true, MovingInterval);

        WhiteScreen = GeneralGameObject.GeneralObjectsList[
            AlphaObj.CreateFadingScreen(
                new Color(1f, 1f, 1f, 0f), ScreenTex,
                Camera.main.gameObject,
                true, MovingInterval - 0.1f, false, z + zStackManager.Heap_zStep)
        ].aObj;
        // Waits for the 0.5 s animation plus 0.2 s before the picture is cut.
        yield return new WaitForSeconds(MovingInterval + 0.2f);

        // Create puzzle
        StartCoroutine(CreatePuzzle(btnObj.gObj));

        // The enlarged picture stays locked until HideCharacter unlocks it.
        btnObj.bLocked = true;
    }
    /// <summary>
    /// Closes the puzzle and restores the picture. bMoveToCenter is passed as true only by
    /// CloseGame, after every piece is snapped, and recenters the picture on the camera first while
    /// keeping its z.
    /// </summary>
    private IEnumerator HideCharacter(bool bMoveToCenter = false)
    {
        ButtonsGroup.LockAllGroups();
        AlphaObj aObj = null;

        if (bMoveToCenter)
        {
            Vector3 ScreenCenter = Camera.main.transform.position;
            ScreenCenter.z = LocalBtnObj.gObj.transform.position.z;
            MovingObj.CreateMovingObject(LocalBtnObj.gObj, ScreenCenter, false, true, 0.5f);
            yield return new WaitForSeconds(0.5f);
        }
        
        if (null != PlayedSoundInfo)
        {
            SoundObject.FadeSound(PlayedSoundInfo, 0, MovingInterval);
        }

        // LocalBtnObj is null when no puzzle was opened; in that case every restore step is
        // skipped.
        if (LocalBtnObj != null)
        {
            float FadingInterval = 0.5f;
            ButtonObjParams btnObj = LocalBtnObj;
            // Pieces and slots fade to transparent over 0.5 s, while the picture returns to full
            // alpha in half that time.
            aObj = AlphaObj.CreateAlphaObj(PuzzleCreator.dummyObj, 0, true, FadingInterval, true);
            AlphaObj.CreateAlphaObj(PuzzleCreator.PuzzlePlaces, 0, true, FadingInterval, true);
            AlphaObj.CreateAlphaObj(btnObj.gObj, 1, false, FadingInterval / 2, false);
            yield return new WaitForSeconds(.5f);

            // Show  the image and return back to normal
            // Make blinking with the picture when the puzzle accomplished
            if (bPuzzleFinished)
            {
                // Make picture blinking
                BouncingObj bObj = new BouncingObj(btnObj.gObj, 2, .2f, 1.5f,
                    2.5f, btnObj.gObj.transform.localScale, 2, BouncingObj.BounceParam.Scale, true, 0f);
                yield return new WaitForSeconds(1);
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
            }

            // The celebration plays only for a completed puzzle that is not leaving the scene. The
            // wait covers the clip length plus 0.3 s, so a 2 s clip gives 2.3 s.
            if (!bReturnBack && bPuzzleFinished)
            {
                float Delay = PlayFinalSound();
                yield return new WaitForSeconds(Delay + 0.3f);
            }

            // Fade the screen and hide the pezzle
            AlphaObj FadingScreen = GeneralGameObject.GeneralObjectsList[
                AlphaObj.CreateFadingScreen(
                    Color.white, ScreenTex,
                    Camera.main.gameObject,
                    false, FadingInterval, true, zStackManager.Min_zHeap + 2 * zStackManager.Heap_zStep)
                ].aObj;
            AlphaObj.Delete(WhiteScreen);
            yield return new WaitForSeconds(FadingInterval);

            CutPartOfImage.ReleaseRenderTextures();

            // Bring the picture to an initial position with an original size
			MovingObj mObj = new MovingObj(btnObj.gObj, NewPos, false, true, MovingInterval);
			ScalingObj sObj = new ScalingObj(btnObj.gObj, OrigScale, true, MovingInterval);
			
			yield return new WaitForSeconds(MovingInterval + 0.3f);
			btnObj.gObj.transform.position = OrigPos;
			
			btnObj.bLocked = false;

			if (null != SndInfo)
            {
                if (null != SndInfo.source) SndInfo.source.Stop();
                SndInfo.source = null;
                SndInfo.clip = null;
                Destroy(SndInfo.gObj);
                SndInfo.gObj = null;
            }

            StopCoroutine("ShowCharacter");

            // The flags are reset so another picture can be opened, with bPuzzleFinished left
            // true.
            bPuzzleFinished = true;
            bPuzzleStarted = false;
            bPuzzleCreated = false;
            bPuzzleActive = false;
            LocalBtnObj = null;

            AlphaObj.Delete(aObj);
            AlphaObj.Delete(FadingScreen);
        }

        if (bReturnBack)
        {
            StartCoroutine(ReturnBack(0.3f));
        }
        else
        {
            ButtonsGroup.UnlockAllGroups();
        }
    }
    /// <summary>
    /// Cuts the picture into pieces, dims the original to 40% alpha as a guide and scatters the
    /// pieces, then unlocks the groups for dragging.
    /// </summary>
    private IEnumerator CreatePuzzle(GameObject gObj)
    {
        bPuzzleActive = true;
        bPuzzleFinished = false;

        PuzzleCreator.MakeDistributedPuzzle(gObj);
        AlphaObj.SetAlpha(gObj, 0.4f, false);

        // Entry 0 of ResultingObjSet is not counted as a piece: with 5 entries, NumOfPuzzles
        // becomes 4 and PuzzleSheets[0] stays null.
        int n = PuzzleCreator.ResultingObjSet.Count;
        float MovementTime = 0.8f;
        NumOfPuzzles = n - 1;
        PuzzleSheets = new GameObject[n];
        for (int i = 1; i < n; i++)
        {
            PuzzleSheets[i] = PuzzleCreator.ResultingObjSet[i].gObj;
            // Each piece moves to its own OrigPos over 0.8 s; that is the spot it slides back to
            // after a wrong drop.
            MovingObj.CreateMovingObject(PuzzleSheets[i],
                PuzzleCreator.ResultingObjSet[i].OrigPos, false, false, MovementTime);
        }

        yield return new WaitForSeconds(MovementTime + .2f);

		// The white screen becomes a locked tact button whose box collider takes its size and
		// center from the renderer bounds.
		ButtonObjParams aBtn = ButtonObj.CreateButtonObj(WhiteScreen.gObj, ButtonAreaType.RectBtn,
            ButtonGroupType.Common, ButtonType.TactButton, new Rect(), string.Empty);
		aBtn.bLocked = true;
		
		BoxCollider bc = aBtn.gObj.AddComponent<BoxCollider>();
		bc.size = aBtn.gObj.GetComponent<Renderer>().bounds.size;
		bc.center = aBtn.gObj.GetComponent<Renderer>().bounds.center;
		
		ButtonsGroup.UnlockAllGroups();
	}
    /// <summary>
    /// Keeps the groups locked during the delay so the last snap finishes before the puzzle closes.
    /// </summary>
    private IEnumerator CloseGame(float Delay)
    {
        ButtonsGroup.LockAllGroups();

        yield return new WaitForSeconds(Delay);

        StartCoroutine(HideCharacter(true));
    }

    /// <summary>
    /// Creates the three particle sets four seconds after start, one per frame. The flag is checked
    /// after each wait, so nothing more is created once DestroyParticles has run.
    /// </summary>
    IEnumerator AsyncCreateParticles()
    {
        yield return new WaitForSeconds(4f);
        if (this._isDestroyParticles) yield break;

        var mainGO = GameObject.Find("MainSceneObject");
        this._balls = ServiceFunctions.CreateParticles(ParticliesKind.Balls, mainGO);

        yield return null;
        if (this._isDestroyParticles) yield break;

        this._baloons = ServiceFunctions.CreateParticles(ParticliesKind.Baloons, mainGO);

        yield return null;
        if (this._isDestroyParticles) yield break;

        this._confetti = ServiceFunctions.CreateParticles(ParticliesKind.Confetti, mainGO);

        yield break;
    }

    /// <summary>
    /// Sets that have not been created yet are still null and are skipped.
    /// </summary>
    void DestroyParticles()
    {
        this._isDestroyParticles = true;

        if (this._balls != null)
        {
            for (int i = 0; i < this._balls.Count; i++)
            {
                Destroy(this._balls[i]);
            }
        }

        if (this._baloons != null)
        {
            for (int i = 0; i < this._baloons.Count; i++)
            {
                Destroy(this._baloons[i]);
            }
        }

        if (this._confetti != null)
        {
            for (int i = 0; i < this._confetti.Count; i++)
            {
                Destroy(this._confetti[i]);
            }
        }
    }

    /// <summary>
    /// Moves sheets 0 to 3 to the upper-left, lower-left, upper-right and lower-right corners at x
    /// ±600 and y ±350 over 1 s. Each new spot is written to OrigPos, so a piece dropped too far
    /// away slides back there. PuzzleSheets must hold at least four entries.
    /// </summary>
    void SpreadPuzzles()
    {
        float xPos = 600;
        float yPos = 350;
        int indx = 0;
        GameObject TempGObj = PuzzleSheets[indx];
        Vector3 pos;
        pos = new Vector3(-xPos, yPos, TempGObj.transform.position.z);
        MovingObj mObj = new MovingObj(TempGObj, pos, false, true, 1);
        GeneralGameObject GGONew = GeneralGameObject.GeneralObjectsList[PuzzleSheets[indx]];
        GGONew.OrigPos = pos;
        indx++;

        TempGObj = PuzzleSheets[indx];
        pos = new Vector3(-xPos, -yPos, TempGObj.transform.position.z);
        mObj = new MovingObj(TempGObj, pos, false, true, 1);
        GGONew = GeneralGameObject.GeneralObjectsList[PuzzleSheets[indx]];
        GGONew.OrigPos = pos;
        indx++;

        TempGObj = PuzzleSheets[indx];
        pos = new Vector3(xPos, yPos, TempGObj.transform.position.z);
        mObj = new MovingObj(TempGObj, pos, false, true, 1);
        GGONew = GeneralGameObject.GeneralObjectsList[PuzzleSheets[indx]];
        GGONew.OrigPos = pos;
        indx++;

        TempGObj = PuzzleSheets[indx];
        pos = new Vector3(xPos, -yPos, TempGObj.transform.position.z);
        mObj = new MovingObj(TempGObj, pos, false, true, 1);
        GGONew = GeneralGameObject.GeneralObjectsList[PuzzleSheets[indx]];
        GGONew.OrigPos = pos;
    }

    /// <summary>
    /// Lifts the initial lock that Update set on the first frame.
    /// </summary>
    private IEnumerator StartGame()
    {
        yield return new WaitForSeconds(1.0f);

        ButtonsGroup.UnlockAllGroups();
    }

    /// <summary>
    /// Drops each confetti piece from just above the screen to just below it, with a random size, a
    /// position wobble and a rotation swing. Each piece starts 0.01 to 0.05 s after the previous
    /// one.
    /// </summary>
    IEnumerator ShowConfetti()
    {
        Camera cam = Camera.main;
        float ObjectsZ = cam.transform.position.z + 20;
        // ChangeShift is 40% of the screen width, made negative. For a width of 2000 it is -800,
        // so the start x is shifted by about -266.7 on top of a random x that keeps the piece
        // inside the screen.
        float ChangeShift = -1 * DeviceObj.WorldScreenRect.width * .4f;

        SoundObject.PlaySound("win_confetti");

        for (int i = 0; i < _confetti.Count; i++)
        {
            var gObj = _confetti[i];
            gObj.transform.localScale = UnityEngine.Vector3.one * UnityEngine.Random.Range(1, 0.7f);
            float Amplitude = UnityEngine.Random.Range(15f, 30f);
            gObj.transform.position = new Vector3(ChangeShift / 3 +
                UnityEngine.Random.Range(DeviceObj.WorldScreenRect.xMin + gObj.GetComponent<Renderer>().bounds.extents.x,
                    DeviceObj.WorldScreenRect.xMax - gObj.GetComponent<Renderer>().bounds.extents.x),
                DeviceObj.WorldScreenRect.yMax + gObj.GetComponent<Renderer>().bounds.extents.y + 20,
                ObjectsZ);
            float xFinalShift = UnityEngine.Random.Range(-1 * ChangeShift, -3.5f * ChangeShift);
            var pos = new Vector3(gObj.transform.position.x,
                DeviceObj.WorldScreenRect.yMin - gObj.GetComponent<Renderer>().bounds.extents.y - 20,
                ObjectsZ);
            float Interval = UnityEngine.Random.Range(1f, 1.5f);
            MovingObj.CreateMovingObject(gObj, pos, false, true, Interval);

            float nCycles = UnityEngine.Random.Range(1.5f, 3);
            float Decrement = UnityEngine.Random.Range(0.5f, 1.5f);
            BouncingObj bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval, Decrement, Vector3.zero, 1,
                BouncingObj.BounceParam.Position, false, 0f);

            Amplitude = UnityEngine.Random.Range(45f, 60f);
            bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval, Decrement, Vector3.zero, 1,
                BouncingObj.BounceParam.Rotation, false, 0f);

            float delay = UnityEngine.Random.Range(0.01f, 0.05f);
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// Works like ShowConfetti but in the opposite direction: balls rise from below the bottom edge
    /// to above the top edge, with 0.5 to 1.5 bounce cycles.
    /// </summary>
    IEnumerator ShowBalls()
    {
        Camera cam = Camera.main;
        float ObjectsZ = cam.transform.position.z + 20;
        float ChangeShift = -1 * DeviceObj.WorldScreenRect.width * .4f;

        SoundObject.PlaySound("win_bubbles");

        for (int i = 0; i < _balls.Count; i++)
        {
            var gObj = _balls[i];
            gObj.transform.localScale = UnityEngine.Vector3.one * UnityEngine.Random.Range(1, 0.7f);
            gObj.transform.position = new Vector3(ChangeShift / 3 +
                UnityEngine.Random.Range(DeviceObj.WorldScreenRect.xMin + gObj.GetComponent<Renderer>().bounds.extents.x,
                    DeviceObj.WorldScreenRect.xMax - gObj.GetComponent<Renderer>().bounds.extents.x),
                DeviceObj.WorldScreenRect.yMin - gObj.GetComponent<Renderer>().bounds.extents.y - 20,
                ObjectsZ);
            float xFinalShift = UnityEngine.Random.Range(-1 * ChangeShift, -3.5f * ChangeShift);
            var pos = new Vector3(gObj.transform.position.x,
                DeviceObj.WorldScreenRect.yMax + gObj.GetComponent<Renderer>().bounds.extents.y + 20,
                ObjectsZ);
            float Interval = UnityEngine.Random.Range(1f, 1.5f);
            MovingObj.CreateMovingObject(gObj, pos, false, true, Interval);

            float nCycles = UnityEngine.Random.Range(0.5f, 1.5f);
            float Amplitude = UnityEngine.Random.Range(15f, 30f);
            float Decrement = UnityEngine.Random.Range(0.5f, 1.5f);
            BouncingObj bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval, Decrement, Vector3.zero, 1,
                BouncingObj.BounceParam.Position, false, 0f);

            Amplitude = UnityEngine.Random.Range(45f, 60f);
            bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval, Decrement, Vector3.zero, 1,
                BouncingObj.BounceParam.Rotation, false, 0f);

            float delay = UnityEngine.Random.Range(0.01f, 0.05f);
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// Balloons start below the bottom edge, shifted left by the whole ChangeShift, at a scale of 1
    /// to 2, and rise with a position wobble only.
    /// </summary>
    IEnumerator ShowBaloons()
    {
        Camera cam = Camera.main;
        float ObjectsZ = cam.transform.position.z + 20;
        float ChangeShift = -1 * DeviceObj.WorldScreenRect.width * .4f;


        SoundObject.PlaySound("win_balloon");

        for (int i = 0; i < _baloons.Count; i++)
        {
            var gObj = _baloons[i];
            gObj.transform.localScale = UnityEngine.Vector3.one * UnityEngine.Random.Range(1f, 2f);
            float Amplitude = UnityEngine.Random.Range(15f, 30f);
            gObj.transform.position = new Vector3(ChangeShift +
                UnityEngine.Random.Range(DeviceObj.WorldScreenRect.xMin + gObj.GetComponent<Renderer>().bounds.extents.x,
                    DeviceObj.WorldScreenRect.xMax - gObj.GetComponent<Renderer>().bounds.extents.x),
                DeviceObj.WorldScreenRect.yMin - gObj.GetComponent<Renderer>().bounds.extents.y - 20,
                ObjectsZ);
            // For a width of 2000 this adds 800 to 2800 to the end x, so each balloon drifts right
            // while rising to 350 units above the top edge.
            float xFinalShift = UnityEngine.Random.Range(-1 * ChangeShift, -3.5f * ChangeShift);
            var pos = new Vector3(gObj.transform.position.x + xFinalShift,
                DeviceObj.WorldScreenRect.yMax + gObj.GetComponent<Renderer>().bounds.extents.y + 350,
                ObjectsZ);
            float Interval = UnityEngine.Random.Range(1f, 1.5f);
            MovingObj.CreateMovingObject(gObj, pos, false, true, Interval);

            float nCycles = UnityEngine.Random.Range(1.5f, 3);
            float Decrement = UnityEngine.Random.Range(0.5f, 1.5f);
            // The wobble ends 0.15 s before the movement does.
            BouncingObj bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval - .15f, Decrement, Vector3.zero, 1,
                BouncingObj.BounceParam.Position, false, 0f);

            float delay = UnityEngine.Random.Range(0.05f, 0.15f);
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// Starts one of three celebrations in turn (balloons, confetti, balls) and returns how long to
    /// wait for its clip.
    /// </summary>
    float PlayFinalSound()
    {
        float Delay = 0;
        switch (showCntr)
        {
            case 0:
                aClip = SoundObject.PlaySound("win_balloon", .5f);
                StartCoroutine(ShowBaloons());
                break;

            case 1:
                aClip = SoundObject.PlaySound("win_confetti", .5f);
                StartCoroutine(ShowConfetti());
                break;

            case 2:
                aClip = SoundObject.PlaySound("win_bubbles", .5f);
                StartCoroutine(ShowBalls());
                break;
        }
        showCntr++;
        if (showCntr >= 3)
        {
            showCntr = 0;
        }

        // The returned delay is the clip length, or 0 when no clip came back.
        if (null != aClip) Delay = aClip.length;

        return Delay;
    }

    #endregion
}
