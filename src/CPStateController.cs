/*
 * Keeps a parsed app-list configuration loaded from either built-in resources or one of two
 * download slots on disk, and refreshes it from remote URIs in the background. BackgroundWorker
 * starts a config download once the network is reachable and the persisted update state is Ready.
 * Loader results come back as messenger events to OnRemoteUpdateData. A downloaded config is
 * parsed into appDataHolderNew, the image download is started, and on success that holder replaces
 * the active one. The active slot and update state persist in PlayerPrefs, and the class also
 * opens and fades out a prefab-based UI view on request events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Mage;
using Mage.Effects;

public class CPStateController : GlobalSingletonBehaviour<CPStateController>
{
	#region structs
	/// <summary>
	/// Selects which remote config URI GetRemoteCPConfigUri returns: App is built from the short
	/// bundle id, Cat from the product category, Com from the shared folder (see DoAwake).
	/// </summary>
	public enum RemoteTypeConfig:int {
		App = 0
		,Cat
		,Com
	};
	#endregion structs
	
	#region constants
	/// <summary>
	/// The name without extension is the Resources path form; the file form with a leading slash is
	/// appended to slot folders on disk.
	/// </summary>
	const string _cpConfigName = "cp31a";
	const string _cpConfigFile = "/cp31a.json";
	
	/// <summary>
	/// The first form starts with a slash for appending to remote URIs; the second has none, as
	/// Resources paths need.
	/// </summary>
	const string _cpSubFolder = "/UI/CP";
    const string _cpResFolder = "UI/CP";

    const string _cpSubFolderWithSlash = _cpSubFolder + "/";
    const string _cpResFolderWithSlash = _cpResFolder + "/";
    #endregion constants

    #region variables
    /// <summary>
    /// Loop condition of BackgroundWorker. DoAwake sets it false when no config parses or the
    /// settings disable the feature, so the coroutine started in Start ends after its first frame.
    /// </summary>
    public bool				isBackgroundWorker = true;
	/// <summary>
	/// When false, the worker still waits out each interval but never starts a download.
	/// </summary>
	public bool				isAccessToRunUpdate = true;
	
	private CP31AppDataHolder _appDataHolder = null;
	private CP31AppDataHolder _appDataHolderNew = null;
	
	public CPStampState 	stampState;
	/// <summary>
	/// -1 means not yet read from PlayerPrefs; the activeUpdate getter loads it on first use.
	/// </summary>
	private int 			_activeUpdate = -1;
	/// <summary>
	/// Static cache of the persisted loader state. None means not loaded yet, and DoDestroy resets
	/// it to None so the next read goes back to PlayerPrefs.
	/// </summary>
	private static DLCLoader.LoadingState _updateState = DLCLoader.LoadingState.None;
	
	/// <summary>
	/// The worker waits until _updateTimeInterval seconds have passed since this time, and each
	/// loader callback resets it, so the interval counts from the last result.
	/// </summary>
	private DateTime		_lastTimeUpdated = DateTime.Now;
	private string			_remoteCPUri = string.Empty;
	private string			_remoteCPAppConfigUri = string.Empty;
	private string			_remoteCPCatConfigUri = string.Empty;
	private string			_remoteCPConfigUri = string.Empty;
	
	private string			_localCPAppConfigUri = string.Empty;
	private string			_localCPResConfigUri = string.Empty;
	
	/// <summary>
	/// Seconds between update attempts and between elapsed-time checks; test mode in DoAwake lowers
	/// them to 150 and 60.
	/// </summary>
	private int				_updateTimeInterval = 10800; //3h
	private int				_checkInterval = 900; //15 min

	private AppSettings.CPSettings	_settings;
	#endregion variables


	#region properties
	/// <summary>
	/// Created lazily from the active slot's config; the second argument is true only when the
	/// active slot is 0, the built-in resources.
	/// </summary>
	public CP31AppDataHolder appDataHolder {
		get {
			if(_appDataHolder == null) {
				_appDataHolder = new CP31AppDataHolder(localCPConfigUri, activeUpdate == 0);
			}
			return _appDataHolder;
		}
		
		private set {
			_appDataHolder = value;
		}
	}
	
	public CP31AppDataHolder appDataHolderNew {
		get {
			if(_appDataHolderNew == null) {
				_appDataHolderNew = new CP31AppDataHolder();
			}
			return _appDataHolderNew;
		}
		
		private set {
			_appDataHolderNew = value;
		}
	}
	
	/// <summary>
	/// True when the current language's sequence has fewer than 2 entries, so a list with a single
	/// app also counts as empty.
	/// </summary>
	public bool isEmptyAppListForCurrentLang {
		get {
			if(appDataHolder.GetSequenceApp(AppState.instance.currentLang).Count < 2) {
				return true;
			}
			return false;
		}
	}
	[System.Obsolete("use property isEmptyAppListForCurrentLang")]
	public bool IsEmptyAppListForCurrentLang {
		get {
			return isEmptyAppListForCurrentLang;
		}
	}
	
	/// <summary>
	/// Slot holding the active config: 0 is built-in resources, 1 and 2 are download folders. The
	/// setter logs and ignores values outside 0..2 and writes PlayerPrefs only when the value
	/// changes.
	/// </summary>
	public int activeUpdate {
		get {
			if(_activeUpdate < 0) {
				_activeUpdate = PlayerPrefs.GetInt("mg_CP31_ActiveUpdate", 0/*0 - res 1/2 - app*/); // current active update
			}
			return _activeUpdate;
		}
		
		set {
            if(value >= 0 && value <= 2) {
                if(_activeUpdate != value) {
                    _activeUpdate = value;
                    PlayerPrefs.SetInt("mg_CP31_ActiveUpdate", _activeUpdate);
                    PlayerPrefs.Save();
                }
			} else {
				Debug.LogError("cpActiveUpdate is bad " + value);
			}
		}
	}
	
	/// <summary>
	/// The slot not in use, where a new download goes: active 0 gives 1, 1 gives 2, 2 gives 1. A
	/// download therefore never overwrites the active slot's files.
	/// </summary>
	public int newUpdate {
		get {
			return (activeUpdate % 2) + 1;
		}
	}
	
	public static DLCLoader.LoadingState updateState {
		get { 
			// On first read the stored name is parsed, and Ready is used when the key is absent.
			// The setter persists only on change.
			if(_updateState == DLCLoader.LoadingState.None)
				_updateState = (DLCLoader.LoadingState)Enum.Parse(
                    _updateState.GetType()
					, PlayerPrefs.GetString("mg_cpRemoteUpdateData", Enum.GetName(_updateState.GetType(), DLCLoader.LoadingState.Ready))
				);
			return _updateState;
		}
		set {
			DLCLoader.LoadingState oldState = _updateState;
			_updateState = value;
			if(_updateState != oldState) {
                PlayerPrefs.SetString("mg_cpRemoteUpdateData", Enum.GetName(value.GetType(), value));
				PlayerPrefs.Save();
			}
		}
	}
	
	[System.Obsolete("use property updateState")]
	public static DLCLoader.LoadingState UpdateState {
		get { 
			return updateState;
		}
		set { 
			updateState = value;
		}
	}
	
	public string remoteCPUri {
		get {
			return _remoteCPUri;
		}
	}
	
	/// <summary>
	/// With activeUpdate 2 this gives _localCPAppConfigUri + "2" + "/cp31a.json". With 0 it gives
	/// the Resources path "UI/CP/cp31a".
	/// </summary>
	public string localCPConfigUri {
		get {
			int _actUpdate = activeUpdate;
			if(_actUpdate > 0) {
				return (_localCPAppConfigUri + _actUpdate + _cpConfigFile);
			} else {
				return _localCPResConfigUri;
			}
		}
	}
	
	/// <summary>
	/// Folder of the inactive slot, where the config loader's download is parsed from in
	/// DoRemoteUpdateConfig.
	/// </summary>
	public string localNewCPUri {
		get {
			return (_localCPAppConfigUri + newUpdate);
		}
	}
	
	public string localNewCPConfigUri {
		get {
			return localNewCPUri + _cpConfigFile;
		}
		
	}
	#endregion properties
	
	#region public interface
	public string GetRemoteCPConfigUri(RemoteTypeConfig typeConfig = RemoteTypeConfig.Com)
	{
		if(typeConfig == RemoteTypeConfig.App) {
			return _remoteCPAppConfigUri;
		}
		else if(typeConfig == RemoteTypeConfig.Cat) {
			return _remoteCPCatConfigUri;
		}
		return _remoteCPConfigUri;
	}
	
	/// <summary>
	/// For a download slot this is a file path with AppConfig.imageFileExt added. For resources it
	/// is "UI/CP/" plus the bare name, since Resources.Load takes paths without extension.
	/// </summary>
	public string GetLocalCPUri(string imageName)
	{
		int _actUpdate = activeUpdate;
		if(_actUpdate > 0) {
			return (_localCPAppConfigUri + _actUpdate + "/"+imageName + AppConfig.imageFileExt);
		} else {
			return _cpResFolderWithSlash + imageName;
		}
	}
	/**
	 * loads image from persistent path or resource, if persistent not exist
	 */
	public Texture2D SmartLoadImage(string imageName)
	{
		string _uri = GetLocalCPUri(imageName);
		// Slot 0 loads through Resources; any other slot loads the file from disk through
		// DLCUtils.
		if(_activeUpdate == 0/*res*/) {
			return Resources.Load<Texture2D>(_uri);
		}
		else {
			return DLCUtils.LocalLoadPNGTexture(_uri, true);
		}
	}
	/**
	 * Reset active updates to RESOURCES
	 */
	internal bool ResetUpdates()
	{
		// Switching to slot 0 first makes localCPConfigUri resolve to the built-in resource path
		// that is parsed below; the parse result is returned.
		activeUpdate = 0;
		if(_appDataHolder == null) {
			_appDataHolder = new CP31AppDataHolder();
		}
		return appDataHolder.ParseJSON(localCPConfigUri, true);
	}
	#endregion public interface
	
	#region private methods
	/// <summary>
	/// Waits one frame, then loops. It polls every 120 s while offline, then every 15 s until no
	/// download is in progress (state Ready). If allowed, it starts the config loader, then sleeps
	/// in _checkInterval steps until _updateTimeInterval seconds have passed since
	/// _lastTimeUpdated. With the defaults 10800 and 900 that is about twelve 15-minute checks per
	/// cycle.
	/// </summary>
	private IEnumerator BackgroundWorker()
	{
        yield return new WaitForEndOfFrame();
		while(isBackgroundWorker) {
			while(Application.internetReachability == NetworkReachability.NotReachable) {
				yield return new WaitForSeconds(120);
			}
			// A Stop state, set by DoRemoteUpdateImages on failure, keeps the worker in this loop
			// until something else sets Ready.
			while( updateState != DLCLoader.LoadingState.Ready) {
				yield return new WaitForSeconds(15);
			}
			// Reset even when no download starts, so the wait below always lasts a full interval.
			_lastTimeUpdated = DateTime.Now;
			if(isAccessToRunUpdate) {
                // A denyRunUpdateFromLevel of -1 or less allows every scene; otherwise only scenes
                // with a lower build index start a download.
                if (_settings.denyRunUpdateFromLevel <= -1 ||
                    SceneManager.GetActiveScene().buildIndex < _settings.denyRunUpdateFromLevel) {
                    Debug.Log("Run update cp: ".AddTime());
                    _lastTimeUpdated = System.DateTime.Now;
                    // Run is set before starting the loader, so the next pass waits until a loader
                    // callback sets the state back.
                    updateState = DLCLoader.LoadingState.Run;
                    CPAppInfoLoader.Run(GetRemoteCPConfigUri(RemoteTypeConfig.App), GetRemoteCPConfigUri(RemoteTypeConfig.Cat), GetRemoteCPConfigUri(RemoteTypeConfig.Com));
                }
			}
			while((DateTime.Now - _lastTimeUpdated).TotalSeconds <= _updateTimeInterval) {
				yield return new WaitForSeconds(_checkInterval);
			}
		}
		yield break;
	}
	//Config only
	private void DoRemoteUpdateConfig(DLCLoader.ActionState actionState)
	{
		_lastTimeUpdated = System.DateTime.Now;
		
		switch(actionState) {
			case DLCLoader.ActionState.AfterBreak:
					updateState = DLCLoader.LoadingState.Ready;
				break;
			
			case DLCLoader.ActionState.AfterDone:
				Debug.Log ( "CPAppInfoLoader:DoAfterLoadingPackage is start");
				CP31AppDataHolder _appDataHolderNew = this.appDataHolderNew;
				if(!_appDataHolderNew.ParseJSON(localNewCPConfigUri, false)) {
					updateState = DLCLoader.LoadingState.Ready;
					Debug.LogWarning("DoAfterLoadingPackage: failed config parsing");
					return;
				}
				
				CPAppImagesLoader.Run();
				
				break;

			default:
				Debug.LogError("DoRemoteUpdateConfig: do not support state ".AddTime() + actionState);
				break;
		}
	}
	//Images and Config for HUD
	private void DoRemoteUpdateImages(DLCLoader.ActionState actionState)
	{
		_lastTimeUpdated = System.DateTime.Now;
		
		switch(actionState) {
			case DLCLoader.ActionState.AfterBreak:
					updateState = DLCLoader.LoadingState.Ready;
				break;
			
			case DLCLoader.ActionState.AfterDone:
				if(appDataHolderNew.SafeParseNewJSON()) {
					if(_appDataHolder != null) {
						_appDataHolder.ClearAppData();
					}
					_appDataHolder = null;
					
					_appDataHolder = _appDataHolderNew;
					
					_appDataHolderNew = null;
					
					updateState = DLCLoader.LoadingState.Ready;
					
					if(Messenger.eventTable.ContainsKey("mg_cpStampAction")) {
						// Comes back through OnStampAction, which turns it into mg_cpStampUpdate.
						Messenger.Broadcast("mg_cpStampAction", CPStampAction.RemoteUpdateData, true);
					}					
				} else {
					updateState = DLCLoader.LoadingState.Stop;
					activeUpdate = 0;
				}
				break;

			default:
				Debug.LogError("DoRemoteUpdateImages: do not support state ".AddTime() + actionState);
				break;
		}
	}
	#endregion private methods
	
	#region event handles
	/// <summary>
	/// Dispatches loader events by the loader's actionName: the config loader goes to
	/// DoRemoteUpdateConfig and the image loader to DoRemoteUpdateImages.
	/// </summary>
	private void OnRemoteUpdateData(DLCLoader.ActionState actionState, string actionName)
	{
		Debug.LogWarning("OnRemoteUpdateData: ".AddTime() + actionState + " " + actionName);
		switch(actionName) {
			case CPAppInfoLoader.actionName:
					DoRemoteUpdateConfig(actionState);
				break;
			
			case CPAppImagesLoader.actionName:
					DoRemoteUpdateImages(actionState);
				break;
			
			default:
					Debug.LogError("OnRemoteUpdateData: do not support action: ".AddTime() + actionName);
				break;
		}
	}
	
	private void OnSwitchLangUI(CyreDorUILang lang)
	{
		if(Messenger.eventTable.ContainsKey("mg_cpStampUpdate")) {
			Messenger.Broadcast("mg_cpStampUpdate");
		}
	}
	
	/// <summary>
	/// Enabled and Show set the stamp flags. RemoteUpdateData is forwarded as mg_cpStampUpdate only
	/// when activeState is true.
	/// </summary>
	private void OnStampAction(CPStampAction action, bool activeState)
	{
		switch(action) {
			case CPStampAction.Enabled:
					stampState.enabled = activeState;
				break;
			case CPStampAction.Show:
					stampState.show = activeState;
				break;
		case CPStampAction.RemoteUpdateData:
			if(activeState) {
				if(Messenger.eventTable.ContainsKey("mg_cpStampUpdate")) {
					Messenger.Broadcast("mg_cpStampUpdate");
				}
			}
				break;
		}
	}
	#endregion event handles
	
	#region unity handles
	/// <summary>
	/// Order matters here: settings and test-mode intervals come first, then URIs are built,
	/// because localCPConfigUri needs them before the first parse. If the active slot fails to
	/// parse, slot 0 is forced and parsed again. The background worker runs only if one of the two
	/// parses succeeded.
	/// </summary>
	protected override void DoAwake()
	{
		base.DoAwake();
		
		_settings = AppSettings.instance.cp;
		
		stampState.enabled = false;
		stampState.show = true;
		
		if(_settings.testMode) {
			_updateTimeInterval = 150;
			_checkInterval = 60;
		
			if(_settings.resetActiveUpdate) {
				activeUpdate = 0;
			}
		}
		
		AppSettings.DLCSettings			dlcSettings = AppSettings.instance.dlc; 
		AppSettings.AppInformation		appInfo = AppSettings.instance.appInfo; 
		
		// With suffix S, short bundle id B and platform P: the app URI is S/B/UI/CP/P/cp31a.json,
		// the category URI is S/Cat/<category>/UI/CP/P/cp31a.json, and the common URI is
		// S/UI/CP/P/cp31a.json.
		_remoteCPUri = dlcSettings.suffixContentUri + _cpSubFolder;
		_remoteCPAppConfigUri = dlcSettings.suffixContentUri + "/"
				+ appInfo.shortBundleId
				+ _cpSubFolderWithSlash + Application.platform + _cpConfigFile; 
		
		_remoteCPCatConfigUri = dlcSettings.suffixContentUri + "/Cat/"
			+ appInfo.productCategory
			+ _cpSubFolderWithSlash + Application.platform + _cpConfigFile; 
		
		_remoteCPConfigUri = _remoteCPUri + "/" + Application.platform + _cpConfigFile;
		
		_localCPAppConfigUri = Application.persistentDataPath + "/" +  appInfo.activeAppTypeStr + _cpSubFolderWithSlash;
		_localCPResConfigUri = _cpResFolder + "/" + _cpConfigName;
		
		// Forces Ready at startup, so a Run persisted by an interrupted earlier session does not
		// block the worker.
		updateState = DLCLoader.LoadingState.Ready;
		
		_appDataHolder = new CP31AppDataHolder();
		bool isParsed = _appDataHolder.ParseJSON(localCPConfigUri, activeUpdate == 0);
		if(!isParsed) {
			activeUpdate = 0;
			isParsed = _appDataHolder.ParseJSON(localCPConfigUri, true);
		}
		
		isBackgroundWorker = isParsed && !_settings.disable;
		stampState.enabled = isBackgroundWorker;
		
		Messenger.AddListener<DLCLoader.ActionState, string>("mg_cpRemoteUpdateData", OnRemoteUpdateData);

		Messenger.AddListener<CPStampAction, bool>("mg_cpStampAction", OnStampAction);

		Messenger.AddListener<GameObject>("mg_cpCreateUIView", OnCreateUIView);
		Messenger.AddListener("mg_cpCloseUIView", OnCloseUIView);
		
		
		if(AppSettings.instance.ui.isMultiLang) {
			Messenger.AddListener<CyreDorUILang>("CyreDorUIViewEvent.LangUI", OnSwitchLangUI);
		}
		
	}
	
	void Start()
	{
		StartCoroutine(BackgroundWorker());
	}
	
	protected override void DoDestroy()
	{
        // Clears the static cache so a later instance reloads the state from PlayerPrefs. Each
        // listener below is removed only when its event key is present.
        _updateState = DLCLoader.LoadingState.None;
		if(AppSettings.instance.ui.isMultiLang && Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.LangUI")) {
			Messenger.RemoveListener<CyreDorUILang>("CyreDorUIViewEvent.LangUI", OnSwitchLangUI);
		}

		if(Messenger.eventTable.ContainsKey("mg_cpStampAction")) {
			Messenger.RemoveListener<CPStampAction, bool>("mg_cpStampAction", OnStampAction);
		}
		
		if(Messenger.eventTable.ContainsKey("mg_cpRemoteUpdateData")) {
			Messenger.RemoveListener<DLCLoader.ActionState, string>("mg_cpRemoteUpdateData", OnRemoteUpdateData);
		}	

		if(Messenger.eventTable.ContainsKey("mg_cpCreateUIView")) {
			Messenger.RemoveListener<GameObject>("mg_cpCreateUIView", OnCreateUIView);
		}
		
		if(Messenger.eventTable.ContainsKey("mg_cpCloseUIView")) {
			Messenger.RemoveListener("mg_cpCloseUIView", OnCloseUIView);
		}
		
		base.DoDestroy();
	}
	#endregion unity handles
	
	#region cp ui view
	public readonly string					cpUIViewTypeName = typeof(CPUIViewManager).Name;

	public CyreDorUIViewMode				cpUIViewMode {
		get {
			return _cpUIViewMode;
		}
	}
	
	/// <summary>
	/// Which languages count depends on the brand: Cn with Cns for Classic, Cn with Jp otherwise.
	/// </summary>
	public static bool isLocalization(CyreDorUILang lang)
	{
		if(PrjSettings.instance.brand == CyreDorBrand.Classic) {
			return lang == CyreDorUILang.Cn || lang == CyreDorUILang.Cns;
		} else {
			return lang == CyreDorUILang.Cn || lang == CyreDorUILang.Jp;
		}
	}
	
	/// <summary>
	/// Reports the outcome on mg_cpShowUIView; on success it broadcasts mg_uiActiveMSObjects false,
	/// which OnCloseUIView later reverses with true.
	/// </summary>
	private void OnCreateUIView(GameObject parentUIView)
	{
		bool isCreated = CreateUIView(parentUIView);
		if(Messenger.eventTable.ContainsKey("mg_cpShowUIView")) {
			Messenger.Broadcast("mg_cpShowUIView", isCreated);
		}
		if(isCreated && Messenger.eventTable.ContainsKey("mg_uiActiveMSObjects")) {
			Messenger.Broadcast("mg_uiActiveMSObjects", false);
		}
	}

	private bool CreateUIView(GameObject parentUIView)
	{
		// Refuses while a view exists or a mode is set. This also covers a closing view, whose
		// mode is cleared only in the fade callback.
		if(_cpUIViewInstance != null || _cpUIViewMode != CyreDorUIViewMode.None) {
			return false;
		}
		
		Dictionary<CyreDorUILang, string> uriPrefabs = AppSettings.instance.cp.uriPrefabs;
		
		// Prefab path is looked up by the current language, with the default UI language as the
		// second argument; when the screen is taller than wide, the portrait suffix is appended.
		string resPath = uriPrefabs.SafeGetByDefKey(AppState.instance.currentLang, AppSettings.instance.ui.defaultLang);
		if(Screen.width < Screen.height) {
			resPath = resPath + AppConfig.sufixToPortrait;
		}
		
		GameObject _prefab = Resources.Load(resPath) as GameObject;
		if(_prefab == null) {
			return false;
		}
		
		_cpUIViewInstance = Instantiate(_prefab);
		_cpUIViewMode = AppSettings.instance.cp.uiViewMode;
		// Mode bits are OR-ed into the shared AppState mode and removed with a mask on close,
		// leaving other bits untouched.
		AppState.instance.uiViewMode |= _cpUIViewMode;
		
		_cpUIViewInstance.name = _prefab.name;
		// After reparenting, the prefab's local position and scale are copied so the view sits
		// relative to the parent as authored.
		if(parentUIView) {
			_cpUIViewInstance.transform.parent = parentUIView.transform;
			_cpUIViewInstance.transform.localPosition = _prefab.transform.localPosition; 
			_cpUIViewInstance.transform.localScale = _prefab.transform.localScale;
		}
		
		return true;
	}
	
	private GameObject				_cpUIViewInstance = null;
	/// <summary>
	/// True from the start of the fade-out until the callback finishes; it blocks a second close in
	/// that window.
	/// </summary>
	private bool					__isclosing = false;
	public bool						isClosingUIView {
		get {
			return __isclosing;
		}
	}
	[System.Obsolete("use property isClosingUIView")]
	public bool						IsClosingUIView {
		get {
			return __isclosing;
		}
	}
	
	private CyreDorUIViewMode		_cpUIViewMode = CyreDorUIViewMode.None;

	/// <summary>
	/// Locks widgets, fades out for 0.25 s, and 0.35 s later removes the mode bits, destroys the
	/// view and fades in over 0.5 s. It then restores the lockWidgets value saved before closing,
	/// re-shows the objects hidden at creation and broadcasts mg_cpAfterCloseUIView.
	/// </summary>
	private void OnCloseUIView()
	{
		if(__isclosing || _cpUIViewInstance == null) {
			return;
		}
		__isclosing = true;
		
		AppState appState = AppState.instance;
		bool lockState = appState.lockWidgets;
		appState.lockWidgets = true;
			
		float fadingOutTime = 0.25f;
		float fadingInTime = 0.5f;
		
		MgScreenFaderController.Run(CyreDorFadingMode.OutContinued, fadingOutTime);
		StartCoroutine(
			MgCoroutineHelper.WaitThenCallback(fadingOutTime + 0.1f, ()=> {
				appState.uiViewMode &= ~_cpUIViewMode;
				_cpUIViewMode = CyreDorUIViewMode.None;
            
				if(_cpUIViewInstance != null) {
					Destroy(_cpUIViewInstance);
					_cpUIViewInstance = null;
				}
                    
				MgScreenFaderController.Run(CyreDorFadingMode.In, fadingInTime);
                    
				__isclosing = false;
				appState.lockWidgets = lockState;
				
				if(Messenger.eventTable.ContainsKey("mg_uiActiveMSObjects")) {
					Messenger.Broadcast("mg_uiActiveMSObjects", true);
				}
				
				if(Messenger.eventTable.ContainsKey("mg_cpAfterCloseUIView")) {
					Messenger.Broadcast("mg_cpAfterCloseUIView");
				}
			})
		);
	}
	
	/**
	 * use when clear gc aily or other..
	 */
	public void ResetUIViewState()
	{
		// Immediate teardown without fading or events; it does not touch the closing flag or
		// lockWidgets.
		AppState appState = AppState.instance;
		appState.uiViewMode &= ~_cpUIViewMode;
		_cpUIViewMode = CyreDorUIViewMode.None;
	
		if(_cpUIViewInstance != null) {
			Destroy(_cpUIViewInstance);
			_cpUIViewInstance = null;
		}
	}
	
	#endregion cp ui view
	
}
