/*
 * Runs the engine loop for the app's scenes: it loads camera and per-scene layout settings from
 * text resources, samples pointer input each frame, drives dragging, button dispatch and the
 * shared transform animators, and switches scenes. Awake reads the rate-prompt counters from
 * PlayerPrefs and builds ScriptsParent. It then calls Initialize, which registers the Messenger
 * listeners and fills the settings dictionaries, and finally sizes the z stack. A "SetNewScene"
 * message tears down effects, buttons and the old scene scripts and applies the new scene's button
 * settings. CleanResources then attaches the scene's ButtonReactions script, and MoveToNewScene
 * optionally animates the camera there. Most state is shared through public static fields read and
 * written by the wider engine.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EnumLibrary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Directory = System.IO.Directory;

public class EngineScript : MonoBehaviour {
    #region Check_Rate_This_App_Variables
    public static int firstStart;
    /// <summary>
    /// Both thresholds start at -1, which the counter (starting at 0 and only incremented or reset)
    /// never equals, so RateThisAppBack shows no prompt unless PlayerPrefs supplied a value.
    /// </summary>
    public static int runRateThisApp = -1;
    public static int runRateThisAppless = -1;
    /// <summary>
    /// Not persisted; RateThisAppBack increments it on each call that does not prompt and resets it
    /// to 0 when it hits either threshold.
    /// </summary>
    public static int counterRateThisApp;
    public static int counterOffer;
    /// <summary>
    /// Reloaded from PlayerPrefs on every RateThisAppBack call; any nonzero value suppresses the
    /// prompt.
    /// </summary>
    public static int onRateThisApp;
    #endregion

    /// <summary>
    /// Parent of the per-scene ButtonReactions script objects; SetNewScene destroys all its
    /// children and CleanResources adds the new one.
    /// </summary>
    public static GameObject ScriptsParent;
    /// <summary>
    /// These constants name the two values of levelsChangeDirection; when it is false, SetNewScene
    /// pops a name from PrevSceneScriptNames.
    /// </summary>
    public const bool bMoveLevelDown = true;
    public const bool bMoveLevelUp = false;

    /// <summary>
    /// Refreshed every LateUpdate; MouseWorldCoords is the origin of the main camera's ray through
    /// the pointer and is the base for drag positions.
    /// </summary>
    public static Vector3 MousePos;
    public static Vector3 MouseWorldCoords;

    /// <summary>
    /// Static description of the running scene; GameType and SceneExtension decide how SetNewScene
    /// builds the scene name and which script CleanResources attaches.
    /// </summary>
    public static class SceneDescriptor {
        public static float timeSinceStartGame;
        public static ScreenType GameType;
        public static string fullGameName = null;
        public static string SceneExtension;
        public static string Character;
        public static string GameScriptName;
        public static string SceneScriptName;
        public static string[] Instruments;
        public static string[] Materials;
    }
    /// <summary>
    /// Passed to zStackManager.Set_zStack in Awake and again whenever LateUpdate reinitializes the
    /// engine.
    /// </summary>
    private int zStackLength = 20,
                HeapCapacity =  15;
    /// <summary>
    /// Each flag gates the start of its coroutine in LateUpdate. ProcessMouseEvents restores its
    /// flag before it finishes, and it never yields early, so it runs once per frame.
    /// </summary>
    private bool bReadyToProcessMouse = true,
                 bReadyToProcessTransform = true;
    /// <summary>
    /// Per-frame samples of mouse button 0: press frame, release frame, held.
    /// </summary>
    public static bool bMouseDown,
                       bMouseUp,
                       bMouseKeptDown,
                       levelsChangeDirection = true;
    /// <summary>
    /// Reset in LateUpdate before ProcessTransforms; the readiness test at the end of
    /// ProcessTransforms combines the first five, and bPingPongProcessed is set but not part of
    /// that test.
    /// </summary>
    private bool bAlphaProcessed,
                 bPositionsProcessed,
                 bRotationsProcessed,
                 bScalingProcessed,
                 bBouncingProcessed,
                 bPingPongProcessed;
    /// <summary>
    /// Reset to false by Initialize.
    /// </summary>
    public static bool bPaused = false;
    /// <summary>
    /// Scene-specific lines look like
    /// "Menu#screentype=iPad;size=5|Logo:x=1;y=2%screentype=iPhone;size=4": "#" ends the scene
    /// name, "%" separates device blocks, "|" separates the camera part from object entries, ":"
    /// ends an object name, ";" separates parameters and "=" splits name from value.
    /// </summary>
    private const string
        SceneNameSeparator = "#",
        ObjectNameSeparator = ":",
        ObjectsSeparator = "|",
        DeviceScreenSeparator = "%",
        ParamsSeparator = ";",
        ParamNameSeparator = "=";
    public static float PauseLength      = 0;
    public static float PauseStartTime   = 0;
    public static bool bShowBelderoIntro    = false;
    public static GameObject aMusBtn     = null;

    /// <summary>
    /// CurrentSceneName carries the "_extension" suffix for gameplay scenes; PrevSceneName receives
    /// its old value on each switch.
    /// </summary>
    public static string CurrentSceneName   = string.Empty, 
                         PrevSceneName      = string.Empty;
    /// <summary>
    /// CleanResources pushes the script name of every scene it sets up; SetNewScene pops one when
    /// levelsChangeDirection is false.
    /// </summary>
    public static Stack  PrevSceneScriptNames = new Stack(); //стек для скриптов сцен
    /// <summary>
    /// The standard list starts empty; the project list stays null unless its resource text is
    /// non-empty, in which case LoadCamSettings creates it.
    /// </summary>
    public static List<CameraDeviceSettings>    StandardCamDeviceSettings   = new List<CameraDeviceSettings>(),
                                                ProjSpecificCamDeviceSettings           = null;
    /// <summary>
    /// Live effect instances; StopEffect removes each one when it expires and ShutDownEffects
    /// destroys whatever remains.
    /// </summary>
    public static List<GameObject> Effects = new List<GameObject>();
    /// <summary>
    /// Stays null until LoadScenesCamDevSettings finds non-empty text; keyed by the scene name
    /// before "#".
    /// </summary>
    public static Dictionary<string, DeviceSceneSettings> ScenesSettings   = null;
    /// <summary>
    /// _sceneMover holds the object named "SceneMover" found at the start of a scene switch; it is
    /// null when the scene has none.
    /// </summary>
    private GameObject ClickedObject_Box, 
                       ClickedObject_Atlas, 
                       ClickedObject_Mesh, 
                       _sceneMover;
    /// <summary>
    /// Target camera position for MoveToNewScene: x and y come from the camera after
    /// SetSceneSettings, and z is overwritten with the z-stack camera depth in CleanResources.
    /// </summary>
    static Vector3 newCamPos = Vector3.zero;

    #region MonoBehiveour ;)
    void Awake() {

        #region Check_Rate_This_App_Awake
            
            // A missing key keeps the field's initial value: -1 for the two thresholds, 0 for the
            // others.
            if (PlayerPrefs.HasKey("firstStart"))
                firstStart = PlayerPrefs.GetInt("firstStart");
            
            if (PlayerPrefs.HasKey("runRateThisApp"))
                runRateThisApp = PlayerPrefs.GetInt("runRateThisApp");
            
            if (PlayerPrefs.HasKey("runRateThisAppless"))
                runRateThisAppless = PlayerPrefs.GetInt("runRateThisAppless");
            
            if (PlayerPrefs.HasKey("counterOffer"))
                counterOffer = PlayerPrefs.GetInt("counterOffer");
            
           
        #endregion

        ProjectInitializer.Initialize();

        ScriptsParent = new GameObject("ScriptsParent");
        Initialize();
        // Runs after Initialize; LateUpdate repeats the same call with the same values when it
        // reinitializes.
        EngineObjects.zStackManager.Set_zStack(zStackLength, HeapCapacity);        
    }

    /// <summary>
    /// LateUpdate treats a missing "SetNewScene" entry in Messenger.eventTable as the sign that
    /// this setup must run again, so this method can run more than once per component.
    /// </summary>
    void Initialize() {
        MousePos = InputMT.mousePosition;
        // Needs a main camera; with Camera.main null this line throws a NullReferenceException.
        MouseWorldCoords = Camera.main.ScreenPointToRay(MousePos).origin;
        bPaused = false;
        bShowBelderoIntro = false;     
        
        Messenger.AddListener<GameObject, EffectsObj.EffectType, EffectsObj.StarSize>("ShowEffect", ShowEffect);
        Messenger.AddListener<string, bool>("SetNewScene", SetNewScene);
        Camera.main.backgroundColor = Color.white;
        EngineObjects.CameraObj.SetCamera();
        EngineObjects.DeviceObj.Initialize();

        LoadSettings();
        EngineObjects.ButtonsImportExport.CorrectObjectsSettings(string.Empty);
    }

    // создаем словари по шаблонам описанным в классах
    private void LoadSettings() {
        // Standard settings are appended to the pre-created list; the project list is created only
        // if its file has text, so both calls leave earlier entries in place.
        LoadCamSettings("Camera/StandardCameraSettings", ref StandardCamDeviceSettings);
        LoadCamSettings("Camera/ProjectCameraSettings", ref ProjSpecificCamDeviceSettings);
        Camera.main.backgroundColor = Color.white;
        LoadScenesCamDevSettings();
        Camera.main.backgroundColor = Color.white;
    }

    /// <summary>
    /// Parses with the invariant culture so "2.5" reads the same on every device locale;
    /// NumberStyles.Float allows surrounding spaces, sign, point and exponent but no thousands
    /// separator, so " 2.5 " succeeds and "1,5" fails. On failure Val is 0, not the caller's
    /// NegativeInfinity; the last two arguments are not used.
    /// </summary>
    bool bValueOk(string Value, string ParNameAndValue_0, string DevScreenType, out float Val) {
        float result;
        bool bValOk = float.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result);
        Val = result;
        return bValOk;
    }

    /// <summary>
    /// Each text line "screentype: name=value;name=value" becomes one CameraDeviceSettings appended
    /// to the list, so a repeated screen type gives two entries. A line without ":" or without
    /// parameters makes parts[1] throw.
    /// </summary>
    void LoadCamSettings(string SettingsPath, ref List<CameraDeviceSettings> SettingsList) {
        string Settings = EngineObjects.EngineUtils.LoadText(SettingsPath, EngineObjects.EngineUtils.LoadingMethod.FromResources);
        if (string.IsNullOrEmpty(Settings)) {
            return;
        }

        if (SettingsList == null) {
            SettingsList = new List<CameraDeviceSettings>();
        }

        string[] split = Settings.Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < split.Length; i++) {
            // Trimming "\r" lets files with CRLF line endings parse the same as LF files.
            string line = split[i].Trim(" \r".ToCharArray());
            // Only the first two ":" pieces are read, so anything after a second ":" is ignored.
            string[] parts = line.Split(":".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string DevScreenType = parts[0].Trim().ToLower();
            string Params = parts[1].Trim();

            CameraDeviceSettings SettingsObj = new CameraDeviceSettings();
            // Case-insensitive match of the name against every enum value from iPad up to, not
            // including, Unknown; an unmatched name leaves DeviceScreenType at the enum's default
            // value.
            for (EngineObjects.DeviceObj.ScreenType j = EngineObjects.DeviceObj.ScreenType.iPad; j < EngineObjects.DeviceObj.ScreenType.Unknown; j++) {
                if (j.ToString().ToLower() == DevScreenType) {
                    SettingsObj.DeviceScreenType = j;
                    break;
                }
            }
            string[] ParamValuPares = Params.Split(ParamsSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            SettingsObj.CamSettings = new CameraSettings();
            // Example: "iPad: size=7.5;x=0;y=1" gives size 7.5, x 0 and y 1, while z keeps
            // NegativeInfinity as "not given". A value that fails to parse is skipped the same
            // way, unknown names are ignored, and a pair with no value after "=" makes
            // ParNameAndValue[1] throw.
            for (int j = 0; j < ParamValuPares.Length; j++) {
                string[] ParNameAndValue = ParamValuPares[j].Split(ParamNameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                string ParName = ParNameAndValue[0].Trim().ToLower();
                float val = float.NegativeInfinity;
                if (bValueOk(ParNameAndValue[1], ParNameAndValue[0], DevScreenType, out val)) {
                    switch (ParName) {
                        case "size":
                        SettingsObj.CamSettings.size = val;
                        break;

                        case "x":
                        SettingsObj.CamSettings.x = val;
                        break;

                        case "y":
                        SettingsObj.CamSettings.y = val;
                        break;

                        case "z":
                        SettingsObj.CamSettings.z = val;
                        break;
                    }
                }
            }
            SettingsList.Add(SettingsObj);
        }
    }

    /// <summary>
    /// Parses one camera block such as "screentype=iPad;size=5;x=0". The screentype entry may
    /// appear anywhere, and a later one overrides an earlier one. The whole block yields null if
    /// any numeric value fails to parse, e.g. "screentype=iPad;size=abc", and the caller then drops
    /// that device block. A screentype entry never affects success; an unknown one just leaves the
    /// enum default.
    /// </summary>
    CameraDeviceSettings ParseCamSettings(string Params) {
        CameraDeviceSettings SettingsObj = null;
        string[] ParamValuPares = Params.Trim().Split(ParamsSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        CameraDeviceSettings result = new CameraDeviceSettings();
        result.CamSettings = new CameraSettings();
        string LastDevScreenType = string.Empty;
        bool bOkToReturnSettings = true;
        for (int j = 0; j < ParamValuPares.Length; j++) {
            string[] ParNameAndValue = ParamValuPares[j].Split(ParamNameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string ParName = ParNameAndValue[0].Trim().ToLower();
            if (ParName == "screentype") {
                for (EngineObjects.DeviceObj.ScreenType i = EngineObjects.DeviceObj.ScreenType.iPad; i < EngineObjects.DeviceObj.ScreenType.Unknown; i++) {
                    if (i.ToString().ToLower() == ParNameAndValue[1].Trim().ToLower()) {
                        LastDevScreenType = ParNameAndValue[1];
                        result.DeviceScreenType = i;
                        break;
                    }
                }
            } else {
                float val = float.NegativeInfinity;
                bool retVal = bValueOk(ParNameAndValue[1], ParNameAndValue[0], LastDevScreenType, out val);
                bOkToReturnSettings &= retVal;
                if (retVal) {
                    switch (ParName) {
                        case "size":
                        result.CamSettings.size = val;
                        break;
                        case "x":
                        result.CamSettings.x = val;
                        break;
                        case "y":
                        result.CamSettings.y = val;
                        break;
                        case "z":
                        result.CamSettings.z = val;
                        break;
                    }
                }                
            }
        }
        if (bOkToReturnSettings) {
            SettingsObj = result;
        }
        return SettingsObj;
    }

    /// <summary>
    /// NegativeInfinity marks a field that the settings text did not set.
    /// </summary>
    public class CameraSettings {
        public float size = float.NegativeInfinity,
                     x    = float.NegativeInfinity,
                     y    = float.NegativeInfinity,
                     z    = float.NegativeInfinity;
    }
    /// <summary>
    /// Per-object override from a scene-specific line; NegativeInfinity marks a field not given.
    /// </summary>
    public class ObjectSettings {
        public string ObjName = string.Empty;
        public float scale_x = float.NegativeInfinity,
                     scale_y = float.NegativeInfinity,
                     scale   = float.NegativeInfinity,
                     x       = float.NegativeInfinity,
                     y       = float.NegativeInfinity,
                     z       = float.NegativeInfinity;
    }
    /// <summary>
    /// One device's camera settings, as read from the camera files or the camera part of a scene
    /// block.
    /// </summary>
    public class CameraDeviceSettings {
        public EngineObjects.DeviceObj.ScreenType DeviceScreenType;
        public CameraSettings CamSettings;
    }    
    /// <summary>
    /// Camera and object overrides for one screen type in one scene.
    /// </summary>
    public class SceneSpecificCamObjSettings {
        public List<ObjectSettings> ObjSettingsList;
        public CameraSettings CamSettings;
    }
    /// <summary>
    /// All screen-type variants of one scene, one entry per screen type.
    /// </summary>
    public class DeviceSceneSettings {
        public Dictionary<EngineObjects.DeviceObj.ScreenType, SceneSpecificCamObjSettings> ScenesCamObjSettings = new Dictionary<EngineObjects.DeviceObj.ScreenType, SceneSpecificCamObjSettings>();
    }

    /// <summary>
    /// Parses "Name:par=value;par=value" into an ObjectSettings. It returns null when there is no
    /// ":" part or when any value fails to parse, e.g. "Logo:x=1;y=oops". A failed value is still
    /// written as 0 before the result is dropped.
    /// </summary>
    ObjectSettings ParseObjSettings(string Params, string DevScreenType) {
        ObjectSettings SettingsObj = null;
        bool bParseOk = false;
        // Only the first two ":" pieces count; text after a second ":" is ignored.
        string[] DeviceObjParams = Params.Split(ObjectNameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        ObjectSettings result = null;
        if (DeviceObjParams.Length > 1) {
            bParseOk = true;
            result = new ObjectSettings();
            result.ObjName = DeviceObjParams[0].Trim();
            DeviceObjParams = DeviceObjParams[1].Split(ParamsSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < DeviceObjParams.Length; i++) {
                string[] ValueAndParam = DeviceObjParams[i].Split(ParamNameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                string ParName = ValueAndParam[0].Trim().ToLower();
                float val = float.NegativeInfinity;
                bool retVal = bValueOk(ValueAndParam[1], ValueAndParam[0], DevScreenType, out val);
                bParseOk &= retVal;
                switch (ParName) {
                    case "scale_x":
                    result.scale_x = val;
                    break;
                    case "scale_y":
                    result.scale_y = val;
                    break;
                    case "scale":
                    result.scale = val;
                    break;
                    case "x":
                    result.x = val;
                    break;
                    case "y":
                    result.y = val;
                    break;
                    case "z":
                    result.z = val;
                    break;
                }
            }
        }
        if (bParseOk) {
            SettingsObj = result;
        }
        return SettingsObj;
    }

    /// <summary>
    /// Builds ScenesSettings from "Camera/SceneSpecific", one scene per line, replacing the
    /// dictionary only when the text is non-empty. For the example under the separators, "Menu"
    /// gets an iPad entry with size 5 and one object "Logo" at x 1, y 2, plus an iPhone entry with
    /// size 4 and no objects.
    /// </summary>
    void LoadScenesCamDevSettings()  {
        string SceneSpecificCamObjSettings = EngineObjects.EngineUtils.LoadText("Camera/SceneSpecific", EngineObjects.EngineUtils.LoadingMethod.FromResources);
        if (string.IsNullOrEmpty(SceneSpecificCamObjSettings)) {
            return;
        }

        EngineScript.ScenesSettings = new Dictionary<string, DeviceSceneSettings>();
        Dictionary<EngineObjects.DeviceObj.ScreenType, SceneSpecificCamObjSettings> DeviceSettings = new Dictionary<EngineObjects.DeviceObj.ScreenType, SceneSpecificCamObjSettings>();
        // --- PARSING --- //
        string[] lines = SceneSpecificCamObjSettings.Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        for (int line = 0; line < lines.Length; line++) {
            string templateline = lines[line].Trim(" \r".ToCharArray());
            string[] scenes = templateline.Split(DeviceScreenSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            // The first device block must hold "name#content" with both parts non-empty, otherwise
            // scenebuf[1] throws; the name is then replaced by the block's content so the loop
            // treats every block the same.
            string[] scenebuf = scenes[0].Split(SceneNameSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string sceneName = scenebuf[0];
            scenes[0] = scenebuf[1];
            DeviceSceneSettings tempDevSceneSetting = new DeviceSceneSettings();
            for (int parLine = 0; parLine < scenes.Length; parLine++) {
                    SceneSpecificCamObjSettings devSpecificCamObjSettings = new SceneSpecificCamObjSettings();
                    devSpecificCamObjSettings.ObjSettingsList = new List<ObjectSettings>();
                    var SubStrings = scenes[parLine].Split(ObjectsSeparator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                    // A block whose camera part fails to parse is skipped together with all of its
                    // object entries.
                    CameraDeviceSettings camDevSettings = ParseCamSettings(SubStrings[0]);
                    if (camDevSettings == null) continue;
                    devSpecificCamObjSettings.CamSettings = camDevSettings.CamSettings;
                    EngineObjects.DeviceObj.ScreenType deviceScreenType = camDevSettings.DeviceScreenType;
                    List<ObjectSettings> objSettingsLst = new List<ObjectSettings>();
                    for (int p = 1; p < SubStrings.Length; p++) {
                        // A failed object entry is stored as null, so readers of ObjSettingsList
                        // must expect null items.
                        ObjectSettings objSet = ParseObjSettings(SubStrings[p], camDevSettings.DeviceScreenType.ToString());
                        objSettingsLst.Add(objSet);
                    }
                    devSpecificCamObjSettings.ObjSettingsList = objSettingsLst;
                    tempDevSceneSetting.ScenesCamObjSettings.Add(deviceScreenType, devSpecificCamObjSettings);
            }
            EngineScript.ScenesSettings.Add(sceneName, tempDevSceneSetting);
        }
        // --- END PARSING --- //
        Camera.main.backgroundColor = Color.white;
    }
    /// <summary>
    /// Static collections outlive this component, so they are emptied here; listener removal is
    /// guarded by ContainsKey.
    /// </summary>
    void OnDestroy() {
        if (Messenger.eventTable.ContainsKey("ShowEffect")) {
            Messenger.RemoveListener<GameObject, EffectsObj.EffectType, EffectsObj.StarSize>("ShowEffect", ShowEffect);
        }
        if (Messenger.eventTable.ContainsKey("SetNewScene")) {
            Messenger.RemoveListener<string, bool>("SetNewScene", SetNewScene);
        }
        EngineObjects.GeneralGameObject.ClearObjectsList();
        ClearStaticLists();
    }
    #endregion

    #region (Effects)
    /// <summary>
    /// Destroys every tracked effect and empties the list, so pending StopEffect coroutines later
    /// find nothing to remove.
    /// </summary>
    public static void ShutDownEffects() {
        for (int i = 0; i < Effects.Count; i++) {
            Destroy(Effects[i]);
        }
        Effects.Clear();
    }
    #endregion

    #region ClearObjLists
    /// <summary>
    /// The null checks cover lists their owners have not created yet.
    /// </summary>
    void ClearStaticLists() {
        ShutDownEffects();
        if (EngineObjects.AlphaObj.AlphaObjects != null) {
            EngineObjects.AlphaObj.AlphaObjects.Clear();
        }
        if (EngineObjects.MovingObj.MovObjects != null) {
            EngineObjects.MovingObj.MovObjects.Clear();
        }
        if (EngineObjects.CameraPanObj.PanningCameras != null) {
            EngineObjects.CameraPanObj.PanningCameras.Clear();
        }

        if (EngineObjects.RotatingObj.RotatingObjects != null) {
            EngineObjects.RotatingObj.RotatingObjects.Clear();
        }

        if (EngineObjects.ScalingObj.ScalingObjects != null) {
            EngineObjects.ScalingObj.ScalingObjects.Clear();
        }
        if (EngineObjects.ButtonsGroup.GroupsList != null) {
            EngineObjects.ButtonsGroup.GroupsList.Clear();
        }
        EngineObjects.ButtonObj.ClearLists();
        EngineObjects.BouncingObj.ClearList();
    }
    #endregion

    #region Eff
    /// <summary>
    /// Only the Stars type is handled; other effect types are ignored. The star object is parented
    /// to gObj, so it moves with gObj, and it is scheduled for removal after 1.2 seconds.
    /// </summary>
    private void ShowEffect(GameObject gObj, EffectsObj.EffectType effect, EffectsObj.StarSize Size) {
        switch (effect) {
            case EffectsObj.EffectType.Stars:
                GameObject StarEffect = Instantiate(EffectsObj.StarsObj(Size, gObj));
                StarEffect.transform.parent = gObj.transform;
                Effects.Add(StarEffect);
                StartCoroutine(StopEffect(StarEffect, (float)1.2));
                return;
        }
    }

    /// <summary>
    /// Intervals of 0.02 s or less destroy at once without waiting; the IndexOf check covers
    /// effects already removed by ShutDownEffects.
    /// </summary>
    IEnumerator StopEffect(GameObject effect, float interval) {
        if (interval > 0.02f) {
            yield return new WaitForSeconds(interval);
        }
        int idx = Effects.IndexOf(effect);
        if (idx >= 0) {
            Effects.RemoveAt(idx);
        }
        Destroy(effect);
    }
    #endregion Eff

    /// <summary>
    /// Runs a full garbage collection, then waits until Unity finishes unloading assets that
    /// nothing references.
    /// </summary>
    private IEnumerator FreeResources() {
        System.GC.Collect();
        yield return Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Runs at the end of SetNewScene after freeing resources and a further 0.25 s wait. The script
    /// name is rebuilt here from the scene type: gameplay uses "ButtonReactions_" plus
    /// GameScriptName, other scenes "ButtonReactions_" plus the new scene name (e.g.
    /// "ButtonReactions_Shop"), and the main scene uses mainSceneScript.
    /// </summary>
    private IEnumerator CleanResources(string scriptName, string newSceneName) {
        
        yield return StartCoroutine(FreeResources());      
        yield return new WaitForSeconds(0.25f);
        if (EngineScript.SceneDescriptor.GameType == ScreenType.Gameplay)
            scriptName = "ButtonReactions_" + EngineScript.SceneDescriptor.GameScriptName;
        else
        {
            scriptName = "ButtonReactions_" + newSceneName;
            if (newSceneName == EngineObjects.EngineConfig.mainScene)
                scriptName = EngineObjects.EngineConfig.mainSceneScript;
        }
            PrevSceneScriptNames.Push(scriptName);

        var ScriptObj = new GameObject(scriptName);
        // Type.GetType with a bare name finds the type only in the calling assembly or mscorlib;
        // if none is found the empty object is still created and its name was already pushed.
        var scriptType = System.Type.GetType(scriptName);
        if (scriptType != null) {
            ScriptObj.AddComponent(scriptType);
        }
        ScriptObj.transform.parent = ScriptsParent.transform;
        Camera cam = Camera.main;
        // Camera far plane and z are set from the z stack, and newCamPos.z is kept in step so the
        // move target sits at the same depth.
        cam.farClipPlane =  EngineObjects.zStackManager.CameraDepth;
        Vector3 pos = cam.gameObject.transform.position;
        pos.z = EngineObjects.zStackManager.Camera_z;
        newCamPos.z =   EngineObjects.zStackManager.Camera_z;
        cam.gameObject.transform.position = pos;

        // With a SceneMover the camera is animated; without one the button groups locked by
        // SetNewScene are unlocked here.
        if (_sceneMover != null) {
            StartCoroutine(MoveToNewScene(_sceneMover, newCamPos));
        } else {
            EngineObjects.ButtonsGroup.UnlockAllGroups();
        }
    }

    /// <summary>
    /// Order matters: groups are locked first so no click is handled mid-switch, and effects are
    /// shut down before StopAllCoroutines cancels their pending StopEffect calls. The old scripts
    /// are destroyed before CleanResources adds the new one.
    /// </summary>
    public void SetNewScene(string NewSceneName, bool bHideObjects = false) {
        EngineObjects.ButtonsGroup.LockAllGroups();
        Camera.main.backgroundColor = Color.white;
        _sceneMover = GameObject.Find("SceneMover");            
        ShutDownEffects();
        EngineObjects.ButtonsImportExport.RemoveButtons();
        EngineObjects.AlphaObj.AlphaObjects = new List<EngineObjects.AlphaObj>();
        PrevSceneName = CurrentSceneName;

        EngineObjects.ButtonsGroup.ClearAllGroupsExceptInterface();

        CurrentSceneName = NewSceneName;
        // Example: NewSceneName "Level1" in gameplay with extension "hard" gives CurrentSceneName
        // "Level1_hard" and loads "ButtonsSettings/Level1_hard".
        if (EngineScript.SceneDescriptor.GameType == ScreenType.Gameplay && SceneDescriptor.SceneExtension != string.Empty) {
            CurrentSceneName += "_" + EngineScript.SceneDescriptor.SceneExtension;
        }

        string TextSettings = EngineObjects.EngineUtils.LoadText("ButtonsSettings/" + CurrentSceneName, EngineObjects.EngineUtils.LoadingMethod.FromResources);
        // Cancels this component's pending coroutines, including an unfinished move or an earlier
        // CleanResources, so they cannot act on the new scene.
        StopAllCoroutines();
        Camera.main.backgroundColor = Color.white;
        string newScriptName = string.Empty;
        int ChildrenCount = ScriptsParent.transform.childCount;
        // Unity's Destroy takes effect at the end of the frame, so childCount and the indices stay
        // valid through this loop.
        for (int i = 0; i < ChildrenCount; i++) {
            Destroy(ScriptsParent.transform.GetChild(i).gameObject);
        }
        if (PrevSceneScriptNames.Count > 0 &&
            levelsChangeDirection == false) {   // если мы напрвляемся к первой сцене
            newScriptName = PrevSceneScriptNames.Pop().ToString();
        }
        // The camera position is saved before SetSceneSettings changes it, so the camera can be
        // returned there and animated toward the new position afterwards.
        Vector3 _sceneMoverOldPos = Vector3.zero;
        if (_sceneMover != null) {
            _sceneMoverOldPos = Camera.main.transform.position;
        }
        
        EngineObjects.ButtonsImportExport.SetSceneSettings(TextSettings, bHideObjects);
        if (_sceneMover != null) {
            // The new position becomes the move target. The camera goes back to its old x and y at
            // the new z, and the mover sits 5 units farther along z, where MoveToNewScene expects
            // it.
            newCamPos = Camera.main.transform.position;
            _sceneMoverOldPos.z = newCamPos.z;
            Camera.main.transform.position = _sceneMoverOldPos;
            _sceneMoverOldPos.z += 5;
            _sceneMover.transform.position = _sceneMoverOldPos;//приводим _sceneMover в удобную позицию для MoveToNewScene
        }
        StartCoroutine(CleanResources(newScriptName, NewSceneName));
    }
    
    /// <summary>
    /// For left or right movers, the camera's y is aligned with the target and its z with the
    /// stack, and the mover is placed 5 units behind it. The camera is then moved to NewCamPos over
    /// MovingInterval seconds. After that wait, single clicks are re-enabled, listeners are told
    /// the move finished, and the mover is destroyed.
    /// </summary>
    IEnumerator MoveToNewScene(GameObject SceneMover, Vector3 NewCamPos) {
        float MovingInterval = 1.0f;
        SceneMoverObj SMO = SceneMover.GetComponent<SceneMoverObj>();
        if (SMO.MovingDir == SceneMoverObj.MovingDirection.Left ||
            SMO.MovingDir == SceneMoverObj.MovingDirection.Right) {                  // уровнять y-координаты камеры и фона.
            Vector3 CamPos = Camera.main.transform.position;
            if (CamPos.y != NewCamPos.y) {
                CamPos.y = NewCamPos.y;
            }
            CamPos.z = NewCamPos.z;                                                     // расположить камеру на уровне стека
            Camera.main.transform.position = CamPos;
            CamPos.z += 5;
            SceneMover.transform.position = CamPos;     // вынести фон в сторону.
        }
        EngineObjects.MovingObj.CreateMovingObject(Camera.main.gameObject, NewCamPos, false, true, MovingInterval);     // перемещаем камеру в позицию на новом уровне стека
        // Each broadcast is sent only when a listener is registered for that event.
        if (Messenger.eventTable.ContainsKey("CameraMovementStarted")) {
            Messenger.Broadcast("CameraMovementStarted");
        }
        yield return new WaitForSeconds(MovingInterval);
        EngineObjects.ButtonObj.bAllowSingleClick = true;
        if (Messenger.eventTable.ContainsKey("SceneMovementFinished")) {
            Messenger.Broadcast("SceneMovementFinished");
        }
        StartCoroutine(DestroySceneMover());
    }

    /// <summary>
    /// Releases render textures and destroys the tracked mover. If none was tracked, it waits three
    /// frames, then looks up an object named "SceneMover" again and destroys it. Outside the main
    /// scene it then asks listeners to show the stamp.
    /// </summary>
    IEnumerator DestroySceneMover() {
        bool __isLeave = true;
        EngineObjects.CutPartOfImage.ReleaseRenderTextures();
        if (_sceneMover != null) {
            Destroy(_sceneMover);
            __isLeave = false;
        }
        _sceneMover = null;
        for (int i = 0; i < 3; i++) {
            yield return null;
        }
        if (__isLeave) {
            _sceneMover = GameObject.Find("SceneMover");
            if (_sceneMover != null) {
                Destroy(_sceneMover);
            }
            _sceneMover = null;
        }
        if (CurrentSceneName != EngineObjects.EngineConfig.mainScene &&
            Messenger.eventTable.ContainsKey("mg_cpStampAction")) {
            Messenger.Broadcast<CPStampAction, bool>("mg_cpStampAction", CPStampAction.Show, false);
        }
    }

    /// <summary>
    /// Runs every frame. The engine is rebuilt whenever the "SetNewScene" listener is gone, and the
    /// component destroys itself once there is no main camera. The object named
    /// AppConfig.nameUIContainer must exist, or the first line throws. While that container has
    /// children, a new corRateThisAppEscTrue coroutine starts each frame.
    /// </summary>
    private void LateUpdate() {
        if (GameObject.Find(AppConfig.nameUIContainer).transform.childCount != 0)
        {
            StartCoroutine(corRateThisAppEscTrue());
        }
        if (GameObject.Find("quit_menu(Clone)") && CurrentSceneName == "Select_Content")
        {
            Destroy(GameObject.Find("quit_menu(Clone)"));
        }
        if (Camera.main == null) {
            Destroy(this);
            return;
        }
        if (Messenger.eventTable.ContainsKey("SetNewScene") == false) {
            Debug.Log("Engine:SetNewScene".AddTime());
            ScriptsParent = new GameObject("ScriptsParent");
            EngineObjects.zStackManager.Set_zStack(zStackLength,HeapCapacity);
            Initialize();
        }
        // Input is sampled once here so every coroutine started below sees the same per-frame
        // values.
        EngineObjects.CommonVariables.TimeDelta = Time.deltaTime;
        MousePos = InputMT.mousePosition;
        MouseWorldCoords = Camera.main.ScreenPointToRay(MousePos).origin;
        bMouseDown = InputMT.GetMouseButtonDown(0);
        bMouseUp = InputMT.GetMouseButtonUp(0);
        bMouseKeptDown = InputMT.GetMouseButton(0);

        if (bReadyToProcessMouse) {
            bReadyToProcessMouse = false;
            StartCoroutine(ProcessMouseEvents());
        }

        // ProcessTransforms sets all five tested flags before computing readiness and never yields
        // early, so this flag is true again after each run and transforms advance every frame.
        if (bReadyToProcessTransform) {
            bAlphaProcessed      = false;
            bPositionsProcessed  = false;
            bRotationsProcessed  = false;
            bScalingProcessed    = false;
            bBouncingProcessed   = false;
            bPingPongProcessed   = false;
            StartCoroutine(ProcessTransforms());
        }
        StartCoroutine(ProcessButtons());        
    }

    /// <summary>
    /// Acts only on the press frame. A hit button is dispatched only if no global lock is set and
    /// its group is unlocked, and also only if the button itself is unlocked or is a radio button.
    /// Info, interface and slider groups get their own message names; every other group gets
    /// "ButtonClicked".
    /// </summary>
    private IEnumerator ProcessButtons() {
        EngineObjects.ButtonObj.ClickedButton = null;
        if (bMouseDown) {
            EngineObjects.ButtonObj.CheckButtons();
            if (EngineObjects.ButtonObj.ClickedButton != null) {
                if (EngineObjects.ButtonsGroup.bAllLocked == false && !EngineObjects.ButtonObj.ClickedButton.BtnGroup.bLocked) {
                    if (!(EngineObjects.ButtonObj.ClickedButton.bLocked) || EngineObjects.ButtonObj.ClickedButton.BtnType == EngineObjects.ButtonType.RadioButton) {
                        string SceneName = Path.GetFileNameWithoutExtension(SceneManager.GetActiveScene().name);
                        switch (EngineObjects.ButtonObj.ClickedButton.ButtonGroupType) {
                            case EngineObjects.ButtonGroupType.InfoButton_3:
                            Messenger.Broadcast("ButtonClicked_InfoButton_3", EngineObjects.ButtonObj.ClickedButton);
                            yield break;
                            case EngineObjects.ButtonGroupType.Interface:
                            Messenger.Broadcast("ButtonClicked_Interface", EngineObjects.ButtonObj.ClickedButton);
                            yield break;
                            case EngineObjects.ButtonGroupType.SliderBase:
                            case EngineObjects.ButtonGroupType.SliderPointer:
                            Messenger.Broadcast("ButtonClicked_Slider", EngineObjects.ButtonObj.ClickedButton);
                            yield break;
                            default:
                            Messenger.Broadcast("ButtonClicked", EngineObjects.ButtonObj.ClickedButton);
                            break;
                        }
                    }
                }
            }
        }
        yield break;
    }

    /// <summary>
    /// The ready flag is restored on both paths so the next frame can start this again.
    /// </summary>
    private IEnumerator ProcessMouseEvents() {
        if (EngineObjects.ButtonsGroup.bAllLocked) {
            bReadyToProcessMouse = true;
            yield break;
        } else {
            bReadyToProcessMouse = true;
            // While held, the dragged object follows MouseShift + MouseWorldCoords +
            // AdditionalShift at its own z; the release frame ends the drag through
            // DraggedObj.Delete.
            if (EngineObjects.DraggedObj.CurrentDraggedObj != null && 
                EngineObjects.DraggedObj.CurrentDraggedObj.bLocked == false) {
                if (bMouseUp) {
                    EngineObjects.DraggedObj.Delete();
                }
                // Checked again because Delete on a release frame may have cleared the dragged
                // object.
                if (bMouseKeptDown && EngineObjects.DraggedObj.CurrentDraggedObj != null) {
                    bool bDestroyed = EngineObjects.DraggedObj.CurrentDraggedObj.gObj == null;
                    if (bDestroyed) {
                        EngineObjects.DraggedObj.CurrentDraggedObj = null;
                    } else {
                        Vector3 newPos = EngineObjects.DraggedObj.CurrentDraggedObj.MouseShift + MouseWorldCoords + EngineObjects.DraggedObj.CurrentDraggedObj.AdditionalShift;
                        newPos.z = EngineObjects.DraggedObj.CurrentDraggedObj.gObj.transform.position.z;
                        EngineObjects.GeneralGameObject GGO = null;
                        if (EngineObjects.GeneralGameObject.GeneralObjectsList.ContainsKey(EngineObjects.DraggedObj.CurrentDraggedObj.gObj)) {
                            GGO = EngineObjects.GeneralGameObject.GeneralObjectsList[EngineObjects.DraggedObj.CurrentDraggedObj.gObj];
                        }
                        if (GGO != null) {
                            if (GGO.btnObj != null) {
                                // Slider pointers are constrained by their slider. Other
                                // registered buttons are clamped to the visible world rect, e.g. x
                                // 6.2 with xMax 5 becomes 5. Objects with no GeneralGameObject
                                // entry or no button move unclamped.
                                if (GGO.btnObj.ButtonGroupType == EngineObjects.ButtonGroupType.SliderPointer) {
                                    var aSlider = SliderObj.Sliders[EngineObjects.DraggedObj.CurrentDraggedObj.gObj.name];
                                    newPos = aSlider.CorrectCoords(newPos);
                                } else { /*не слайдер*/
                                    if (newPos.x > EngineObjects.DeviceObj.WorldScreenRect.xMax) {
                                        newPos.x = EngineObjects.DeviceObj.WorldScreenRect.xMax;
                                    }
                                    if (newPos.x < EngineObjects.DeviceObj.WorldScreenRect.xMin) {
                                        newPos.x = EngineObjects.DeviceObj.WorldScreenRect.xMin;
                                    }
                                    if (newPos.y > EngineObjects.DeviceObj.WorldScreenRect.yMax) {
                                        newPos.y = EngineObjects.DeviceObj.WorldScreenRect.yMax;
                                    }
                                    if (newPos.y < EngineObjects.DeviceObj.WorldScreenRect.yMin) {
                                        newPos.y = EngineObjects.DeviceObj.WorldScreenRect.yMin;
                                    }
                                }
                            }
                        }
                        EngineObjects.DraggedObj.CurrentDraggedObj.gObj.transform.position = newPos;
                    }
                }
            }
            bReadyToProcessMouse = true;
            yield break;
        }
    }

    /// <summary>
    /// Runs each animator once per frame in a fixed order: move, rotate, scale, bounce, alpha,
    /// ping-pong, then camera panning, skipping null cameras.
    /// </summary>
    private IEnumerator ProcessTransforms() {
        MoveObjects();
        RotateObjects();
        ScaleObjects();
        BounceObjects();
        AlphaBlendObjects();
        PingPongObjects();
        foreach (var Cam in EngineObjects.CameraPanObj.PanningCameras) {
            if (Cam != null) {
                Cam.Pan();
            }
        }
        bReadyToProcessTransform = (bAlphaProcessed && bPositionsProcessed && bRotationsProcessed && bScalingProcessed && bBouncingProcessed);
        yield break;
    }

    private void PingPongObjects() {
        // Iterating from the end keeps the remaining indices valid if ChangeState removes the
        // current entry.
        for (int i = PingPongObject.CyclingObjects.Count - 1; i >= 0; i--) {
            PingPongObject.CyclingObjects[i].ppObj.ChangeState();
        }
        bPingPongProcessed = true;
    }

    private void MoveObjects() {
        EngineObjects.MovingObj.Move();
        bPositionsProcessed = true;
    }

    private void RotateObjects() {
        EngineObjects.RotatingObj.Rotate();
        bRotationsProcessed = true;
    }

    private void ScaleObjects() {
        EngineObjects.ScalingObj.Scale();
        bScalingProcessed = true;
    }

    private void BounceObjects() {
        EngineObjects.BouncingObj.Bounce();
        bBouncingProcessed = true;
    }

    private void AlphaBlendObjects() {
        EngineObjects.AlphaObj.ChangeAlpha();
        bAlphaProcessed = true;
    }

    #region ************************** Check Rate This App ***************************
    #region scripts
    
    /// <summary>
    /// Called on a back action. When the counter equals either threshold, the network is reachable
    /// and no review is recorded, it resets the counter and locks the groups. It then closes an
    /// open UI view and goes back, or shows the RateThisApp prefab, in which case StartReturnBack
    /// is not called here. Otherwise it counts the call and goes back. Example: threshold 3 goes
    /// back on calls one to three, then prompts on the fourth.
    /// </summary>
    public static void RateThisAppBack( ButtonReactions BtnReactInfo)
    {
        onRateThisApp = PlayerPrefs.GetInt(MgCommonUtils.GetTypeToPlayerPrefs<ReviewButton>(), 0);

        if ((counterRateThisApp == runRateThisApp || counterRateThisApp == runRateThisAppless) && Application.internetReachability != NetworkReachability.NotReachable && onRateThisApp==0)
        {
            EngineObjects.ButtonsGroup.LockAllGroups();
            counterRateThisApp = 0;
            if (GameObject.Find(AppConfig.nameUIContainer).transform.childCount != 0)
            {
                Messenger.Broadcast("Rate_App_Close");
                BtnReactInfo.StartReturnBack();
            }                
            else
            {
                GameObject go = Resources.Load<GameObject>("Prefabs/RateThisApp");
                Instantiate(go, GameObject.Find(AppConfig.nameUIContainer).transform);
                Vector3 bd = new Vector3(0, 0, -700);
                go.transform.position = bd;
            }
        }
        else
        {
            counterRateThisApp = counterRateThisApp + 1;
            BtnReactInfo.StartReturnBack();
        }


    }


    /// <summary>
    /// Waits half a second so the UI view exists, then sets isHookEsc on the CloseUIView of the
    /// object named "Close", if there is one.
    /// </summary>
    IEnumerator corRateThisAppEscTrue()
    {
        yield return new WaitForSeconds(0.5f);
        if(GameObject.Find("Close")!=null)
        GameObject.Find("Close").transform.GetComponent<CloseUIView>().isHookEsc = true;
    }

    #endregion
    #endregion
}
