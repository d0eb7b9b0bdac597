/*
 * Holds app-wide state in one persistent behaviour and runs start-up in a fixed order. DoAwake
 * reads the settings, sets the frame rate and sleep timeout, picks the main scene as the load
 * target and sends a one-time device analytics event. Start then registers the parental gate and
 * starts the other service controllers over several frames. Open overlay views are kept as bit
 * flags in one mode value that the query properties test. The interface language is resolved
 * lazily, then broadcast and stored when it changes, and several values are cached behind a "not
 * read yet" sentinel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Beldero.Utils;

using ZalteRex.Services.Push;
using ZalteRex.Services.DynamicLinks;

/// <summary>
/// App state.
/// Contain some common environment states.
/// </summary>
public class AppState : GlobalSingletonBehaviour<AppState>
{
    /// <summary>
    /// Cached in DoAwake from AppSettings.instance; the scene, language and start-up members below
    /// read it, so they rely on DoAwake having run first.
    /// </summary>
    private AppSettings _appSettings;

    /// <summary>
    /// When true, the next LoadScene(int) goes to the banner scene instead of the requested one.
    /// Both LoadScene overloads clear it once the banner scene is loaded.
    /// </summary>
    public bool forceLoadBanner;
    private GameObject _uiContainer;
    [System.NonSerialized]
    public bool lockWidgets = false;
    /// <summary>
    /// Bit flags of the overlay views now open; None means nothing is shown. It changes through
    /// uiViewMode, which broadcasts, or through the PlayMaker helpers and ResetState, which write
    /// the field directly and do not broadcast.
    /// </summary>
    private CyreDorUIViewMode _uiViewMode = CyreDorUIViewMode.None;
    /// <summary>
    /// None means not resolved yet; the currentLang getter fills it on first read.
    /// </summary>
    [System.NonSerialized]
    private CyreDorUILang _currentLang = CyreDorUILang.None;

    #region Implement of properties
    /**************************************************************************/
    /* Properties                                                             */
    /**************************************************************************/
    [System.NonSerialized]
    private int _checkDUID = -1;
    /// <summary>
    /// Read lazily from PlayerPrefs, with 1 as the default when no key is stored. In the field, -1
    /// marks "not read yet", so a stored negative value would be re-read on every get. The setter
    /// writes through and saves at once.
    /// </summary>
    public int checkDUID {
        get {
            if(_checkDUID < 0)
                _checkDUID = PlayerPrefs.GetInt("mg_CheckDUID", 1);
            return _checkDUID;
        }
        set {
            _checkDUID = value;
            PlayerPrefs.SetInt("mg_CheckDUID", _checkDUID);
            PlayerPrefs.Save();
        }
    }

    [System.NonSerialized]
    private int _inAppPatch = -1;
    /// <summary>
    /// Uses the same lazy pattern as checkDUID, but the stored default is 0, so a fresh install
    /// reads 0 until ApplyInAppPatch stores another value.
    /// </summary>
    public int inAppPatch {
        get {
            if(_inAppPatch < 0)
                ReadInAppPatch();
            return _inAppPatch;
        }
    }
    
    /// <summary>
    /// Updates the cache and PlayerPrefs together and saves immediately, so the value is on disk as
    /// soon as the call returns.
    /// </summary>
    public void ApplyInAppPatch(int patch = 1) {
        _inAppPatch = patch;
        PlayerPrefs.SetInt("mg_InAppPatch", _inAppPatch);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reloads the cache from PlayerPrefs, dropping any value set in memory only; the result is 0
    /// when nothing was stored.
    /// </summary>
    public void ReadInAppPatch() {
        _inAppPatch = PlayerPrefs.GetInt("mg_InAppPatch", 0);
    }
    
    /// <summary>
    /// Returns both flags to their fresh-install values, patch 0 and checkDUID 1, and each is
    /// saved.
    /// </summary>
    public void ResetInAppPatch() {
        ApplyInAppPatch(0);
        checkDUID = 1;
    }

    public CyreDorPlatform platform {
        get {
            return MgUnityHelper.platform;
        }
    }
    
    /// <summary>
    /// Set once in Start, right after ParentalGateService is registered with the factory; it is
    /// null before Start runs.
    /// </summary>
    public IParentalGateService parentalGateSvc {
        get; private set;
    }
    
    #endregion

    #region Override Monobehaviour Functions
    /**************************************************************************/
    /* Override Monobehaviour Functions                                       */
    /**************************************************************************/

    protected override void DoAwake ()
    {
        base.DoAwake ();
        _appSettings = AppSettings.instance;

        Application.targetFrameRate = 60;

        Screen.sleepTimeout = _appSettings.ui.sleepTimeout;

        // The main scene is the default load target until LoadScene(int) changes it.
        loadingSceneIndex = _appSettings.scene.mainIndex;
        
        // Device info
        int existedDeviceInfoShort = PlayerPrefs.GetInt("UA_DeviceInfoShort", 0);
        // The flag is written before the event is sent and saved after it, so the event goes out
        // once per install. The device data is gathered only on that first run.
        if(existedDeviceInfoShort == 0) {
            PlayerPrefs.SetInt("UA_DeviceInfoShort", 1);

            float screenSizeInch = SysUtilsProxy.screenSize;

            string eventName = "DeviceInfoShort";

            Dictionary<string, object> contentData = new Dictionary<string, object>();

            contentData.Add("API", SysUtilsProxy.apiLevel);
            contentData.Add("CPU", SystemInfo.processorType);
            contentData.Add("RAM", SystemInfo.systemMemorySize);
            contentData.Add("GPURAM", SystemInfo.graphicsMemorySize);
            // Formatted to one decimal place, so 9.72 becomes "9.7 inch".
            contentData.Add("SCREENSIZE", screenSizeInch.ToString("0.0") + " inch");

            UnityEngine.Analytics.Analytics.CustomEvent(eventName, contentData);
            
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Runs as a coroutine, and each yield return null waits one frame. The service start-ups are
    /// therefore spread over several frames in this order rather than all run in the first frame.
    /// </summary>
    IEnumerator Start ()
    {
        Debug.Log (MgUnityExtension.AddTime ("AppState: Start: Begin ..."));
        
        // The gate class is registered, and parentalGateSvc is taken from the factory, before any
        // controller below is run.
        MgSvcFactory<IParentalGateService>.RegisterClass<ParentalGateService>();
        parentalGateSvc = MgSvcFactory<IParentalGateService>.instance;

        Debug.Log (MgUnityExtension.AddTime ("AppState: Start: AppDomainController run..."));
        GlobalSingletonBehaviour<AppDomainController>.Run (false);
        
        Debug.Log (MgUnityExtension.AddTime ("AppState: Start: AppsIdContoller run..."));
        GlobalSingletonBehaviour<AppsIdContoller>.Run (false);

        yield return null;
        
        Debug.Log(MgUnityExtension.AddTime("AppState: Start: AppPushController run..."));
        // The push controller is started only when push is enabled in the settings.
        if(_appSettings.pns.enabled) {
            GlobalSingletonBehaviour<OneSignalPushController>.Run(false);
        }

        yield return null;
        
        // Demo builds skip both purchase paths and full-version tracking. In other builds exactly
        // one of IAPProxyController or GFVController runs, chosen by iap.enabled.
        if(_appSettings.appInfo.activeAppType != CyreDorType.Demo) {
            if(_appSettings.iap.enabled) {
                Debug.Log (MgUnityExtension.AddTime ("AppState: Start: IAPProxyService run..."));
                GlobalSingletonBehaviour<IAPProxyController>.Run (false);
            }
            else {
                Debug.Log (MgUnityExtension.AddTime ("AppState: Start: GFVController run..."));
                GlobalSingletonBehaviour<GFVController>.Run (false);
            }

            yield return null;
            
            // Still inside the non-Demo branch, so Demo builds never start this controller.
            if(_appSettings.appInfo.trackFullVersion) {
                Debug.Log (MgUnityExtension.AddTime ("AppState: Start: FVTSwitch run..."));
                GlobalSingletonBehaviour<FVTSwitchAppController>.Run (false);
            }
        }

        // Input is set up before the cross-promotion controller is started.
        InitInputMT();
        
        yield return null;

        yield return null;

        Debug.Log (MgUnityExtension.AddTime ("AppState: Start: CPStateController run..."));
        // On TV devices cross-promotion is turned off in the shared settings before
        // CPStateController is run, so the change is already in place when it starts.
        if(SysUtilsProxy.isTV) {
            _appSettings.cp.disable = true;
        }
        GlobalSingletonBehaviour<CPStateController>.Run (false);

        Debug.Log (MgUnityExtension.AddTime ("AppState: Start: End..."));
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();        
    }
    
    #endregion

    /// <summary>
    /// Gets or sets the index of the loading scene.
    /// </summary>
    /// <value>The index of the loading scene.</value>
    [System.NonSerialized]
    private int _loadingSceneIndex = -1;
    /// <summary>
    /// Stays -1 until DoAwake sets the main index; after that only LoadScene(int) and ResetState
    /// change it.
    /// </summary>
    public int loadingSceneIndex {
        get {
            return _loadingSceneIndex;
        }
        private set {
            _loadingSceneIndex = value;
        }
    }

    /// <summary>
    /// Loading the banner scene or the current loading scene.
    /// </summary>
    /// <param name="loadBanner">Load the banner scene.</param>
    public void LoadScene(bool loadBanner) {
        // true loads the banner scene and clears forceLoadBanner; false loads the stored index
        // without changing it.
        if(loadBanner) {
            forceLoadBanner = false;
            SceneManager.LoadScene(_appSettings.scene.bannerIndex);            
        }
        else {
            SceneManager.LoadScene(_loadingSceneIndex);
        }
    }

    /// <summary>
    /// Loading the specified sceneIndex.
    /// </summary>
    /// <param name="sceneIndex">Scene index.</param>
    public void LoadScene(int sceneIndex) {
        // A negative index is replaced by 1, so LoadScene(-5) stores and loads scene 1. The index
        // is stored even when the banner loads instead, so a later LoadScene(false) goes to the
        // requested scene.
        loadingSceneIndex = sceneIndex;

        if(_loadingSceneIndex < 0) {
            loadingSceneIndex = 1;
        }

        if(forceLoadBanner) {
            forceLoadBanner = false;
            SceneManager.LoadScene(_appSettings.scene.bannerIndex);            
        }
        else {
            SceneManager.LoadScene(_loadingSceneIndex);
        }
    }

    /// <summary>
    /// Inits the input MT.
    /// </summary>
    void InitInputMT() {
        // Reads AppSettings.instance rather than _appSettings. ResetState also calls this method,
        // so multi-touch is turned on again on every reset.
        if(AppSettings.instance.usingInputMT) {
            Debug.Log (MgUnityExtension.AddTime ("AppState: Start: InputMT run..."));
            
            Input.multiTouchEnabled = true;
            
            InputMT _dynamic = InputMT.Instance;
        }
    }

    #region Implement of Public Functions
    /**************************************************************************/
    /* Implement of Public Functions                                          */
    /**************************************************************************/
    
    /// <summary>
    /// Resets the state.
    /// </summary>
    public void ResetState() {
        // Returns the scene, widget lock and view mode to their start values. The view-mode change
        // is not broadcast because the field is written directly.
        _loadingSceneIndex = _appSettings.scene.mainIndex;
        lockWidgets = false;
        _uiViewMode = CyreDorUIViewMode.None;

        ButtonWidgetStd.ResetTouchInProcess();

        ResetAspect();

        InitInputMT();        
    }
    
    /// <summary>
    /// Resets the aspect.
    /// </summary>
    public void ResetAspect() {
        // Both caches go back to their "not computed" sentinels, so the next read of aspect and
        // aspectIndex computes them again.
        _aspect = CyreDorAspectRatio.AspectOthers;
        _aspectIndex = -1;
        
        MgCommonUtils.ResetAspect();
    }
    
    #endregion

    #region Readonly properties
    /**************************************************************************/
    /* Readonly properties                                                    */
    /**************************************************************************/

    /// <summary>
    /// Gets the aspect.
    /// </summary>
    /// <value>The aspect.</value>
    [System.NonSerialized]
    private CyreDorAspectRatio _aspect = CyreDorAspectRatio.AspectOthers;
    /// <summary>
    /// AspectOthers also serves as the "not computed" mark, so if MgCommonUtils.GetAspectRatio
    /// returns AspectOthers, the value is computed again on every read.
    /// </summary>
    public CyreDorAspectRatio aspect {
        get {
            if(_aspect == CyreDorAspectRatio.AspectOthers) {
                _aspect = MgCommonUtils.GetAspectRatio ();
            }
            return _aspect;
        }
    }

    /// <summary>
    /// Gets the index of the aspect.
    /// </summary>
    /// <value>The index of the aspect.</value>
    [System.NonSerialized]
    private int _aspectIndex = -1;
    /// <summary>
    /// A negative value means not computed yet; the first read fills the cache.
    /// </summary>
    public int aspectIndex {
        get {
            if(_aspectIndex < 0) {
                _aspectIndex = MgCommonUtils.GetAspectRatioToIndex();
            }
            return _aspectIndex;
        }
    }

    [System.NonSerialized]
    public bool forceCreateUIContainer = true;
    [System.NonSerialized]
    public Vector3 uiContainerLocalPos = new Vector3(0.0f, 0.0f, 10.0f);
    
    /// <summary>
    /// Looks for a child named UIContainer under the main camera and caches it. If none exists and
    /// forceCreateUIContainer is true, it creates one parented to the camera at uiContainerLocalPos
    /// with unit scale. It returns null when nothing is found and creation is off, and it needs
    /// Camera.main to exist on the first access.
    /// </summary>
    public GameObject uiContainer {
        get {
            if (_uiContainer == null) {
                _uiContainer = Camera.main.gameObject.FindChild (AppConfig.nameUIContainer);
                if (_uiContainer == null && forceCreateUIContainer) {
                    _uiContainer = new GameObject(AppConfig.nameUIContainer);
                    _uiContainer.transform.parent = Camera.main.transform;
                    _uiContainer.transform.localPosition = uiContainerLocalPos;
                    _uiContainer.transform.localScale = Vector3.one;
                    
                    _uiContainer.AddComponent<AdaptUIContainer>();
                }
            }
            
            return _uiContainer;
        }
    }
    
    [System.Obsolete("use property uiContainer")]
    public GameObject UIContainer {
        get {
            return uiContainer;
        }
    }

    public CyreDorUIViewMode uiViewMode {
        get {
            return _uiViewMode;
        }

        // Only a real change broadcasts, and the event is sent only when the messenger table
        // already has an entry for the key.
        set {
            if(_uiViewMode != value) {
                _uiViewMode = value;
                if(Messenger.eventTable.ContainsKey("CyreDorUIViewMode")) {
                    Messenger.Broadcast<CyreDorUIViewMode>("CyreDorUIViewMode", _uiViewMode);
                }
            }
        }
    }

    [System.Obsolete("use property uiViewMode")]
    public CyreDorUIViewMode UIViewMode {
        get {
            return _uiViewMode;
        }
        
        set {
            uiViewMode = value;
        }
    }
    
    public bool isShowUIView {
        get {
            // When DummyView is set, a view counts as shown only if another flag is also set:
            // DummyView alone gives false, DummyView|ParentalGateView gives true. Without
            // DummyView, any value other than None gives true.
            if((_uiViewMode & CyreDorUIViewMode.DummyView) == CyreDorUIViewMode.DummyView)
                return _uiViewMode != CyreDorUIViewMode.DummyView;
            return _uiViewMode != CyreDorUIViewMode.None;
        }
    }

    [System.Obsolete("use property isShowUIView")]
    public bool IsShowUIView {
        get {
            return isShowUIView;
        }
    }
    
    public bool isShowParentalGate {
        get {
            return (_uiViewMode & CyreDorUIViewMode.ParentalGateView) == CyreDorUIViewMode.ParentalGateView;
        }
    }

    [System.Obsolete("use property isShowParentalGate")]
    public bool IsShowParentalGate {
        get {
            return isShowParentalGate;
        }
    }
    
    public bool isShowCrossPromotion {
        get {
            return (_uiViewMode & CyreDorUIViewMode.CrossPromotionView) == CyreDorUIViewMode.CrossPromotionView;
        }
    }

    [System.Obsolete("use property isShowCrossPromotion")]
    public bool IsShowCrossPromotion {
        get {
            return isShowCrossPromotion;
        }
    }
    
    public bool isShowBuyFullVersion {
        get {
            // The flag tested comes from the purchase settings, so which view counts as
            // buy-full-version is set there. If that setting holds several flags, all of them must
            // be set.
            return (_uiViewMode & AppSettings.instance.iap.getFullVersionViewMode) == AppSettings.instance.iap.getFullVersionViewMode;
        }
    }

    [System.Obsolete("use property isShowBuyFullVersion")]
    public bool IsShowBuyFullVersion {
        get {
            return isShowBuyFullVersion;
        }
    }

    public bool isShowInAppUIView {
        get {
            // True when any one of the three in-app flags is set.
            return (_uiViewMode & CyreDorUIViewMode.InAppView) == CyreDorUIViewMode.InAppView ||
                (_uiViewMode & CyreDorUIViewMode.InAppActionView) == CyreDorUIViewMode.InAppActionView ||
                (_uiViewMode & CyreDorUIViewMode.InfoWithInAppView) == CyreDorUIViewMode.InfoWithInAppView;
        }
    }

    [System.Obsolete("use property isShowInAppUIView")]
    public bool IsShowInAppUIView {
        get {
            return isShowInAppUIView;
        }
    }

    public bool isShowDummyView {
        get {
            return (_uiViewMode & CyreDorUIViewMode.DummyView) == CyreDorUIViewMode.DummyView;
        }
    }

    [System.Obsolete("use property isShowDummyView")]
    public bool IsShowDummyView {
        get {
            return isShowDummyView;
        }
    }

    public bool isShowFadingView {
        get {
            return (_uiViewMode & CyreDorUIViewMode.FadingView) == CyreDorUIViewMode.FadingView;
        }
    }

    [System.Obsolete("use property isShowFadingView")]
    public bool IsShowFadingView {
        get {
            return (_uiViewMode & CyreDorUIViewMode.FadingView) == CyreDorUIViewMode.FadingView;
        }
    }

    /// <summary>
    /// Adds the PlayMaker flag only when no view is shown and returns whether it did. A lone
    /// DummyView does not block it. The field is written directly, so no view-mode event is
    /// broadcast.
    /// </summary>
    public bool ApplyPlayMakerUIView() {
        if(isShowUIView) return false;
        
        _uiViewMode = _uiViewMode | CyreDorUIViewMode.PlayMakerView;
        return true;
    }
    
    public void ResetPlayMakerUIView() {
        // Clears only the PlayMaker bit and leaves the other open views set.
        _uiViewMode = _uiViewMode & (~CyreDorUIViewMode.PlayMakerView);
    }

    /// <summary>
    /// In multi-language mode the OS language is tried first, then the settings default, then
    /// English, and the result is kept only if supportedLang marks it true. Otherwise the settings
    /// default, or English, is returned. For example, OS French with French missing or false in
    /// supportedLang gives ui.defaultLang, or English if that is None. In single-language mode the
    /// OS is ignored and None becomes en_US.
    /// </summary>
    public CyreDorUILang defaultLang {
        get {
            if(_appSettings.ui.isMultiLang) {
                CyreDorUILang langOS = Application.systemLanguage.ToCyreDorUILang();
                if(langOS == CyreDorUILang.None) {
                    langOS = _appSettings.ui.defaultLang;
                    if(langOS == CyreDorUILang.None) {
                        langOS = CyreDorUILang.English;                        
                    }
                }

                var supportedLang = _appSettings.ui.supportedLang;
                if(supportedLang.ContainsKey(langOS) && supportedLang[langOS]) {
                    return langOS;
                }
                langOS = _appSettings.ui.defaultLang;
                if(langOS == CyreDorUILang.None) {
                    langOS = CyreDorUILang.English;                        
                }
                return langOS;
            }

            CyreDorUILang lang = _appSettings.ui.defaultLang;
            return lang == CyreDorUILang.None ? CyreDorUILang.en_US : lang;
        }
    }
    
    [System.Obsolete("use property DefaultLang")]
    public CyreDorUILang DefaultLang {
        get {
            return defaultLang;
        }
    }
    
    public CyreDorUILang currentLang {
        get {
            // Resolved once. In multi-language mode the stored string wins when it names a defined
            // enum value; otherwise defaultLang is used. Later reads return the cache.
            if(_currentLang == CyreDorUILang.None) {
                CyreDorUILang newLang = defaultLang;

                if(_appSettings.ui.isMultiLang) {
                    string defSupId = PlayerPrefs.GetString("CyreDorUIViewEvent.LangUI", newLang.ConvertToString());
                    if (CyreDorUILang.IsDefined(typeof(CyreDorUILang), defSupId))
                        _currentLang = defSupId.ConverToEnum<CyreDorUILang>();
                    else
                        _currentLang = newLang;
                }
                else
                    _currentLang = newLang;
            }
            return _currentLang;
        }
        set {
            // None is rejected with an error log and leaves the language unchanged.
            if(value == CyreDorUILang.None) {
                Debug.LogError(MgUnityExtension.AddTime("CurrentLang: attempt set ") + value);
                return;
            }
            
            CyreDorUILang oldLang = _currentLang;
            _currentLang = value;
            // The broadcast is sent even when the language is unchanged, but PlayerPrefs is
            // written only on a real change.
            if(Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.LangUI")) {
                Messenger.Broadcast<CyreDorUILang>("CyreDorUIViewEvent.LangUI", _currentLang);
            }

            if(_currentLang != oldLang) {
                PlayerPrefs.SetString("CyreDorUIViewEvent.LangUI", _currentLang.ConvertToString());
                PlayerPrefs.Save();
            }
        }
    }
    
    [System.Obsolete("use property currentLang")]
    public CyreDorUILang CurrentLang {
        get {
            return currentLang;
        }
        set {
            currentLang = value;
        }
    }
    
    public string currentLangStr {
        get {
            return currentLang.ConvertToString();
        }
        set {
            // Enum.Parse throws on a name that is not defined, and a parsed None is logged and
            // ignored by the currentLang setter.
            currentLang = (CyreDorUILang)CyreDorUILang.Parse(typeof(CyreDorUILang), value);
        }
    }
    #endregion
}
