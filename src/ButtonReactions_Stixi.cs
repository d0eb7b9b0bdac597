/*
 * Runs the verse scene: clicking a character button enlarges it in front of a white screen while
 * its verse clip plays, then shrinks it back, and a back request leaves for the content selector.
 * Update registers the message listeners on its first frame. ButtonClicked leads to ShowCharacter,
 * and back or rate-close messages lead to InterfaceReactions. Both paths end in HideCharacter,
 * which either returns to the scene or chains into ReturnBack. The coroutines coordinate only
 * through the shared flags bPlayingSound, returnBack, hiding and returnBackProcessed, plus the
 * saved button, its position and scale, and the sound info.
 */
using UnityEngine;
using System.Collections;
using EngineObjects;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class ButtonReactions_Stixi : ButtonReactions
{
    /// <summary>
    /// Stays false until the first Update registers listeners. Until then, InterfaceReactions stops
    /// right after incrementing the rate counter.
    /// </summary>
    private bool listenerAdded;

    private Texture ScreenTex;

    /// <summary>
    /// True from the start of a verse until HideCharacter clears it. Clearing it also ends
    /// ShowCharacter's playback wait loop early.
    /// </summary>
    private bool bPlayingSound;
    private float MovingInterval = 0.5f;
    private float HidingInterval = 0.3f;

    private ButtonGroupType BtnGrpType;

    /// <summary>
    /// NewPos keeps the button's original x and y but uses the raised z. Hiding moves the button
    /// back there so it stays in front until the final reset to OrigPos.
    /// </summary>
    private Vector3 OrigPos, OrigScale, NewPos;
    private AlphaObj WhiteScreen;

    private ButtonObjParams LocalBtnObj;

    private AudioClip aClip;
    private SoundObject.SoundInfo playedSoundInfo;

    /// <summary>
    /// returnBackProcessed is never reset here, so Update triggers a hide for a return at most
    /// once, and Esc is ignored afterwards.
    /// </summary>
    private bool returnBack, hiding, returnBackProcessed;

    private bool _unlockEsc;

    private void InterfaceReactions()
    {
        // On these counter states, with no verse playing, the rate dialog is shown instead, and
        // the counter is not incremented on this path.
        if (EngineScript.firstStart > 0 ||
            EngineScript.counterRateThisApp == EngineScript.runRateThisApp ||
            EngineScript.runRateThisAppless == EngineScript.counterRateThisApp)
        {
            if (!bPlayingSound)
            {
                EngineScript.RateThisAppBack(this);
                var pos = new Vector3(0f, 0f, -147f);
                return;
            }
        }

        EngineScript.counterRateThisApp++;

        if (!listenerAdded)
            return;

        ButtonsGroup.LockAllGroups();

        // While a verse plays, returnBack stays false, so a back request only closes the verse and
        // does not leave the scene.
        if (!bPlayingSound)
            returnBack = true;
        if (!hiding)
            StartCoroutine(HideCharacter());
    }

    public override void StartReturnBack()
    {
        ButtonsGroup.LockAllGroups();

        if (!bPlayingSound)
            returnBack = true;
        if (!hiding)
            StartCoroutine(HideCharacter());

    }

    private void ReactionsProcessor(ButtonObjParams btnObj)
    {
        if (!bPlayingSound)
            StartCoroutine(ShowCharacter(btnObj));

    }

    IEnumerator UnlockEsc()
    {
        yield return new WaitForSeconds(EngineConfig.timeWaitingUnlockEsc);
        _unlockEsc = true;
    }

    IEnumerator StartGame()
    {
        yield return new WaitForSeconds(1f);
        ButtonsGroup.UnlockAllGroups();
    }

    private IEnumerator ShowCharacter(ButtonObjParams btnObj)
    {
        ButtonsGroup.LockAllGroups();

        btnObj.bLocked = true;

        float time = 0;

        // Records the group of the clicked button so that only that group stays locked while the
        // verse plays.
        BtnGrpType = ButtonObj.ClickedButton.ButtonGroupType;

        LocalBtnObj = btnObj;

        OrigPos = btnObj.gObj.transform.position;
        OrigScale = btnObj.gObj.transform.localScale;
        NewPos = OrigPos;

        var cam = Camera.main;
        var CamPos = cam.transform.position;

        float z = zStackManager.Interface_z + 10f;
        NewPos.z = z;

        btnObj.gObj.transform.position = NewPos;

        var mf = btnObj.gObj.GetComponent<MeshFilter>();

        // Scales the mesh to fit 90% of the screen on its tighter axis. For example, a world width
        // of 20 over a mesh of 4 gives 4.5, and a height of 10 over 4 gives 2.25, so 2.25 is used.
        float Ratio_x = 0.9f * DeviceObj.WorldScreenRect.width / mf.sharedMesh.bounds.size.x;
        float Ratio_y = 0.9f * DeviceObj.WorldScreenRect.height / mf.sharedMesh.bounds.size.y;
        float NewScale = Mathf.Min(Ratio_x, Ratio_y);

        MovingObj mObj = new MovingObj(btnObj.gObj, new Vector3(CamPos.x, CamPos.y, z), false, true, MovingInterval, false);
        ScalingObj sObj = new ScalingObj(btnObj.gObj, new Vector3(NewScale, NewScale, 1), true, MovingInterval);
        GameObject Shadow = EngineUtils.GetChild(btnObj.gObj.transform, btnObj.gObj.name + "_copy");
        AlphaObj.CreateAlphaObj(Shadow, 1f, false, MovingInterval, false, false);

        // The white screen sits three heap steps behind the enlarged button and is wrapped in a
        // locked button with a collider covering its renderer bounds.
        WhiteScreen = GeneralGameObject.GeneralObjectsList[AlphaObj.CreateFadingScreen(new Color(1f, 1f, 1f, 0f), ScreenTex, Camera.main.gameObject, true, MovingInterval - 0.1f, false, z + zStackManager.Heap_zStep * 3)].aObj;

        var aBtn = ButtonObj.CreateButtonObj(WhiteScreen.gObj, ButtonAreaType.RectBtn,
            ButtonGroupType.Common, ButtonType.TactButton, new Rect(), string.Empty);
        aBtn.bLocked = true;

        BoxCollider bc = aBtn.gObj.AddComponent<BoxCollider>();
        bc.size = aBtn.gObj.GetComponent<Renderer>().bounds.size;
        bc.center = aBtn.gObj.GetComponent<Renderer>().bounds.center;

        // Waits until the 0.5 s move and scale finish, then reopens everything except the clicked
        // group.
        yield return new WaitForSeconds(MovingInterval + 0.1f);

        ButtonsGroup.UnlockAllGroups();
        ButtonsGroup.LockAll(BtnGrpType);

        aClip = null;

        string ObjName = "STIXI/" + btnObj.gObj.name + "__verse";

        AudioListener.volume = 1f;
        playedSoundInfo = SoundObject.PlaySound_ReturnInfo(ObjName, 1, 1, false, false);
        aClip = playedSoundInfo.clip;

        if (aClip != null)
        {
            bPlayingSound = true;

            float ClipLen = aClip.length;
            // Ends when the clip length has elapsed or when HideCharacter clears bPlayingSound.
            while (time < ClipLen && bPlayingSound)
            {
                time += Time.deltaTime;

                yield return null;
            }

            AudioListener.volume = 1f;
        }
        else
        {
            // With no clip, the verse counts as finished at once, so the character is hidden
            // immediately.
            bPlayingSound = true;
        }

        if (bPlayingSound)
            StartCoroutine(HideCharacter());

        yield break;
    }

    private IEnumerator HideCharacter()
    {
        hiding = true;

        // With nothing playing and no return requested, there is nothing to undo.
        if (!bPlayingSound && !returnBack)
            yield break;

        ButtonsGroup.LockAllGroups();

        // Fades the sound over the same interval the button uses to shrink back.
        if (bPlayingSound)
            SoundObject.FadeSound(playedSoundInfo, 0f, HidingInterval);
        bPlayingSound = false;

        ButtonObjParams btnObj = LocalBtnObj;
        if (LocalBtnObj != null)
        {
            MovingObj mObj = new MovingObj(btnObj.gObj, NewPos, false, true, HidingInterval, false);
            ScalingObj sObj = new ScalingObj(btnObj.gObj, OrigScale, true, HidingInterval);
            GameObject Shadow = EngineUtils.GetChild(btnObj.gObj.transform, btnObj.gObj.name + "_copy");
            AlphaObj.CreateAlphaObj(Shadow, 0f, false, HidingInterval, false, false);

            AlphaObj FadingScreen = GeneralGameObject.GeneralObjectsList[AlphaObj.CreateFadingScreen(Color.white, ScreenTex, Camera.main.gameObject, false, HidingInterval, true, zStackManager.Min_zHeap + 2 * zStackManager.Heap_zStep)].aObj;

            ButtonObj.DeleteButton(WhiteScreen.gObj);
            AlphaObj.Delete(WhiteScreen);
            // Waits 0.2 s beyond the hide animation before restoring the original z and freeing
            // the sound object.
            yield return new WaitForSeconds(HidingInterval + 0.2f);

            btnObj.gObj.transform.position = OrigPos;

            if (playedSoundInfo.source != null)
                playedSoundInfo.source.Stop();
            playedSoundInfo.source = null;
            playedSoundInfo.clip = null;
            Object.Destroy(playedSoundInfo.gObj);
            playedSoundInfo.gObj = null;

            StopCoroutine("ShowCharacter");

            AlphaObj.Delete(FadingScreen);

            LocalBtnObj = null;
        }

        // A requested return goes on to leave the scene. Otherwise the scene is unlocked and the
        // button becomes clickable again.
        if (returnBack)
            StartCoroutine(ReturnBack(0.3f));
        else
        {
            hiding = false;
            ButtonsGroup.UnlockAllGroups();
            btnObj.bLocked = false;
        }

        yield break;
    }

    private IEnumerator ReturnBack(float MuteLength)
    {
        ButtonsGroup.LockAllGroups();

        // Keeps every group locked during the pause before the scene transition.
        yield return new WaitForSeconds(0.35f);

        returnBack = false;

        if (EngineScript.Effects != null && EngineScript.Effects.Count > 0)
        {
            foreach (GameObject go in EngineScript.Effects) Destroy(go);
            EngineScript.Effects.Clear();
        }

        GameObject main = GameObject.Find("Engine");

        // Holds the transition until the rate dialog object is gone.
        yield return new WaitWhile(() => GameObject.Find("RateThisApp(Clone)") != null);

        GameObject sceneMove = SceneMoverObj.CreateSceneMoverObj(SceneMoverObj.MovingDirection.Right);
        SceneMoverObj aScript = sceneMove.GetComponent<SceneMoverObj>();

        yield return new WaitForSeconds(EngineConfig.timeWaitingReturnBack);

        aScript.Activate();

        // Only the click listener is removed here; OnDestroy removes whichever listeners are still
        // registered.
        Messenger.RemoveListener<ButtonObjParams>("ButtonClicked", 
            new Callback<ButtonObjParams>(ReactionsProcessor));
        EngineScript.SceneDescriptor.GameType = EnumLibrary.ScreenType.ContentSelector;
        EngineScript.levelsChangeDirection = false;

        ButtonReactions_Menu_Start.ResetMusicButton();
        Messenger.Broadcast<string, bool>("SetNewScene", "Select_Content", false);

        // Logs the game's full name, the time since app start, and the seconds spent in this game.
        Analytics.CustomEvent("MiniGame", new Dictionary<string, object>
        {
            { "fullName", EngineScript.SceneDescriptor.fullGameName },
            { "timeSinceStartup", Time.realtimeSinceStartup },
            { "timeSinceGame", Time.realtimeSinceStartup - EngineScript.SceneDescriptor.timeSinceStartGame}
        });

    }

    private void Update()
    {
        // Runs on the first frame only: it resets the flags, subscribes the listeners and loads
        // the screen texture.
        if (!listenerAdded)
        {
            ButtonsGroup.LockAllGroups();

            returnBack = false;
            hiding = false;
            Messenger.AddListener<ButtonObjParams>("ButtonClicked", 
               new Callback<ButtonObjParams>(ReactionsProcessor));
            Messenger.AddListener("GoToPreviousLevel", new Callback(InterfaceReactions));
            Messenger.AddListener("Rate_App_Close", new Callback(InterfaceReactions));

            listenerAdded = true;

            ScreenTex = Resources.Load<Texture>("Scenes/All_Images/bg_pink");

            ButtonsGroup grp = ButtonsGroup.GroupsList[ButtonGroupType.PlayButton];

            foreach (ButtonObjParams btnObj in grp.ButtonsInGroup)
            {
                foreach (Transform child in btnObj.gObj.transform)
                {
                    // Hides each shadow copy and pushes it to local z 5 so it starts invisible
                    // behind its button.
                    if (child.name.ToLower().Contains("_copy"))
                    {
                        AlphaObj.SetAlpha(child.gameObject, 0f);
                        var p = child.localPosition;
                        p.z = 5f;
                        child.localPosition = p;
                    }
                }

            }
            // Groups unlock after 1 s, and Esc becomes active after timeWaitingUnlockEsc (1.25 s).
            StartCoroutine(StartGame());
            StartCoroutine(UnlockEsc());

        }
        else
        if (returnBack && !returnBackProcessed && !hiding)
        {
            returnBackProcessed = true;
            StartCoroutine(HideCharacter());
        }
        else
        if (_unlockEsc && Input.GetKeyDown(KeyCode.Escape))
        {
            // Esc is ignored while input is locked, while a UI view is open, or once a return has
            // begun.
            if (ButtonsGroup.bAllLocked || AppState.instance.isShowUIView || returnBack || returnBackProcessed) return;
            Input.ResetInputAxes();
            {
                ButtonReactions_Menu_Start.isEscPressed = true;
                InterfaceReactions();
            }
        }
    }

    void OnDestroy()
    {
        // Checks that each event exists in the table before removing its listener.
        if (Messenger.eventTable.ContainsKey("ButtonClicked"))
            Messenger.RemoveListener<ButtonObjParams>("ButtonClicked",
                new Callback<ButtonObjParams>(ReactionsProcessor));
        if (Messenger.eventTable.ContainsKey("GoToPreviousLevel"))
            Messenger.RemoveListener("GoToPreviousLevel", new Callback(InterfaceReactions));
        if (Messenger.eventTable.ContainsKey("Rate_App_Close"))
            Messenger.RemoveListener("Rate_App_Close", new Callback(InterfaceReactions));
    }

}
