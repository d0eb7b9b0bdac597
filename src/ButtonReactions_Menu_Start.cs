using System.Collections;
using UnityEngine;
using Mage;
using Mage.Effects;
using System.Collections.Generic;
using System;

public class ButtonReactions_Menu_Start : MonoBehaviour {

    private bool create_scene = true;
    public string mainSceneScript = string.Empty;

    static public bool isEscPressed = false;
    static public bool interfaceListenerInitialized = false;

    static public Vector3 musicBtnPos;
    static public GameObject musicBtn;
    static public SoundObject.SoundInfo musicInfo = null;
    static public bool musicBtnRecreated = false;
    public const float MusicButtonShift = 50.0f;

    private bool listenerAdded = false;
    private float CrossPromo_yScale = 1;
    private float CrossPromo_yShift = 0;

    static public string gameNameSound = string.Empty;

    GameObject _handleView;
    int _prevIndex = -1;

    private bool __lockingButton = true;


    private void InterfaceReactions(EngineObjects.ButtonObjParams btnObj) {
        if (__lockingButton) {
            return;
        }

        if (btnObj == null) return;
        if (btnObj.gObj == null) return;
        string objectName = btnObj.gObj.name.ToLower().Trim();


        if (objectName.Contains("quit")) {
            isEscPressed = true;
            Application.Quit();
            return;
        }

        if (objectName.Contains("cancel")) {
            StartCoroutine(HideQuitMenu());
            return;
        }

        if (AppState.instance.isShowUIView || AppState.instance.lockWidgets || ButtonWidgetStd.countTouchInProcess > 0) {
            return;
        }

        if (objectName.Contains("settings")) {
            musicOn = !musicOn;
            SetMusic(btnObj.gObj);
            EngineObjects.ServiceFunctions.BounceButtonUI(btnObj.gObj);
            PlayerPrefs.SetString("bMusicOn", musicOn.ToString());
            return;
        }

        if (objectName.Contains("info")) {
            isEscPressed = true;
            EngineObjects.ServiceFunctions.BounceButtonUI(btnObj.gObj);

            if (Messenger.eventTable.ContainsKey("mg_cpBeforeCreateUIView")) {
                Messenger.Broadcast("mg_cpBeforeCreateUIView");
            }

            DoCreateCPView();
            return;
        }
    }

