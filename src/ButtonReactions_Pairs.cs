/*
 * Runs a memory pairs mini-game in which a set of 6, 8 or 12 cards is shown face down, cards are
 * flipped two at a time, and matching pairs are cleared. On its first frame Update registers the
 * Messenger listeners and starts coroutines that load the saved set size, fill a pool of twelve
 * cube cards and create the celebration particles. The "SceneMovementFinished" message then leads
 * to GameBegins, which deals the first set. Clicks pass through CheckMouse to the ShowCard
 * coroutine, which uses PreviousCard, RotatedCardsCntr, Rotating_Cards and FixedObjects to resolve
 * each pair, and deals a new set after a celebration once every pair is cleared. Escape or a back
 * message goes through InterfaceReactions to ReturnBack, which saves the set size and switches to
 * the content selector scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EngineObjects;
using EnumLibrary;

public partial class ButtonReactions_Pairs : ButtonReactions
{
	/// <summary>
	/// Set on the first Update so the one-time setup runs only once. InterfaceReactions and
	/// StartReturnBack also check it, so a return can only start after that setup.
	/// </summary>
	private bool listenerAdded;

	/// <summary>
	/// Cleared once GameBegins has dealt the first set.
	/// </summary>
	private bool firstTime = true;
	
	/// <summary>
	/// Gates card clicks in Update and CheckMouse. It is cleared while a pair or a set change is
	/// being resolved, and ResetFlags sets it again.
	/// </summary>
	private bool cardClickAllowed;
	/// <summary>
	/// Stays false until GameBegins has dealt the first set. It gates the set-size buttons in
	/// ReactionsProcessor and card clicks in CheckMouse, and it is cleared again while a finished
	/// set is redealt.
	/// </summary>
	private bool changeSetAllowed;

	/// <summary>
	/// Cleared by InterfaceReactions when it hands control to the rate-this-app prompt.
	/// </summary>
	public bool bolRateThisAppRun = true;

	/// <summary>
	/// Number of cards in the active set (6, 8 or 12). It is loaded from and saved to the
	/// "PairsComplexity" preference.
	/// </summary>
	private int CurrentCardsSet;
	private int CardsSetNum_6 = 6;
	private int CardsSetNum_8 = 8;
	private int CardsSetNum_12 = 12;

	/// <summary>
	/// Card footprint for the current layout, taken from Size_x/Size_y. CardExtends, its half, is
	/// the half-size of the hit rectangle that CheckMouse tests around each card position.
	/// </summary>
	private Vector2 CardSize;
	private Vector2 CardExtends;


	private GameObject MainSceneObj;
	/// <summary>
	/// Holds the per-size layouts named "white_rocks_6", "white_rocks_8" and "white_rocks_12". Each
	/// child of a layout is a card slot.
	/// </summary>
	private GameObject parochki;
	private GameObject CardsSet;
	/// <summary>
	/// Pool for the twelve duplicated cube cards. CreateCardsSet moves them into slots, and
	/// ShowCard moves matched ones back here.
	/// </summary>
	private GameObject CUBES;
	/// <summary>
	/// Hidden container whose children are the picture templates. Each pair clones one of them
	/// twice.
	/// </summary>
	private GameObject PERSY;
	private GameObject Slider;
	private string PrevImageName = string.Empty;

	/// <summary>
	/// Slider x positions for 6, 8 and 12 cards, indexed by Game_TypesSelector.
	/// </summary>
	private float[] SliderPositions = new float[3]{-300, -39, 260};
	/// <summary>
	/// Maps each card slot to the name of its picture template. ShowCard uses the name to look for
	/// the same picture's clone on the other card.
	/// </summary>
	private Dictionary<GameObject, string> ImageOfObject;
	/// <summary>
	/// First card of the pair being flipped, or null between pairs.
	/// </summary>
	private GameObject PreviousCard;
	/// <summary>
	/// Pairs cleared in the current set. The set is complete when this reaches NumOfCardPairs,
	/// which is CardsSetNum / 2.
	/// </summary>
	private int FixedPairsCntr;
	private int NumOfCardPairs;

	/// <summary>
	/// Card width and height for the 6, 8 and 12 layouts. Together with Size_y they give CardSize
	/// and the picture scale.
	/// </summary>
	private float[] Size_x = new float[3] {607f, 520f, 467f};
	private float[] Size_y = new float[3] {566f, 486f, 437f};
	
	private List<GameObject>CardsList;

	/// <summary>
	/// Per-layout cube scale, chosen by screen type in AsyncInitGame and indexed by
	/// Game_TypesSelector. It must be set before SetParams runs.
	/// </summary>
	private float[]Scales;
	private float[]Scales_iPod4 = new float[3]{1.165f, 0.9f, 0.85f};
	private float[]Scales_iPod5 = new float[3]{1.165f, 0.9f, 0.75f};
	private float[]Scales_iPad = new float[3]{1.165f, 0.9f, 0.83f};
	private int ScaleSelector;
	private float CurrentScale;
	private float SliderPos;
	/// <summary>
	/// Layout index: 0, 1 or 2 for 6, 8 or 12 cards.
	/// </summary>
	private int Game_TypesSelector;
	/// <summary>
	/// Current set size as a string, compared against the numeric prefix of a pressed set-size
	/// button.
	/// </summary>
	private string PrevCardsSetType;

	/// <summary>
	/// Cube objects that are currently flipped face up.
	/// </summary>
	private List<GameObject> RotatedObjects = new List<GameObject>(); 
	/// <summary>
	/// The two cards of the pair being resolved. CheckMouse ignores clicks on them.
	/// </summary>
	private List<GameObject> Rotating_Cards = new List<GameObject>();
	private GameObject cubes_1;

	/// <summary>
	/// Number of cards flipped in the current pair, from 0 to 2. ResetFlags sets it back to 0.
	/// </summary>
	private int RotatedCardsCntr;
	/// <summary>
	/// Cards already matched in this set. They are skipped by the hit test in CheckMouse.
	/// </summary>
	private List<GameObject> FixedObjects;

	/// <summary>
	/// Playback speed of the flip animation. A lower value makes the flip last longer, as
	/// PlayAnimWithSound divides the clip length by it.
	/// </summary>
	public float animSpeed = 0.7f;
	
	public float appearingInterval = 0.2f;
	
	/// <summary>
	/// Vertical offset by which MoveScreenshotDown raises the screenshot before moving it back.
	/// </summary>
	private float diff;
	/// <summary>
	/// Particle objects filled by AsyncCreateParticles and used by the Show* celebration
	/// coroutines.
	/// </summary>
	private List<GameObject> _balls;
	private List<GameObject> _baloons;
	private List<GameObject> _confetti;
	/// <summary>
	/// Sound started by the last celebration. ReturnBack fades it out.
	/// </summary>
	private SoundObject.SoundInfo PlayedSoundInfo;

	/// <summary>
	/// The first frame locks every button group and registers listeners, each with a matching
	/// removal in OnDestroy. After that, a click is handled before Escape, because the Escape
	/// branch is an else.
	/// </summary>
	void Update()
	{
		if (!listenerAdded) {
			listenerAdded = true;
			changeSetAllowed = false;
			ButtonsGroup.LockAllGroups();
			Messenger.AddListener("GoToPreviousLevel", InterfaceReactions);
			Messenger.AddListener("Rate_App_Close", InterfaceReactions);
			Messenger.AddListener<ButtonObjParams>("ButtonClicked", ReactionsProcessor);
			Messenger.AddListener("SceneMovementFinished", StartGame);
			Messenger.AddListener("CameraMovementStarted", MoveScreenshotDown);
			// These three coroutines run side by side. GameBegins relies on AsyncInitGame having
			// already found parochki, CUBES and PERSY.
			StartCoroutine(AsyncCreateParticles());
			StartCoroutine(AsyncInitGame());
			StartCoroutine(UnlockEsc());
		}

		if ((InputMT.GetMouseButtonDown(0)) && cardClickAllowed) {
			CheckMouse();
		}
		else if (_unlockEsc && Input.GetKeyDown(KeyCode.Escape)) {
			Debug.Log("ESC_SKM");
			if (GameObject.Find(AppConfig.nameUIContainer).transform.childCount != 0) {
				_unlockEsc = false;
			}
			// Consumes the current GUI event so the key press is not handled again elsewhere in
			// the same pass.
			if (Event.current != null) {
				Event.current.Use();
			}
			InterfaceReactions();
		}
	}
	
	/// <summary>
	/// Each removal first checks the event table, so only events that still have an entry are
	/// touched.
	/// </summary>
	void OnDestroy()
	{
		//Actions to be taken until the level is unloaded to avoid errors while/after loading	
		if (Messenger.eventTable.ContainsKey("ButtonClicked")) {
			Messenger.RemoveListener<ButtonObjParams>("ButtonClicked", ReactionsProcessor);
		}
		
		if (Messenger.eventTable.ContainsKey("SceneMovementFinished")) {
			Messenger.RemoveListener("SceneMovementFinished", StartGame);
		}
		
		if (Messenger.eventTable.ContainsKey("GoToPreviousLevel")) {
			Messenger.RemoveListener("GoToPreviousLevel", InterfaceReactions);
		}
		
		if (Messenger.eventTable.ContainsKey("CameraMovementStarted")) {
			Messenger.RemoveListener("CameraMovementStarted", MoveScreenshotDown);
		}
		
		if (Messenger.eventTable.ContainsKey("Rate_App_Close")) {
			Messenger.RemoveListener("Rate_App_Close", InterfaceReactions);
		}
	}

	//-----------------------------Coroutines-----------------
	private IEnumerator AsyncInitGame()
	{
		RotatedCardsCntr = 0;

		// PlayerPrefs returns 0 when no value has been saved, so the 6-card set is the default for
		// a first run.
		int LastComplexity = PlayerPrefs.GetInt("PairsComplexity");
		MainSceneObj = GameObject.Find("MainSceneObject");

		GameObject white_rocks_12 = EngineUtils.GetChild(MainSceneObj.transform, "white_rocks_12");
		// iPad and iPod4 screens use the iPad scales and reset the 12-card layout to unit scale.
		// Every other screen uses the iPod5 scales and keeps the layout's own scale.
		switch (DeviceObj.DeviceScreen) {
			case DeviceObj.ScreenType.iPad:
			case DeviceObj.ScreenType.iPod4:
				Scales = Scales_iPad;
				white_rocks_12.transform.localScale = Vector3.one;
				break;
			default:
				Scales = Scales_iPod5;
				break;
		}

		Slider = EngineUtils.GetChild(MainSceneObj.transform, "active_position");

		if (LastComplexity > 0) {
			CurrentCardsSet = LastComplexity;
		} else {
			CurrentCardsSet = CardsSetNum_6;
		}

		// SetParams fills SliderPos, which the next lines apply to the slider.
		SetParams(CurrentCardsSet);
		Vector3 pos = Slider.transform.position;
		pos.x = SliderPos;
		Slider.transform.position = pos;

		parochki = EngineUtils.GetChild(MainSceneObj.transform, "parochki");
		CUBES = EngineUtils.GetChild(MainSceneObj.transform, "CUBES");
		PERSY = EngineUtils.GetChild(MainSceneObj.transform, "PERSY");
		PERSY.SetActive(false);
		
		GameObject levels_copy_2 = EngineUtils.GetChild(MainSceneObj.transform, "levels_copy_2");
		pos = levels_copy_2.transform.position;
		
		// Places levels_copy_2 4.5% of the screen height below the top edge. For example, a top of
		// 500 and a height of 1000 give 455.
		pos.y = DeviceObj.WorldScreenRect.max.y - 0.045f * DeviceObj.WorldScreenRect.height;
		levels_copy_2.transform.position = pos;
		
		yield return null;

		GameObject cubes_prefab = Instantiate(Resources.Load("Prefabs/cubes_prefab")) as GameObject;

		yield return null;
		// The template is deactivated before it is cloned, so the twelve copies start inactive.
		// Once they are made, the template itself is destroyed.
		DuplicateCubes(cubes_prefab);
		UnityEngine.Object.Destroy(cubes_prefab);
	}

	/// <summary>
	/// Runs when the scene transition reports "SceneMovementFinished".
	/// </summary>
	private void StartGame()
	{
		ButtonObj.bAllowSingleClick = false;
		
		StartCoroutine(GameBegins());
	}

	/// <summary>
	/// Raises the scene screenshot by diff, then hands it to MovingObj to move it back to its
	/// starting height.
	/// </summary>
	private void MoveScreenshotDown()
	{
		GameObject backGO = SceneMoverObj.ScreenShotObj;
		Vector3 pos = backGO.transform.position;
		pos.y += diff;
		backGO.transform.position = pos;
		float delay = 1;
		
		MovingObj.CreateMovingObject(backGO, new Vector3(pos.x, pos.y - diff, pos.z), false, true, delay);
	}

	private bool _unlockEsc = false;
	
	/// <summary>
	/// Escape handling stays off for EngineConfig.timeWaitingUnlockEsc seconds, both after the
	/// scene loads and after each return.
	/// </summary>
	IEnumerator UnlockEsc()
	{
		yield return new WaitForSeconds(EngineConfig.timeWaitingUnlockEsc);
		
		_unlockEsc = true;
	}
	
	/// <summary>
	/// Reached from Escape, "GoToPreviousLevel" and "Rate_App_Close". On a first start, or when the
	/// counter hits one of the rate thresholds, the rate prompt is shown. Otherwise the counter is
	/// incremented and the return runs.
	/// </summary>
	private void InterfaceReactions()
	{
		_unlockEsc = false;
		if (EngineScript.firstStart > 0 || EngineScript.runRateThisApp == EngineScript.counterRateThisApp || EngineScript.runRateThisAppless == EngineScript.counterRateThisApp) {
			EngineScript.RateThisAppBack(this);
			bolRateThisAppRun = false;
		} else {
			EngineScript.counterRateThisApp++;

			// Before the first Update has run, nothing has been set up, so the return is skipped.
			if (listenerAdded) {			
				ButtonsGroup.LockAllGroups();
				StopAllCoroutines();
				MovingObj.StopAll();
				StartCoroutine(ReturnBack());
			}
		}
	}

	/// <summary>
	/// Runs the same return sequence as the else branch of InterfaceReactions, for callers outside
	/// this class.
	/// </summary>
	public override void StartReturnBack()
	{
		if (listenerAdded) {			
			ButtonsGroup.LockAllGroups();
			StopAllCoroutines();
			MovingObj.StopAll();
			StartCoroutine(ReturnBack());
		}
	}
	
	/// <summary>
	/// Waits until any "RateThisApp(Clone)" object is gone, then starts a rightward scene move. It
	/// removes particles, effects and sound, saves the set size, and broadcasts "SetNewScene" for
	/// "Select_Content".
	/// </summary>
	private IEnumerator ReturnBack()
	{
		yield return new WaitForSeconds(0.35f);
	
		yield return new WaitWhile(() => GameObject.Find("RateThisApp(Clone)") != null);
		
		GameObject SceneMoverSubObj = SceneMoverObj.CreateSceneMoverObj(SceneMoverObj.MovingDirection.Right);
		SceneMoverObj SubObj = SceneMoverSubObj.GetComponent<SceneMoverObj>();
		yield return new WaitForSeconds(EngineConfig.timeWaitingReturnBack);

		DestroyParticles();

		SubObj.Activate();
		// Saved here so that the next AsyncInitGame reopens the same set size.
		PlayerPrefs.SetInt("PairsComplexity", CurrentCardsSet);
		float FadeTime = 0.3f;

		if (null != PlayedSoundInfo) {
			SoundObject.FadeSound(PlayedSoundInfo, 0, FadeTime);
		}
		
		if (EngineScript.Effects != null && EngineScript.Effects.Count > 0) {
			foreach (GameObject go in EngineScript.Effects) {
				UnityEngine.Object.Destroy(go);
			}
			EngineScript.Effects.Clear();
		}	
		
		// The wait covers the 0.3 s sound fade plus a 0.25 s margin.
		yield return new WaitForSeconds(FadeTime + 0.25f);
		EngineScript.SceneDescriptor.GameType = ScreenType.ContentSelector;
		EngineScript.levelsChangeDirection = false;
		ButtonReactions_Menu_Start.ResetMusicButton(string.Empty);
		Messenger.Broadcast<string, bool>("SetNewScene", "Select_Content", false);

		string timeEvent = "MiniGame";

		var eventData = new Dictionary<string, object>();
		
		eventData.Add("fullName", EngineScript.SceneDescriptor.fullGameName);
		eventData.Add("timeSinceStartup", Time.realtimeSinceStartup);
		// Time spent in this game. For example, 130 s since startup minus a game start at 100 s
		// gives 30.
		eventData.Add("timeSinceGame", Time.realtimeSinceStartup - EngineScript.SceneDescriptor.timeSinceStartGame);
		
		UnityEngine.Analytics.Analytics.CustomEvent(timeEvent, eventData);
		
		StartCoroutine(UnlockEsc());
	}

	/// <summary>
	/// SetParams runs again before dealing so the layout index, scale and slider position match
	/// CurrentCardsSet. Set changes are allowed only after the deal.
	/// </summary>
	private IEnumerator GameBegins()
	{
		yield return new WaitForSeconds(0.25f);
		SetParams(CurrentCardsSet);
		yield return null;
		CreateCardsSet(CurrentCardsSet);
		yield return null;
		firstTime = false;
		changeSetAllowed = true;
	}
	
	/// <summary>
	/// Flips one card and resolves the pair. On the first click, PreviousCard becomes this card and
	/// RotatedCardsCntr becomes 1; after the flip, clicks unlock and the coroutine exits. On the
	/// second click the counter becomes 2 and the two cards are compared; after a match or a
	/// turn-back, ResetFlags clears the pair.
	/// </summary>
	private IEnumerator ShowCard(GameObject gObj)
	{
		if (PreviousCard == gObj) {
			yield break;
		}
		bool bPrevCardIsNull = false;
		if (PreviousCard == null) {
			bPrevCardIsNull = true;
		}
		// A null PreviousCard when a flip has already been counted means the pair state is not at
		// its start, so the click is dropped.
		if (bPrevCardIsNull && RotatedCardsCntr > 0) {
			yield break;
		}
		if (RotatedCardsCntr == 0) {
			PreviousCard = gObj;
		}
		RotatedCardsCntr++;
		
		GameObject cubes = EngineUtils.GetChild(gObj.transform, "cubes");
		bool bCardsAreSimilar = false;
		GameObject img = EngineUtils.GetChild(gObj.transform, "front_side");
		AlphaObj.SetAlpha(img, 1, true);
		SoundObject.PlaySound("Service/AudioSingleClick", 1, 1, false, false);
		
		// The length is signed by playback direction, hence Abs. It is 0 when an animation is
		// already playing, which shortens the wait to 0.2 s.
		float anim_length = Mathf.Abs(PlayAnimWithSound(cubes, "CUBES_2", animSpeed));
		RotatedObjects.Add(cubes);
		yield return new WaitForSeconds(anim_length + 0.2f);
		if (RotatedCardsCntr > 1) {
			Rotating_Cards.Clear();
			Rotating_Cards.Add(gObj);
			Rotating_Cards.Add(PreviousCard);
		}

		if (bPrevCardIsNull) {
			PreviousCard = gObj;
			cardClickAllowed = true;
			ButtonsGroup.UnlockAllGroups();
			yield break;
		}
		if (RotatedCardsCntr > 1) {
			img = EngineUtils.GetChild(gObj.transform, "front_side");
			// Instantiate appends "(Clone)" to names. So the first card holds this card's picture
			// exactly when a child named after this card's template plus "(Clone)" is found on it.
			string ImgName = ImageOfObject[gObj];
			GameObject ImgObj = EngineUtils.GetChild(PreviousCard.transform, ImgName + "(Clone)");
			bCardsAreSimilar = ImgObj != null;
		}
		GameObject FirstCard = PreviousCard;
		if (bCardsAreSimilar) {
			// Matched cards join FixedObjects so CheckMouse no longer hits them.
			FixedObjects.Add(gObj);
			FixedObjects.Add(FirstCard);
			cardClickAllowed = false;
			float HidingInterval = 0.35f;
			yield return new WaitForSeconds(0.5f);
			// Clears the pair state before the fade, so new clicks are accepted while the stars
			// play.
			ResetFlags();
			AlphaObj.CreateAlphaObj(gObj, 0, true, HidingInterval);
			AlphaObj.CreateAlphaObj(FirstCard, 0, true, HidingInterval);
			
			GameObject StarsParent = new GameObject("StarsParent");
			StarsParent.transform.position = gObj.transform.position;
			Messenger.Broadcast<GameObject, EffectsObj.EffectType, EffectsObj.StarSize>("ShowEffect", StarsParent, EffectsObj.EffectType.Stars, EffectsObj.StarSize.Medium);
			
			StarsParent = new GameObject("StarsParent");
			StarsParent.transform.position = FirstCard.transform.position;
			Messenger.Broadcast<GameObject, EffectsObj.EffectType, EffectsObj.StarSize>("ShowEffect", StarsParent, EffectsObj.EffectType.Stars, EffectsObj.StarSize.Medium);
			
			SoundObject.PlaySound("GameFinished", 1, 1, false, false);
			yield return new WaitForSeconds(HidingInterval + 0.1f);
			
			Animation anim = cubes.GetComponent<Animation>();
			anim.Stop();
			int idx = RotatedObjects.IndexOf(cubes);
			if (idx >= 0) {
				RotatedObjects.RemoveAt(idx);
			}
			
			if (FirstCard != null) {
				cubes = EngineUtils.GetChild(FirstCard.transform, "cubes");
				Animation anim1 = cubes.GetComponent<Animation>();
				anim1.Stop();
				idx = RotatedObjects.IndexOf(cubes);
				if (idx >= 0) {
					RotatedObjects.RemoveAt(idx);
				}
			}
			
			Transform cube;
			// The slot's first child is the cube card that CreateCardsSet moved in. Moving it back
			// to CUBES makes it available to the next deal.
			if (gObj.transform.childCount > 0) {
				cube = gObj.transform.GetChild(0);
				cube.transform.parent = CUBES.transform;
			}
			
			if (FirstCard != null) {
				if (FirstCard.transform.childCount > 0) {
					cube = FirstCard.transform.GetChild(0);
					cube.transform.parent = CUBES.transform;
				}
			}

			FixedPairsCntr++;

			// Once every pair is cleared, waits for a full celebration and then deals a new set of
			// the same size.
			if (FixedPairsCntr >= NumOfCardPairs) {
				yield return StartCoroutine(PlayFinalSound());
				
				changeSetAllowed = false;
				CreateCardsSet(CurrentCardsSet);
			}
		}
		else {
			// On a mismatch, waits 0.5 s, then plays the flip backwards at speed -1 on both cards
			// to turn them face down.
			cardClickAllowed = false;
			yield return new WaitForSeconds(0.5f);
			
			ResetFlags();

			anim_length = Mathf.Abs(PlayAnimWithSound(cubes, "CUBES_2", -1.0f));
			
			int idx = RotatedObjects.IndexOf(cubes);
			if (idx >= 0) {
				RotatedObjects.RemoveAt(idx);
			}
			
			if (FirstCard != null) {
				cubes = EngineUtils.GetChild(FirstCard.transform, "cubes");
				PlayAnimWithSound(cubes, "CUBES_2", -1.0f);
				if (idx >= 0) {
					idx = RotatedObjects.IndexOf(cubes);
					RotatedObjects.RemoveAt(idx);
				}
			}
			
			yield return new WaitForSeconds(anim_length + 0.1f);
		}

		yield return new WaitForSeconds(0.2f);
		ButtonsGroup.UnlockAllGroups();
		Rotating_Cards.Clear();
	}

	/// <summary>
	/// Special buttons switch the set size. The size is read from the button name before the first
	/// underscore, so "12_x" gives 12, and the prefix must be numeric because int.Parse is used.
	/// Pressing the current size only restores input.
	/// </summary>
	private void ReactionsProcessor(ButtonObjParams btnObj)
	{
		if (btnObj.ButtonGroupType == ButtonGroupType.Special) {
			if (changeSetAllowed) {
				ButtonsGroup.LockAllGroups();
				cardClickAllowed = false;
				SoundObject.PlaySound("Service/AudioSingleClick", 1, 1, false, false);
				string[] spl = btnObj.gObj.name.Split("_".ToCharArray());
				if (spl[0] == PrevCardsSetType) {
					ButtonsGroup.UnlockAllGroups();
					cardClickAllowed = true;
				}
				else {
					// Stops every coroutine of this behaviour, including a ShowCard in progress,
					// before the set changes.
					StopAllCoroutines();
					StartCoroutine(ChangeCardsSet(int.Parse(spl[0])));
				}
			}
		}
	}
	
	/// <summary>
	/// Makes twelve copies, enough for the largest set, and names them from the text before the
	/// first underscore. For example, "cubes_prefab(Clone)" gives "cubes_1" through "cubes_12".
	/// </summary>
	private void DuplicateCubes  (GameObject Original)
	{
		Original.SetActive(false);
		string[] spl = Original.name.Split("_".ToCharArray());
		string name = spl[0] + "_";
		Transform parent = CUBES.transform;
		for (int i = 1; i <= 12; i++) {
			GameObject dupl = Instantiate(Original, Original.transform.position, Original.transform.rotation);
			dupl.name = name + i.ToString();
			dupl.transform.parent = parent;
		}
	}

	/// <summary>
	/// Maps 6, 8 and 12 to layout indexes 0, 1 and 2. Any other value leaves Game_TypesSelector
	/// unchanged. It then reads the scale and slider position for that index.
	/// </summary>
	private void SetParams(int NumOfCards)
	{
		switch (NumOfCards) {
			case 6:
				Game_TypesSelector = 0;
				break;
			case 8:
				Game_TypesSelector = 1;
				break;
			case 12:
				Game_TypesSelector = 2;
				break;
		}
		CurrentScale = Scales[Game_TypesSelector];
		SliderPos = this.SliderPositions[Game_TypesSelector];
	}
	
	/// <summary>
	/// Resets the per-set state and activates the layout. It moves one pooled cube, hidden and
	/// scaled, into each slot, then deals the pictures and starts CardsAppear. Each pair uses up
	/// one template and two slots, so the layout needs CardsSetNum slots and PERSY needs at least
	/// CardsSetNum / 2 children.
	/// </summary>
	private void CreateCardsSet(int CardsSetNum)
	{
		FixedObjects = new List<GameObject>();
		PrevCardsSetType = CardsSetNum.ToString();
		FixedPairsCntr = 0;
		ImageOfObject = new Dictionary<GameObject, string>();
		string pref = "white_rocks_" + (CardsSetNum);
		CardsSet = EngineUtils.GetChild(parochki.transform, pref);
		CardsSet.SetActive(true);
		
		CardSize = new Vector2(Size_x[Game_TypesSelector], Size_y[Game_TypesSelector]);
		CardExtends = CardSize / 2;

		Transform tr = CUBES.transform;
		List<GameObject> FrontSides = new List<GameObject>();
		for (int i = 0; i < CardsSet.transform.childCount; i++) {
			Transform t = CardsSet.transform.GetChild(i);
			// Always takes child 0, because reparenting removes that cube from the pool and the
			// next one moves up.
			Transform tr_copy = tr.GetChild(0);
			tr_copy.localScale = new Vector3(CurrentScale, CurrentScale, 1.0f);
			AlphaObj.SetAlpha(tr_copy.gameObject, 0.0f, true);
			tr_copy.parent = t;
			tr_copy.transform.localPosition = Vector3.zero;
			GameObject FrontSide = EngineUtils.GetChild(tr_copy, "front_side");
			
			if (FrontSide != null) {
				for (int j = 0; j < FrontSide.transform.childCount; j++) {
					Transform FrSideChld = FrontSide.transform.GetChild(j);
					FrSideChld.parent = null;
					Destroy(FrSideChld.gameObject);
				}
			}
			
			FrontSides.Add(tr_copy.gameObject);
		}

		List<GameObject> CardTypes = new List<GameObject>();
		
		foreach (Transform child in PERSY.transform) {
			CardTypes.Add(child.gameObject);
		}

		NumOfCardPairs = CardsSetNum / 2;
		int FrontIdx = 0;
		int BackIdx = 0;
		for (int i = 0; i < NumOfCardPairs; i++) {
			FrontIdx = UnityEngine.Random.Range(0, FrontSides.Count);
			FrontIdx = FrontIdx % FrontSides.Count;

			BackIdx = UnityEngine.Random.Range(0, CardTypes.Count);
			BackIdx = BackIdx % CardTypes.Count;

			GameObject go = CardTypes[BackIdx];
			string name = go.name;

			float scale = 1.0f;
			MeshFilter mf = go.GetComponent<MeshFilter>();
			Mesh mesh = mf.mesh;
			
			// Fits the picture's longer side to the card. For example, in the 8-card layout a wide
			// template whose mesh is 200 wide gives 520 / 200 = 2.6, then 1.82 after the 0.7
			// factor.
			if (go.GetComponent<Renderer>().bounds.extents.x > go.GetComponent<Renderer>().bounds.extents.y) {
				scale = CardSize.x / mesh.bounds.size.x;
			}
			else {
				scale = CardSize.y / mesh.bounds.size.y;
			}
			scale *= 0.7f;
			
			// The 6-card layout shrinks pictures by a further 0.85. For example, 607 / 200 × 0.7 ×
			// 0.85 ≈ 1.81.
			if (Game_TypesSelector == 0) {
				scale *= 0.85f;
			}
			
			GameObject FrontSideCard = FrontSides[FrontIdx];
			GameObject front_side = EngineUtils.GetChild(FrontSideCard.transform, "front_side");
			
			GameObject CardGO = GameObject.Instantiate<GameObject>(go);

			AlphaObj.SetAlpha(CardGO, 0.0f, true);

			CardGO.transform.parent = front_side.transform;
			// The key is the slot, which is the cube's parent. This is the object that CheckMouse
			// passes to ShowCard.
			ImageOfObject.Add(FrontSideCard.transform.parent.gameObject, name);
			CardGO.transform.localScale = new Vector3(scale, scale, 1.0f);
			CardGO.transform.localPosition = new Vector3(0, 0, -5.0f);
			FrontSideCard.SetActive(true);
			
			FrontSides.RemoveAt(FrontIdx);
			
			FrontIdx = UnityEngine.Random.Range(0, FrontSides.Count);
			FrontIdx = FrontIdx % FrontSides.Count;

			FrontSideCard = FrontSides[FrontIdx];
			front_side = EngineUtils.GetChild(FrontSideCard.transform, "front_side");

			CardGO = GameObject.Instantiate<GameObject>(go);
			AlphaObj.SetAlpha(CardGO, 0.0f, true);

			CardGO.transform.parent = front_side.transform;
			
			ImageOfObject.Add(FrontSideCard.transform.parent.gameObject, name);
			CardGO.transform.localScale = new Vector3(scale, scale, 1.0f);
			CardGO.transform.localPosition = new Vector3(0, 0, -5.0f);
			FrontSideCard.SetActive(true);
			
			FrontSides.RemoveAt(FrontIdx);
			
			// Removing the template keeps any picture from appearing in more than one pair.
			CardTypes.RemoveAt(BackIdx);
		}

		foreach (Transform CardNum in CardsSet.transform) {
			GameObject cubes = EngineUtils.GetChild(CardNum, "cubes");
			
			if (cubes != null) {
				// At speed -300 the flip clip plays from its end about 300 times faster, so every
				// card turns face down almost at once.
				PlayAnimWithSound(cubes, "CUBES_2", -300f);
			}
		}

		StartCoroutine(CardsAppear(CardsSet));
	}
	
	/// <summary>
	/// Ends the current pair: clicks are allowed, the flip count is zero, and no first card is
	/// held.
	/// </summary>
	private void ResetFlags()
	{
		cardClickAllowed = true;
		RotatedCardsCntr = 0;
		PreviousCard = null;
	}
	
	/// <summary>
	/// Tests the click point against a CardExtends rectangle around each unmatched slot and stops
	/// at the first hit. For example, with 8-card extents of 260 and a card at x = 100, any x from
	/// -160 to 360 is inside. A flip starts only for a card not already in the pair and while fewer
	/// than two are flipped.
	/// </summary>
	private void CheckMouse()
	{
		if (!cardClickAllowed) {
			return;
		}
		if (!changeSetAllowed) {
			return;
		}
		
		Vector3 pos = Camera.main.ScreenToWorldPoint(InputMT.mousePosition);

		int idx = 0;
		foreach (Transform card in CardsSet.transform) {
			if (!FixedObjects.Contains(card.gameObject)) {
				Vector3 card_pos = card.position;
				
				if ((pos.x >= card_pos.x - CardExtends.x) && (pos.x <= card_pos.x + CardExtends.x)
				    && (pos.y >= card_pos.y - CardExtends.y) && (pos.y <= card_pos.y + CardExtends.y)) {
					if (PreviousCard != card.gameObject && !Rotating_Cards.Contains(card.gameObject) && RotatedCardsCntr < 2) {
						if (RotatedCardsCntr > 1) {
							cardClickAllowed = false;
						}
						StartCoroutine(ShowCard(card.gameObject));
					}
					break;
				}
				idx++;
			}
		}
	}

	/// <summary>
	/// Returns 0 and does nothing when gObj is null, when the named clip is missing, or when a
	/// state checked before the match, or the match itself, is playing. Otherwise it plays the clip
	/// alone, plays the sound with the clip's name, and returns length / |speed| with the sign of
	/// speed. For example, 1.4 s at 0.7 gives 2.0, and at -1 it gives -1.4.
	/// </summary>
	private float PlayAnimWithSound(GameObject gObj, string animName, float _anim_speed = 1.0f)
	{
		if (gObj == null) {
			return 0.0f;
		}

		Animation anim = gObj.GetComponent<Animation>();

		AnimationState state = null;
		foreach (AnimationState t_state in anim) {
			if (anim.IsPlaying(t_state.name)) {
				return 0.0f;
			}
			
			if (t_state.name == animName) {
				state = t_state;
				break;
			}
		}

		if (state == null) {
			return 0.0f;
		}
		
		// isTime stays false, so the speed is used as given and the length is state.length /
		// |speed|.
		float speed = _anim_speed;
		bool isTime = false;
		float volume = 1.0f;
		float startTime = 0.0f;
		state.enabled = true;

		if (isTime) {
			speed = 1f / speed;
			speed *= state.length;
		}

		state.speed = speed;
		state.time = startTime;

		// Backward playback starts at the clip's end so it runs the whole clip in reverse.
		if (speed < 0f) {
			state.time = state.length;
		}
		
		float anim_length = 0.0f;

		if (isTime) {
			anim_length = Mathf.Abs(1.0f / speed);
		}
		else {
			anim_length = state.length / Mathf.Abs(speed);
		}
		
		anim_length *= Mathf.Sign(speed);

		anim.Play(animName, PlayMode.StopAll);
		
		SoundObject.PlaySound(state.name, volume, 1, false, false);
		
		return anim_length;
	}

	/// <summary>
	/// Creates the particles 2.5 s after start, one kind per frame. It stops early if
	/// DestroyParticles has run in the meantime.
	/// </summary>
	private IEnumerator AsyncCreateParticles()
	{
		yield return new WaitForSeconds(2.5f);
		if (_isDestroyParticles) {
			yield break;
		}

		GameObject mainGO = GameObject.Find("MainSceneObject");

		_balls = ServiceFunctions.CreateParticles(ParticliesKind.Balls, mainGO);	
		
		yield return null;
		if (_isDestroyParticles) {
			yield break;
		}
		
		_baloons = ServiceFunctions.CreateParticles(ParticliesKind.Baloons, mainGO);	
		
		yield return null;
		if (_isDestroyParticles) {
			yield break;
		}
		
		_confetti = ServiceFunctions.CreateParticles(ParticliesKind.Confetti, mainGO);
	}

	private bool _isDestroyParticles = false;

	/// <summary>
	/// Setting the flag first stops an AsyncCreateParticles that has not finished from creating
	/// more after this.
	/// </summary>
	private void DestroyParticles()
	{
		_isDestroyParticles = true;
		
		if (_balls != null) {
			for (int i = 0; i < _balls.Count; i++) {
				Destroy(_balls[i]);
			}
		}
		
		if (_baloons != null) {
			for (int i = 0; i < _baloons.Count; i++) {
				Destroy(_baloons[i]);
			}
		}
		
		if (_confetti != null) {
			for (int i = 0; i < _confetti.Count; i++) {
				Destroy(_confetti[i]);
			}
		}
	}
	
	/// <summary>
	/// Drops each confetti piece from above the top edge to below the bottom, with a position
	/// bounce and a rotation bounce, staggered by 0.01 to 0.05 s. The start x is shifted left by
	/// width × 0.4 / 3, for example about 133 for a width of 1000. It relies on
	/// AsyncCreateParticles having filled _confetti.
	/// </summary>
	private IEnumerator ShowConfetti()
	{
		float ObjectsZ = Camera.main.transform.position.z + 20;
		float x_shift = -DeviceObj.WorldScreenRect.width * 0.4f;
		
		PlayedSoundInfo = SoundObject.PlaySound_ReturnInfo("win_confetti");
		
		for (int i = 0; i < _confetti.Count; i++) {
			GameObject confetti = _confetti[i];
			
			confetti.transform.localScale = Vector3.one * UnityEngine.Random.Range(1.0f, 0.7f);
			float Amplitude = UnityEngine.Random.Range(15.0f, 30.0f);

			confetti.transform.position = new Vector3(x_shift / 3 + UnityEngine.Random.Range(DeviceObj.WorldScreenRect.xMin + confetti.GetComponent<Renderer>().bounds.extents.x,
				DeviceObj.WorldScreenRect.xMax - confetti.GetComponent<Renderer>().bounds.extents.x),
				DeviceObj.WorldScreenRect.yMax + confetti.GetComponent<Renderer>().bounds.extents.y + 20, ObjectsZ);

			float xFinalShift = UnityEngine.Random.Range(-1 * x_shift, -3.5f * x_shift);

			Vector3 pos = new Vector3(confetti.transform.position.x, DeviceObj.WorldScreenRect.yMin - confetti.GetComponent<Renderer>().bounds.extents.y - 20, ObjectsZ);
			float Interval = UnityEngine.Random.Range(1, 1.5f);
			MovingObj.CreateMovingObject(confetti, pos, false, true, Interval);
			float nCycles = UnityEngine.Random.Range(1.5f, 3.0f);

			float Decrement = UnityEngine.Random.Range(0.5f, 1.5f);
			BouncingObj bncObj = new BouncingObj(confetti, nCycles, Amplitude, Interval, Decrement, Vector3.zero, 1);
			
			Amplitude = UnityEngine.Random.Range(45f, 60f);
			bncObj = new BouncingObj(confetti, nCycles, Amplitude, Interval, Decrement, Vector3.zero, 1,
				BouncingObj.BounceParam.Rotation);

			float delay = UnityEngine.Random.Range(0.01f, 0.05f);
			yield return new WaitForSeconds(delay);
		}

		yield return new WaitForSeconds(1.0f);
	}

	/// <summary>
	/// Moves each ball from below the bottom edge to above the top, with position and rotation
	/// bounces. Start x is shifted left the same way as the confetti.
	/// </summary>
	private IEnumerator ShowBalls()
	{
		float ObjectsZ = Camera.main.transform.position.z + 20;
		float x_shift = -DeviceObj.WorldScreenRect.width * 0.4f;
		
		PlayedSoundInfo = SoundObject.PlaySound_ReturnInfo("win_bubbles");
		
		for (int i = 0; i < _balls.Count; i++) {
			GameObject gObj = _balls[i];
			
			gObj.transform.localScale = Vector3.one * UnityEngine.Random.Range(1.0f, 0.7f);
			
			gObj.transform.position = new Vector3(x_shift / 3 + UnityEngine.Random.Range(DeviceObj.WorldScreenRect.xMin + gObj.GetComponent<Renderer>().bounds.extents.x,
				DeviceObj.WorldScreenRect.xMax - gObj.GetComponent<Renderer>().bounds.extents.x),
				DeviceObj.WorldScreenRect.yMin - gObj.GetComponent<Renderer>().bounds.extents.y - 20, ObjectsZ);
			
			float xFinalShift = UnityEngine.Random.Range(-1 * x_shift, -3.5f * x_shift);
			
			Vector3 pos = new Vector3(gObj.transform.position.x, DeviceObj.WorldScreenRect.yMax + gObj.GetComponent<Renderer>().bounds.extents.y + 20, ObjectsZ);
			float Interval = UnityEngine.Random.Range(1, 1.5f);
			MovingObj.CreateMovingObject(gObj, pos, false, true, Interval);

			float nCycles = UnityEngine.Random.Range(0.5f, 1.5f);
			float Amplitude = UnityEngine.Random.Range(15.0f, 30.0f);
			float Decrement = UnityEngine.Random.Range(0.5f, 1.5f);
			BouncingObj bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval, Decrement, Vector3.zero, 1);
			
			Amplitude = UnityEngine.Random.Range(45f, 60f);
			bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval, Decrement, Vector3.zero, 1,
				BouncingObj.BounceParam.Rotation);
			
			float delay = UnityEngine.Random.Range(0.01f, 0.05f);
			yield return new WaitForSeconds(delay);
		}
		
		yield return new WaitForSeconds(1.0f);
	}

	/// <summary>
	/// Starts each balloon one full x_shift to the left, below the screen. It ends 350 units above
	/// the top and drifts right by 1 to 3.5 times |x_shift|, for example 400 to 1400 for a width of
	/// 1000.
	/// </summary>
	private IEnumerator ShowBaloons()
	{
		float ObjectsZ = Camera.main.transform.position.z + 20;
		float x_shift = -DeviceObj.WorldScreenRect.width * 0.4f;
		
		PlayedSoundInfo = SoundObject.PlaySound_ReturnInfo("win_balloon");
		
		for (int i = 0; i < _baloons.Count; i++) {
			GameObject gObj = _baloons[i];
			
			gObj.transform.localScale = Vector3.one * UnityEngine.Random.Range(1.0f, 2.0f);
			float Amplitude = UnityEngine.Random.Range(15.0f, 30.0f);

			gObj.transform.position = new Vector3(x_shift + UnityEngine.Random.Range(DeviceObj.WorldScreenRect.xMin + gObj.GetComponent<Renderer>().bounds.extents.x,
				DeviceObj.WorldScreenRect.xMax - gObj.GetComponent<Renderer>().bounds.extents.x),
				DeviceObj.WorldScreenRect.yMin - gObj.GetComponent<Renderer>().bounds.extents.y - 20, ObjectsZ);

			float xFinalShift = UnityEngine.Random.Range(-1 * x_shift, -3.5f * x_shift);

			Vector3 pos = new Vector3(gObj.transform.position.x + xFinalShift, DeviceObj.WorldScreenRect.yMax + gObj.GetComponent<Renderer>().bounds.extents.y + 350, ObjectsZ);

			float Interval = UnityEngine.Random.Range(1, 1.5f);
			MovingObj.CreateMovingObject(gObj, pos, false, true, Interval);
			float nCycles = UnityEngine.Random.Range(1.5f, 3.0f);
			float Decrement = UnityEngine.Random.Range(0.5f, 1.5f);
			BouncingObj bncObj = new BouncingObj(gObj, nCycles, Amplitude, Interval - 0.15f, Decrement, Vector3.zero, 1);

			float delay = UnityEngine.Random.Range(0.05f, 0.15f);
			yield return new WaitForSeconds(delay);
		}
		
		yield return new WaitForSeconds(1.0f);
	}

	private int showCntr = 0;
	private AudioClip aClip;

	/// <summary>
	/// Rotates through the three celebrations in the order balloons, confetti, balls. showCntr
	/// wraps from 3 back to 0, so a fourth finished set shows balloons again.
	/// </summary>
	private IEnumerator PlayFinalSound()
	{
		switch (showCntr) {
			case 0:
				aClip = SoundObject.PlaySound("win_balloon", 0.5f, 1, false, false);
				yield return StartCoroutine(ShowBaloons());
				break;
			case 1:
				aClip = SoundObject.PlaySound("win_confetti", 0.5f, 1, false, false);
				yield return StartCoroutine(ShowConfetti());
				break;
			case 2:
				aClip = SoundObject.PlaySound("win_bubbles", 0.5f, 1, false, false);
				yield return StartCoroutine(ShowBalls());
				break;
		}
		showCntr++;
		if (showCntr >= 3) {
			showCntr = 0;
		}
	}
}
