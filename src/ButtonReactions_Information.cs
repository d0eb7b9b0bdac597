/*
 * Runs a screen of play buttons where pressing a button plays its name clip and then one of its
 * numbered info clips; Escape or a rate-app close leads back to content selection. Update wires
 * the Messenger listeners on its first frame and seeds the per-button state that PlayInfo reads.
 * ReactionsProcessor starts PlayInfo, which locks the button group while clips play. The shared
 * playingSound flag drops further presses until the current pair of clips ends. ReturnBack fades
 * the sound, unhooks clicks, waits for the rate dialog to close, then moves the scene and logs an
 * analytics event.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Analytics;

public class ButtonReactions_Information : ButtonReactions
{
    private string lastObjectName = string.Empty;
    /// <summary>
    /// Realtime second when the last info clip started; it begins at 10, so a press at second 12
    /// gives 2, below the 8-second interval, and replays the name only if the button changed.
    /// </summary>
    private float lastInfoTime = 10f;
    private float minInfoInterval = 8f;
    private const int MaxNumOfSounds = 4;
    private bool listenerAdded = false;
    private bool playingSound = false;
    private bool playingInfo = false;
    /// <summary>
    /// Info clip number last chosen for each button index; it is sized in Update from the
    /// PlayButton group.
    /// </summary>
    private int[] soundNum;
    private int sndNum = 1;
	/// <summary>
	/// Maps a button name to its last played info number so the search loop in PlayInfo can step
	/// over it.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, int> numOfLastPlayedSound;
    private EngineObjects.ButtonGroupType btnGrpType;
    SoundObject.SoundInfo playedSoundInfo;
    System.Collections.Generic.Dictionary<string, bool> firstTime;
    float currentTime;
    private bool _unlockEsc;

    void InterfaceReactions()
    {
        EngineScript.RateThisAppBack(this);                     
    }
    public override void StartReturnBack()
    {
        StartCoroutine(ReturnBack(0.5f));                
    }
    /// <summary>
    /// Locks every group first so no press starts a clip while the screen is being torn down.
    /// </summary>
    IEnumerator ReturnBack(float muteLength) {
        float ts = 0;

        EngineObjects.ButtonsGroup.LockAllGroups();
        yield return new WaitForSeconds(0.35f);        

        if(EngineScript.Effects != null && EngineScript.Effects.Count > 0) {
            foreach (GameObject effect in EngineScript.Effects) {
                Destroy(effect);
            }

            EngineScript.Effects.Clear();
        }

        if (playedSoundInfo != null && playedSoundInfo.source != null) {
            float startVolume = playedSoundInfo.source.volume;

            // Volume falls linearly from its start value to zero over muteLength; with 0.5
            // seconds, at ts 0.25 it is half the start volume.
            while(ts <= muteLength) {
                ts += Time.deltaTime;

                if(playedSoundInfo.source != null)
                    playedSoundInfo.source.volume = startVolume * (1 - ts/muteLength);

                yield return null;                                    
            }

            if(playedSoundInfo != null && playedSoundInfo.source != null)
                playedSoundInfo.source.volume = 0;                
        }

        // Unhooks clicks so no info clip can begin after the fade.
        if (Messenger.eventTable.ContainsKey("ButtonClicked"))
            Messenger.RemoveListener<EngineObjects.ButtonObjParams>("ButtonClicked", this.ReactionsProcessor);

        // Holds the scene change until the rate dialog instance is gone.
        while(GameObject.Find("RateThisApp(Clone)") != null)
        {
            yield return null;
        }



        GameObject gObj = SceneMoverObj.CreateSceneMoverObj(SceneMoverObj.MovingDirection.Right);
        SceneMoverObj scnObj = gObj.GetComponent<SceneMoverObj>();
		yield return new WaitForSeconds(EngineObjects.EngineConfig.timeWaitingReturnBack);
		if(scnObj != null)		    
			scnObj.Activate();

		EngineScript.SceneDescriptor.GameType = EnumLibrary.ScreenType.ContentSelector;
		EngineScript.levelsChangeDirection = false;

		ButtonReactions_Menu_Start.ResetMusicButton(string.Empty);
        Messenger.Broadcast<string,bool>("SetNewScene","Select_Content",false);

        System.Collections.Generic.Dictionary<string, object> eventData = new System.Collections.Generic.Dictionary<string, object>();
        eventData.Add("fullName", EngineScript.SceneDescriptor.fullGameName);
        eventData.Add("timeSinceStartup", Time.realtimeSinceStartup);
        // Play time is measured from the game's recorded start to now, in realtime seconds.
        eventData.Add("timeSinceGame", Time.realtimeSinceStartup - EngineScript.SceneDescriptor.timeSinceStartGame);

        Analytics.CustomEvent("MiniGame", eventData);
    }
    private void ReactionsProcessor(EngineObjects.ButtonObjParams btnObj)
    {
        // Drops the press while a clip pair is still running.
        if(playingSound)
            return;

		playingInfo = true;

		EngineObjects.BouncingObj.CreateStandardBounceObj(btnObj.gObj, EngineObjects.BouncingObj.BounceParam.Scale);

		Messenger.Broadcast<GameObject,EffectsObj.EffectType,EffectsObj.StarSize>("ShowEffect", btnObj.gObj, EffectsObj.EffectType.Stars, EffectsObj.StarSize.Small);

        // StartCoroutine runs PlayInfo up to its first yield at once, so playingSound is already
        // true when this returns.
        StartCoroutine(PlayInfo(btnObj));
    }
    IEnumerator UnlockEsc()
    {
        yield return new WaitForSeconds(EngineObjects.EngineConfig.timeWaitingUnlockEsc);
        _unlockEsc = true;
    }
    IEnumerator PlayInfo(EngineObjects.ButtonObjParams btnObj)
	{
		// Nothing plays when the PlayButton group had no buttons.
		if(soundNum.Length > 0)
		{
            float Delay = 0f;
			string ObjName = string.Empty;
			string ObjInfo = string.Empty;
            bool bFromBeginning = false;
            if(!playingSound)
            {
				playingSound = true;
                btnObj.BtnGroup.bLocked = true;
				int cntr = 0;
                bool bPlayName = false;
                if(btnObj.gObj.name != lastObjectName)
                {
                    bPlayName = true;
                }
                lastObjectName = btnObj.gObj.name;
                currentTime = Time.realtimeSinceStartup;

                ObjName = "ObjectsInfo/" + btnObj.gObj.name;
                SoundObject.SoundInfo ObjNameInfo = null;


                // The name clip plays when the button differs from the last one, which always
                // holds for the first press, or when the interval has passed; a missing clip
                // leaves Delay at 0.
                if(currentTime - lastInfoTime >= minInfoInterval || bPlayName)
                {
					playingSound = true;
                    ObjNameInfo = SoundObject.PlaySound_ReturnInfo(ObjName);
                    if(ObjNameInfo.clip != null)
                    {
                        Delay = ObjNameInfo.clip.length;
                    }
                    else
                    {
                        Debug.LogError("Sound file " + btnObj.gObj.name + " NOT FOUND!!!");
                    }
                    bFromBeginning = true;
                }

                if(bFromBeginning)
                {
					// The int overload excludes the upper bound, giving 1 to 3; the loop below
					// increments before use.
					sndNum = Random.Range(1,MaxNumOfSounds);
                }
                else
                {
					sndNum = this.soundNum[btnObj.IndexInButtonGroup];
                }

                bool bRandomNum = true;

                // On the first press of each button in scenes whose name contains these markers,
                // clip 1 is forced and the search is skipped.
                if (firstTime[btnObj.gObj.name]) {
                    if (ButtonReactions_Select_Content.currentScaneName.Contains("CVETA") || ButtonReactions_Select_Content.currentScaneName.Contains("FIGURU")) {
                        firstTime[btnObj.gObj.name] = false;
                        sndNum = 1;
                        bRandomNum = false;
                        ObjInfo = "ObjectsInfo/" + btnObj.gObj.name + "_" + sndNum;
                    }
                }


                playedSoundInfo = null;
				bool bSoundOk = false;
                if (btnObj.gObj.name == "ZVEZDA" || btnObj.gObj.name == "ROMB") {
					sndNum = 1;
					ObjInfo = "ObjectsInfo/" + btnObj.gObj.name + "_" + sndNum;
				} else {
					if (bRandomNum) {
						// Tries up to four numbers, skipping the last played one and wrapping past
						// 4; with last 2 and sndNum 1 it goes 2, then 3, and stops if that clip
						// exists.
						while (cntr < MaxNumOfSounds && !bSoundOk) {
							sndNum++;
							if (sndNum == numOfLastPlayedSound [btnObj.gObj.name])
								sndNum += 1;
							if (sndNum > MaxNumOfSounds)
								sndNum = 1;
							if (sndNum == numOfLastPlayedSound [btnObj.gObj.name])
								sndNum += 1;
							ObjInfo = "ObjectsInfo/" + btnObj.gObj.name + "_" + sndNum;
							bSoundOk = SoundObject.bSoundExists (ObjInfo);
							cntr++;
						}
					}
				}
					


			   numOfLastPlayedSound[btnObj.gObj.name] = sndNum;
                // Waits out the name clip plus 0.2 seconds so the info clip does not overlap it.
                yield return new WaitForSeconds(Delay + 0.2f);
                lastInfoTime = currentTime;
                playedSoundInfo = SoundObject.PlaySound_ReturnInfo(ObjInfo);
                soundNum[btnObj.IndexInButtonGroup] = sndNum;
                if (playedSoundInfo.clip != null)
                {
					playingSound = true;
                    Delay = playedSoundInfo.clip.length;
                }

            }

            // Keeps the group locked until the info clip has finished plus 0.2 seconds.
            yield return new WaitForSeconds(Delay + 0.2f);
			playingSound = false;
            playingInfo = false;
            btnObj.BtnGroup.bLocked = false;
        }
    }
    void Update()
    {
        // Setup runs once, on the first frame, because the PlayButton group must already exist.
        if (!listenerAdded)
        {
			Messenger.AddListener<EngineObjects.ButtonObjParams>("ButtonClicked", this.ReactionsProcessor);
			Messenger.AddListener("GoToPreviousLevel", this.InterfaceReactions);
            Messenger.AddListener("Rate_App_Close", this.InterfaceReactions);
            listenerAdded = true;

            soundNum = new int[EngineObjects.ButtonsGroup.GroupsList[EngineObjects.ButtonGroupType.PlayButton].ButtonsInGroup.Count];

			EngineObjects.ButtonsGroup bg;

			bg = EngineObjects.ButtonsGroup.GroupsList[EngineObjects.ButtonGroupType.PlayButton];

			numOfLastPlayedSound = new System.Collections.Generic.Dictionary<string, int>();
            firstTime = new System.Collections.Generic.Dictionary<string, bool>();

			// Every button starts with last sound 1 and first-time set; Dictionary.Add throws if
			// two buttons share a name.
			foreach (EngineObjects.ButtonObjParams bObj in bg.ButtonsInGroup)
            {
				numOfLastPlayedSound.Add(bObj.gObj.name, 1);
                firstTime.Add(bObj.gObj.name, true);

                foreach (Transform child in bObj.gObj.transform) {
                    // Hides children whose name contains "_copy" in any letter case.
                    if (child.name.ToLower ().Contains ("_copy")) {
                        child.gameObject.SetActive (false);
                    }
                }
            }
            
            EngineObjects.ButtonsGroup.UnlockAllGroups();
            // Escape is ignored until the configured delay has passed.
            StartCoroutine(UnlockEsc());
        }

        if (_unlockEsc && Input.GetKeyDown(KeyCode.Escape))
        {
            // Consumes the current GUI event when one exists so the key press is not handled
            // again.
            if(Event.current != null)
                Event.current.Use();
            InterfaceReactions();
        }
    }
    void OnDestroy()
    {
        // Each listener is removed only if its event is still in the table.
        if (Messenger.eventTable.ContainsKey("ButtonClicked"))
            Messenger.RemoveListener<EngineObjects.ButtonObjParams>("ButtonClicked", this.ReactionsProcessor);
        if (Messenger.eventTable.ContainsKey("GoToPreviousLevel"))
            Messenger.RemoveListener("GoToPreviousLevel", this.InterfaceReactions);
        if (Messenger.eventTable.ContainsKey("Rate_App_Close"))
            Messenger.RemoveListener("Rate_App_Close", this.InterfaceReactions);
    }
}