	private void ReactionsProcessor (EngineObjects.ButtonObjParams btnObj)
	{
        if (__lockingButton) {
            return;
        }

        if (ButtonWidgetStd.countTouchInProcess > 0 || AppState.instance.lockWidgets || AppState.instance.isShowUIView) {
            return;
        }

        if (btnObj == null) return;
        if (btnObj.gObj == null) return;

        if (btnObj.gObj.name == "SmartKidLink" || btnObj.gObj.name == "butt_sk_link") {
            DoCreateAppLinkView(btnObj.gObj, 0);
            return;
		}

        if (btnObj.gObj.name == "FunnyFoodsLink" || btnObj.gObj.name == "butt_ff_link") {
            DoCreateAppLinkView(btnObj.gObj, 1);
            return;
        }

        if (btnObj.gObj.name == "FunnyFoods2Link" || btnObj.gObj.name == "butt_ff2_link") {
            Debug.Log("FUNN_YFOOD_2");
            DoCreateAppLinkView(btnObj.gObj, 2);
            DoBounce(btnObj.gObj);
            return;
        }

        EngineScript.SceneDescriptor.GameScriptName = string.Empty;

        bool sceneFound = false;
        switch (btnObj.gObj.name) {
            case "Meeting_1":
            case	"butt_who_is_who":
                EngineScript.SceneDescriptor.GameScriptName = "Information";
                EngineScript.SceneDescriptor.SceneExtension = string.Empty;
                gameNameSound = "WhoIsWho";
                sceneFound =	true;
                break;
            case	"Meeting_2":
            case	"butt_stihi":
                EngineScript.SceneDescriptor.GameScriptName = "Stixi";
                EngineScript.SceneDescriptor.SceneExtension = string.Empty;
                gameNameSound = "Problems";
                sceneFound = true;
                break;
            case	"Puzzle":
            case	"butt_pazles":
                EngineScript.SceneDescriptor.GameScriptName = "Puzzle";
                EngineScript.SceneDescriptor.SceneExtension = string.Empty;
                gameNameSound = "Puzzles";
                sceneFound = true;
                break;
            case	"Siluetts":
            case	"but_siluets":
                EngineScript.SceneDescriptor.GameScriptName = "Siluet";
                EngineScript.SceneDescriptor.SceneExtension = "Siluet";
                gameNameSound = "Siluettes";
                sceneFound = true;
                break;
            case "Questions":
            case "butt_questions":
                EngineScript.SceneDescriptor.GameScriptName = "Questions";
                EngineScript.SceneDescriptor.SceneExtension = "Questions";
                gameNameSound = "Guesses";
                sceneFound = true;
                break;
            case "Pairs":
            case "butt_paro4ki":
                EngineScript.SceneDescriptor.GameScriptName = "Pairs";
                EngineScript.SceneDescriptor.SceneExtension = "Pairs";
                gameNameSound = "Pairs";
                sceneFound = true;
                break;
            case "Logic":
            case "but_logic":
                EngineScript.SceneDescriptor.GameScriptName = "Logic";
                EngineScript.SceneDescriptor.SceneExtension = "Logic";
                gameNameSound = "Logic";
                sceneFound = true;
                break;
        }

		if  (sceneFound)
		{
            EngineObjects.ButtonsGroup.LockAllGroups();
            ButtonReactions_Select_Content.setLongDelay = true;

			string transTitle = "Menu_Start";
			Dictionary<string,object> transParams = new Dictionary<string ,object>();
			transParams.Add("game", EngineScript.SceneDescriptor.GameScriptName);
			transParams.Add("timeSinceStartup", Time.realtimeSinceStartup);
			UnityEngine.Analytics.Analytics.CustomEvent(transTitle, transParams);

            if (btnObj.gObj.transform.childCount == 0) {
                StartCoroutine(GoToScene("Select_Content", false, btnObj.gObj));
            } else {
                StartCoroutine(GoToScene("Select_Content", false, btnObj.gObj.transform.GetChild(0).gameObject));
            }
		}
  }

    IEnumerator UnlockButtonGroup () 
	{
        yield	return new WaitForSeconds(EngineObjects.EngineConfig.timeWaitingUnlockButton);
        __lockingButton = false;
        EngineObjects.ButtonsGroup.UnlockAllGroups ();
    }

    IEnumerator ShowBanner() {
        yield return new WaitForSeconds(0.25f);
        EngineObjects.ButtonsGroup.UnlockAllGroups();
        yield return new WaitForSeconds(2.5f);

        if (Messenger.eventTable.ContainsKey("mg_cpStampAction")) {
            Messenger.Broadcast("mg_cpStampAction", CPStampAction.Show, (EngineScript.CurrentSceneName == EngineObjects.EngineConfig.mainScene));
        }
    }


    IEnumerator GoToScene (string SceneName, bool bHideObjects = false, GameObject gObj = null)
	{
        if (SceneName != EngineObjects.EngineConfig.mainScene && Messenger.eventTable.ContainsKey("mg_cpStampAction")) {
            Messenger.Broadcast("mg_cpStampAction", CPStampAction.Show, false);
        }

        if (gObj != null) {
            DoBounce (gObj);
            yield return new WaitForSeconds (0.4f);
        }
		GameObject ScreenShot = SceneMoverObj.CreateSceneMoverObj (SceneMoverObj.MovingDirection.Left);
		SceneMoverObj SMO = ScreenShot.GetComponent<SceneMoverObj>();
		int cntr = 0;
		while	(cntr<2)
		{
			yield	return	null;
			cntr++;
		}

		if (SMO != null)
		SMO.Activate ();

        ResetMusicButton (string.Empty);
		EngineScript.SceneDescriptor.GameType = EnumLibrary.ScreenType.ContentSelector;
		EngineScript.levelsChangeDirection = true;

        if (Messenger.eventTable.ContainsKey("ButtonClicked"))
		    Messenger.RemoveListener<EngineObjects.ButtonObjParams>("ButtonClicked",new Callback<EngineObjects.ButtonObjParams>(ReactionsProcessor));


        if (Messenger.eventTable.ContainsKey("SetNewScene"))
		    Messenger.Broadcast<string,bool>("SetNewScene", SceneName, bHideObjects);

        EngineObjects.ButtonObj.ActivateButton (EngineObjects.ButtonGroupType.Interface, "home", true);
        EngineObjects.ButtonObj.ActivateButton(EngineObjects.ButtonGroupType.Interface, "settings", true);
        EngineObjects.ButtonObj.ActivateButton(EngineObjects.ButtonGroupType.Interface, "info", false);

    }

    void DoBounce (GameObject go)
	{
        EngineObjects.ServiceFunctions.BounceSelectingContent (go);
    }

    private void DoCreateCPView() {
        MgScreenFaderController.Run(Mage.Effects.CyreDorFadingMode.OutContinued, 0.5f);
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.7f, () => {
            if (Messenger.eventTable.ContainsKey("mg_cpCreateUIView")) {
                Messenger.Broadcast("mg_cpCreateUIView", AppState.instance.uiContainer);
            }
            
            MgScreenFaderController.Run(Mage.Effects.CyreDorFadingMode.In, 0.5f);
        }));
    }

    private void DoCreateAppLinkView(GameObject buttonWidget, int index) {
        if (_prevIndex != index) {
            _prevIndex = index;
            _handleView = null;
        }

        string appLink = string.Empty;
        string uriPrefab = string.Empty;

        if (index == 0) {
            appLink = "SmartKid";
            uriPrefab = "UI/GetSmartKidViewControl";
        } else if (index == 1) {
           appLink = "FunnyFoods";
           uriPrefab = "UI/GoTo_FF";
        } else if (index == 2) {
            appLink = "FunnyFoods2";
            uriPrefab = "UI/GoTo_FF_2";
        }

        EngineObjects.ButtonsGroup.LockAllGroups();

        if (Messenger.eventTable.ContainsKey("mg_cpStampAction")) {
            Messenger.Broadcast("mg_cpStampAction", CPStampAction.Show, false);
        }

        float bounceInv = 0.35f;
        DoBounce(buttonWidget);
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(bounceInv + 0.05f, () => {
            if (AppDomainController.instance.AppIsInstalled(appLink, true)) {
                AppDomainController.instance.GoAppLink(appLink);
                EngineObjects.ButtonsGroup.UnlockAllGroups();

                if (Messenger.eventTable.ContainsKey("mg_cpStampAction")) {
                    Messenger.Broadcast("mg_cpStampAction", CPStampAction.Show, true);
                }
            } else {
                if (_handleView == null) {
                    _handleView = Resources.Load<GameObject>(uriPrefab);
                }

                if (_handleView) {
                    GameObject linkView = GameObject.Instantiate(_handleView);
                    Vector3 linkPos = linkView.transform.position;
                    linkPos.z = Camera.main.transform.position.z + 15;
                    linkView.transform.position = linkPos;
                } else {
                    EngineObjects.ButtonsGroup.UnlockAllGroups();
                }
            }
        }));
    }

    private float quitMenuFadingInterval = 0.12f;

    void Awake () {
        musicOn = true;
        musicOn = Convert.ToBoolean(PlayerPrefs.GetString("bMusicOn", musicOn.ToString()));
    }

    void Update ()
	{
        if (!listenerAdded)
        {
            EngineObjects.ButtonsGroup.LockAllGroups ();
            EngineObjects.CameraObj.camera.backgroundColor = Color.white;

            GameObject UICamera = GameObject.Find ("SmartKidSE_name");
            currentScenename = EngineObjects.EngineConfig.mainScene;

            GameObject QMhold = GameObject.Find ("QuitMenuHolder");
            Quit_Menu = EngineObjects.EngineUtils.GetChild (QMhold.transform, "quit_menu");
            quitMenuActive = false;

            Vector3 Pos = UICamera.transform.position;

		    switch (EngineObjects.DeviceObj.DeviceScreen) {
			    case EngineObjects.DeviceObj.ScreenType.iPad:
				    Pos.y = 550f;
				    break;
			    case	EngineObjects.DeviceObj.ScreenType.iPod4:
				    Pos.y = 560f;
				    break;
			    case EngineObjects.DeviceObj.ScreenType.iPod5:
				    CrossPromo_yScale = 0.9f;
				    CrossPromo_yShift = -88;
				    Pos.y= 505f;
			    break;
		    }

		    UICamera.transform.position = Pos;

            ButtonReactions_Select_Content.setLongDelay = false;
            Messenger.AddListener<EngineObjects.ButtonObjParams> ("ButtonClicked",new Callback<EngineObjects.ButtonObjParams> (ReactionsProcessor));

            if (!interfaceListenerInitialized) {
                interfaceListenerInitialized = true;
                Messenger.AddListener<EngineObjects.ButtonObjParams>("InterfaceButtonClicked", new Callback<EngineObjects.ButtonObjParams>(InterfaceReactions));
                Messenger.AddListener<EngineObjects.ButtonObjParams>("ButtonClicked_InfoButton_3", new Callback<EngineObjects.ButtonObjParams>(InterfaceReactions));
            }
            
            listenerAdded = true;

            GameObject Music = GameObject.Find ("Settings");
            musicBtn = Music;
            EngineScript.aMusBtn = Music;

            if (!musicPosFixed) {
                musicBtnPos = Music.transform.position;
                musicBtnPos.y += 10;
                musicBtnPos.x -= MusicButtonShift;
                musicPosFixed = true;
            }

            ResetMusicButton (EngineObjects.EngineConfig.mainScene);
            isEscPressed = false;

            StartCoroutine(ShowBanner());

            forbifReactions = false;
            bForbidEsc = false;

            StartCoroutine (UnlockButtonGroup());
        }


        if (Input.GetKeyDown (KeyCode.Escape) && currentScenename == EngineObjects.EngineConfig.mainScene) {
            if (EngineObjects.ButtonsGroup.bAllLocked || ButtonReactions_Select_Content.setLongDelay || AppState.instance.isShowUIView) {
                return;
            }

            if (Event.current != null) {
                Event.current.Use();
            }

            Input.ResetInputAxes();
            isEscPressed = true;

            if (!quitMenuActive) {
                EngineObjects.ButtonsGroup.LockAllGroups();
                quitMenuActive = true;
                StartCoroutine(ShowQuitMenu());
            } else {
                StartCoroutine(HideQuitMenu());
            }
        }
    }

    void OnDestroy() {
        if (Messenger.eventTable.ContainsKey("ButtonClicked")) {
           Messenger.RemoveListener<EngineObjects.ButtonObjParams>("ButtonClicked", new Callback<EngineObjects.ButtonObjParams>(ReactionsProcessor));
        }

        if (Messenger.eventTable.ContainsKey("InterfaceButtonClicked")) {
            Messenger.RemoveListener<EngineObjects.ButtonObjParams>("InterfaceButtonClicked", new Callback<EngineObjects.ButtonObjParams>(InterfaceReactions));
        }

        if (Messenger.eventTable.ContainsKey("ButtonClicked_InfoButton_3")) {
            Messenger.RemoveListener<EngineObjects.ButtonObjParams>("ButtonClicked_InfoButton_3", new Callback<EngineObjects.ButtonObjParams>(InterfaceReactions));
        }
        interfaceListenerInitialized = Messenger.eventTable.ContainsKey("InterfaceButtonClicked");
    }

    static private bool musicPosFixed = false;
    static public string currentScenename = string.Empty;
    static public float shiftUp = 60;
    static private bool musicOn = true;
    static private float lastTimePauseStarted = -1.0f;

	static public void ResetMusicButton (string SceneName = "")
	{
		if (SceneName != string.Empty)
			currentScenename = EngineObjects.EngineConfig.mainScene;
		else
			currentScenename = string.Empty;

        musicBtnRecreated = false;

        GameObject Music = GameObject.Find ("Settings");

		if (!musicBtnRecreated)
		{
			if (currentScenename != string.Empty)
			{
				MeshFilter MF = Music.GetComponent<MeshFilter> ();
                Mesh rect = IM_MeshUtils.CreateRectMesh(210, 260, 1.0f);
                MF.sharedMesh = rect;
				MF.sharedMesh.name = Music.name ;

                Vector3 Pos = musicBtnPos;
				Pos.y -= shiftUp;
				Music.transform.position = Pos;
			}
			else
			{
				MeshFilter MF = Music.GetComponent<MeshFilter> ();
                Mesh rect = IM_MeshUtils.CreateRectMesh(140, 170, 1.0f);
                MF.sharedMesh = rect;
				MF.sharedMesh.name = Music.name;
                Music.transform.position = musicBtnPos;

                Vector3 pos = musicBtnPos;
                pos.x += MusicButtonShift;
                Music.transform.position = pos;
            }

            musicBtnRecreated = true;
		}
        SetMusic (Music);
    }

    static public void SetMusic (GameObject gObj)
    {
        string addon = string.Empty;

        if (currentScenename != string.Empty)
        {
            addon = "_bck";
        }
        else
        {
            addon = string.Empty;
        }


        if (musicOn)
        {
            if (musicInfo == null)
            {
                musicInfo = SoundObject.PlaySound_ReturnInfo("Music/Music", 0.5f, 1, false, true);
            }
            else if (musicInfo.source == null)
            {
                musicInfo = SoundObject.PlaySound_ReturnInfo("Music/Music", 0.25f, 1, false, true);
            }
            else if (!musicInfo.source.isPlaying)
            {
                if (lastTimePauseStarted > 0 && Time.realtimeSinceStartup - lastTimePauseStarted > 15f) {
                    musicInfo.source.Stop();
                    musicInfo.source.Play();
                } else {
                    musicInfo.source.Play();
                }
            }
            string texturePath = "Textures/StaticButtons/sound" + addon;
            gObj.GetComponent<Renderer>().sharedMaterial.mainTexture = Resources.Load<Texture>(texturePath);
        }
        else
        {
            string texturePath = "Textures/StaticButtons/sound_off" + addon;

            if (musicInfo != null && musicInfo.source != null)
            {
               musicInfo.source.Pause ();
            }

            gObj.GetComponent<Renderer>().sharedMaterial.mainTexture = Resources.Load<Texture>(texturePath);
            lastTimePauseStarted = Time.realtimeSinceStartup;
        }

    }

    private bool forbifReactions = false;

    private IEnumerator ShowQuitMenu()
    {
        forbifReactions = true;

        wrkQuitMenu = GameObject.Instantiate(Quit_Menu);

        EngineObjects.ButtonsGroup.LockAllGroups();

        EngineObjects.ButtonsGroup.UnlockAll(EngineObjects.ButtonGroupType.InfoButton_3);
        EngineObjects.ButtonsGroup.bAllLocked = false;

        Vector3 pos = Quit_Menu.transform.position;
        float CamZ = Camera.main.transform.position.z;
        pos = new Vector3(pos.x, pos.y, CamZ + 10);
        wrkQuitMenu.transform.position = pos;

        yield return new WaitForSeconds(quitMenuFadingInterval);
        wrkQuitMenu.SetActive(true);
        isEscPressed = false;
    }

    private IEnumerator HideQuitMenu()
    {
        wrkQuitMenu.SetActive(false);
        EngineObjects.AlphaObj.CreateAlphaObj(BlackScreen, 0.0f, true, quitMenuFadingInterval, true, true);

        yield return new WaitForSeconds (quitMenuFadingInterval);

        GameObject.Destroy(BlackScreen);
        GameObject.Destroy(wrkQuitMenu);
        quitMenuActive = false;

        yield return new WaitForSeconds(0.1f);
        EngineObjects.ButtonsGroup.UnlockAllGroups();
        forbifReactions = false;
        yield return new WaitForSeconds(0.1f);

		#if UNITY_ANDROID
		if (!bForbidEsc)
		{
		#endif

		isEscPressed = false;

		#if UNITY_ANDROID
		}
		#endif
    }

    private GameObject BlackScreen;
    private GameObject Quit_Menu;
    private GameObject wrkQuitMenu;
    private static bool quitMenuActive = false;
    static private bool bForbidEsc = false;
}
