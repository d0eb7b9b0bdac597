/*
 * Parses a JSON config into a global app list, a default app sequence and per-language sections,
 * and from these builds the ordered list of apps to show, the subset used as stamps, and the ids
 * whose images must be downloaded. CP31CfgInfo holds the global "cfgInfo" section.
 * CP31AppDataHolder keeps the raw JSON so the Apps and StampBundles getters can rebuild their
 * lists through ParserRawJson whenever the app's current language differs from the one last
 * parsed. ParseJSON must run first: it clears old data, reads BundleId, parses, and on success
 * fills LoadingShortBundleIds. SafeParseNewJSON picks which stored config file to load and falls
 * back to older ones.
 */
using UnityEngine;
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using Random = UnityEngine.Random;

[Serializable]
public class CP31CfgInfo
{
	#region Properties ...

	/// <summary>
	/// Set to 1 after a successful parse and to 2 when FromJSON got null. A malformed section makes
	/// FromJSON return a fresh instance whose value stays 0. ParserRawJson treats any value of 0 or
	/// below as failure.
	/// </summary>
	public int parsedCode;
    public List<string> sequence;
    public List<CP31AppInfo> apps;

    #endregion

	#region Base public methods ...

	public CP31CfgInfo() {}

	/// <summary>
	/// Writes sequence as a "seq" array and apps as an "apps" object keyed by each app's
	/// shortBundleId. A null or empty list produces no field at all.
	/// </summary>
	public JSONObject ToJSON()
	{
		JSONObject jsonRoot = JSONObject.obj;
		JSONObject jsonData = JSONObject.arr;
		
		if (sequence != null && sequence.Count > 0)
		{
			jsonRoot.AddField("seq", jsonData);
			jsonData = jsonRoot.GetField("seq");
			for (int i = 0; i < sequence.Count; ++i)
				jsonData.list.Add(JSONObject.StringObject(sequence[i]));
		}

		if (apps != null && apps.Count > 0)
		{
			jsonData = JSONObject.arr;
			jsonRoot.AddField("apps", jsonData);
			jsonData = jsonRoot.GetField("apps");
			for (int i = 0; i < apps.Count; ++i)
			{
				jsonData.AddField(apps[i].shortBundleId, apps[i].ToJSON(null));
			}
		}
		
		return jsonRoot;
	}
	
	/// <summary>
	/// Reads "seq" as strings in order, and each object-valued member of "apps" as a CP31AppInfo
	/// named by its key; non-object members are skipped. A missing key is allowed and leaves that
	/// list empty. A key whose value cannot be fetched returns a new instance with null lists and
	/// parsedCode 0.
	/// </summary>
	public static CP31CfgInfo FromJSON(JSONObject json)
	{
		CP31CfgInfo cfg = new CP31CfgInfo();
		cfg.sequence = new List<string>();
		cfg.parsedCode = 1;
		
		if (json != null)
		{
			JSONObject j;
			
			//bundles sequence
			if (json.keys.Contains("seq"))
			{
				j = json.GetField("seq");
				if (j != null)
				{
					for (int i = 0; i < j.list.Count; ++i)
						cfg.sequence.Add(j.list[i].str);
				}
				else
				{
					cfg.parsedCode = -1;
					return new CP31CfgInfo();
				}
			}
			
			if (cfg.apps == null)
				cfg.apps = new List<CP31AppInfo>();
			else
				cfg.apps.Clear();

			if (json.keys.Contains("apps"))
			{
				j = json.GetField("apps");
				if (j != null)
				{
					for (int i = 0; i < j.keys.Count; ++i)
					{
						JSONObject js = j.GetField(j.keys[i]);
						if (js != null && js.IsObject)
							cfg.apps.Add(CP31AppInfo.FromJSON(j.keys[i], js));
					}
				}
				else
				{
					cfg.parsedCode = -2;
					return new CP31CfgInfo();
				}
			}
		}
		else
		{
			// A null input still yields an empty config with parsedCode 2, which passes
			// ParserRawJson's check.
			cfg.parsedCode = 2;
		}

		return cfg;
	}

    #endregion

	#region Base private & protected methods ...

	internal void Clear()
	{
		if (sequence != null) sequence.Clear();
		if (apps != null) apps.Clear();
	}

    #endregion

}

public class CP31AppDataHolder
{
	#region Constants ...
	                                     
    /// <summary>
    /// Minimum length a language's own sequence needs before ParserRawJson uses it instead of the
    /// global one; a one-entry language sequence is ignored.
    /// </summary>
    private const int MIN_SEQ 			= 2;
    /// <summary>
    /// Cap on stamp bundles: with 6 shown apps, only the first 4 become stamps.
    /// </summary>
    private const int MAX_APP_TO_STAMP 	= 4;

	const string SEC_APPS			= "apps";
	const string SEC_CFG_INFO 		= "cfgInfo";
	const string SEC_LANG_CFG_INFO	= "langCfgInfo";

    /// <summary>
    /// BundleId given to configs without a "BundleId" field; CPAppInfoLoader compares BundleIds to
    /// decide whether a download is new.
    /// </summary>
    public const string unknownBundleId             = "1.31.0.0";
    /// <summary>
    /// Initial capacity (42) of the image request map built by CPAppImagesLoader.Run.
    /// </summary>
    public const int capacityAppItem                = 7*6;

	#endregion

	#region Properties ...

	/// <summary>
	/// Kept after parsing so ParserRawJson can rebuild the lists for another language without
	/// reloading the file.
	/// </summary>
	JSONObject _jsonData;//raw data holder
    /// <summary>
    /// Language the lists were last built for; ClearAppData sets it to NULL so the next getter
    /// access re-parses.
    /// </summary>
    CyreDorUILang _currentLang;
	CP31CfgInfo _cfgInfo;
	int _countRandomStamp = 1;
	List<string> _seqBundleId;
	List<string> _stampBundles;
	int _currentStampIdx;
	List<CP31AppInfo> _apps;
    
    string _bundleId = string.Empty;
    public string BundleId
    {
        get
        {
            return _bundleId;
        }
    }
    
    /// <summary>
    /// Filled by PrepareAppInfoToLoadList with base ids first, then banner and screenshot ids of
    /// hot apps; CPAppImagesLoader requests one image per entry.
    /// </summary>
    List<string> _loadingShortBundleIds;

    #endregion

	#region Base public methods ...

    public CP31AppDataHolder() { }

    /// <summary>
    /// Returns null rather than a partly filled holder when parsing fails.
    /// </summary>
    public static CP31AppDataHolder CreateInstance(string jsonData)
    {
        CP31AppDataHolder appDataHolder = new CP31AppDataHolder();
        if (appDataHolder.ParseJSON(jsonData))
            return appDataHolder;

        return null;
    }

    /// <summary>
    /// The parse result is ignored, so a failed load leaves an empty holder whose getters return
    /// placeholder entries.
    /// </summary>
    public CP31AppDataHolder(string uri, bool fromResources)
    {
        ParseJSON(uri, fromResources);
    }
    
    /// <summary>
    /// Never returns an empty list. When there are no stamps, it stores one empty string and
    /// broadcasts the stamp disable event, so ActiveStampBundle can always read index 0. Because
    /// the placeholder is kept, later calls do not broadcast again until a re-parse clears the
    /// list.
    /// </summary>
    public List<string> StampBundles
	{
		get
		{
			if (_currentLang != AppState.instance.currentLang)
				ParserRawJson();

            if (_stampBundles == null)
                _stampBundles = new List<string>();

			if (_stampBundles.Count < 1)
            {
				_stampBundles.Add(string.Empty);
                DisabledStamp();
            }
            
			return _stampBundles;
		}
	}

	/// <summary>
	/// Alternates between the first stamp and a random other one. From index 0 with 3 stamps,
	/// Random.Range(1,3) picks 1 or 2, since the upper bound is excluded; the next call returns to
	/// 0. With a single stamp, the index stays 0.
	/// </summary>
	public void SetNextStampIdx(bool reset = false)
	{
        if (reset)
        {
            _currentStampIdx = 0;
            return;
        }

		if (_currentStampIdx == 0 && _stampBundles != null)
		{
			_countRandomStamp = _stampBundles.Count;
			if (_countRandomStamp > 1)
				_currentStampIdx = Random.Range(1,_countRandomStamp);
		}
		else
		{
			_currentStampIdx = 0;
		}
	}

	public string ActiveStampBundle
	{
		get
		{
            List<string> stampBundles = StampBundles;
			// A re-parse can shrink the list, so an out-of-range index falls back to 0.
			if (_currentStampIdx >= stampBundles.Count)
				_currentStampIdx = 0;

			return stampBundles[_currentStampIdx];
		}
	}
    
	public CP31AppInfo ActiveBanner
	{
		get
		{
			// Index 0 always exists because Apps adds a placeholder to an empty list.
			return Apps[0];
		}
	}

    public List<CP31AppInfo> Apps
	{
		get
		{
			// A failed re-parse leaves the lists from the previous parse in place and broadcasts
			// the stamp disable event.
			if (
                _currentLang != AppState.instance.currentLang &&
                !ParserRawJson()
            )
            {
                DisabledStamp();
            }
			
			if (_apps == null)
				_apps = new List<CP31AppInfo>();
			
			if (_apps.Count < 1)
				_apps.Add(new CP31AppInfo()); // empty set
			
			return _apps;
		}
	}
    
    /// <summary>
    /// Returns a new list the caller may change. It holds the language's own sequence unless
    /// useDefaultSeq is set or there is none; otherwise it holds a copy of the global sequence.
    /// NULL means the current language. An unsupported language, or one without a section or
    /// without langCfgInfo, falls back to the default language, and an empty list is returned if
    /// that also fails. Unlike ParserRawJson, no MIN_SEQ check is applied.
    /// </summary>
    public List<string> GetSequenceApp(CyreDorUILang lang)
    {
        if (lang == CyreDorUILang.NULL)
            lang = AppState.instance.currentLang;

        CyreDorUILang defLang = AppSettings.instance.ui.defaultLang;
        Dictionary<CyreDorUILang, bool> supportedLang = AppSettings.instance.ui.supportedLang;
        bool supportedSet = supportedLang.SafeGet(lang);
        if (!supportedSet)
            lang = AppSettings.instance.ui.defaultLang;
        
		//1. prepare sections for sequence
		JSONObject j = _jsonData.GetField(Enum.GetName(lang.GetType(), lang));
		if (j == null)
		{
			if (lang != defLang)
			{
				lang = defLang;
				j = _jsonData.GetField(Enum.GetName(lang.GetType(), lang));
			}

			if (j == null)
			    return new List<string>();
		}
		
		if (!j.keys.Contains(SEC_LANG_CFG_INFO))
		{
			if (lang != AppSettings.instance.ui.defaultLang)
			{
				lang = AppSettings.instance.ui.defaultLang;
				j = _jsonData.GetField(Enum.GetName(lang.GetType(), lang));
				if (j == null)
	                return new List<string>();

				if (!j.keys.Contains(SEC_LANG_CFG_INFO))
					return new List<string>();
			}
			else
			{
				return new List<string>();
			}
		}
		
		j = j.GetField(SEC_LANG_CFG_INFO);
		if (j == null || j.IsNull)
        	return new List<string>();
		
		CP31LangCfgInfo langCfg = CP31LangCfgInfo.FromJSON(j);
		List<string> _sequence = null;
		if (!langCfg.useDefaultSeq && langCfg.sequence != null)
		{
			_sequence = new List<string>(langCfg.sequence);
		}
		if (_sequence == null)
			_sequence = new List<string>(_cfgInfo.sequence);
        
        
        return _sequence; 
    }

    
    public List<string> LoadingShortBundleIds
    {
        get
        {
            if (_loadingShortBundleIds == null)
                _loadingShortBundleIds = new List<string>();

            return _loadingShortBundleIds;
        }
    }

    #endregion
    
	#region Base private & protected methods ...

    /// <summary>
    /// Broadcasts only when a listener is registered for the event.
    /// </summary>
    private void DisabledStamp()
    {
        if (Messenger.eventTable.ContainsKey("mg_cpStampAction"))
            Messenger.Broadcast<CPStampAction, bool>("mg_cpStampAction", CPStampAction.Enabled, false);
    }
    
    /// <summary>
    /// Adds hot images for the first entry of sequenceApp that exists in the global apps and passes
    /// the same type filter as ParserRawJson; installed apps are not excluded here. Each hot app
    /// yields two ids, banner then screenshot. The banner check keeps them from being added twice
    /// when several sequences lead to the same app.
    /// </summary>
    private void AddHotItemToLoadList(string shortBundelId, CyreDorType appType, List<string> sequenceApp, List<string> hots)
    {
        if (sequenceApp == null)
        {
            return;
        }

        if (sequenceApp.Count < 1)
        {
            return;
        }
        
        AppSettings.AppInformation appInfo = AppSettings.instance.appInfo;
        List<CP31AppInfo> appsInfos = _cfgInfo.apps;
        int len = sequenceApp.Count;
        for (int i = 0; i < len; ++i)
        {
            CP31AppInfo app = appsInfos.Find(x => x.shortBundleId == sequenceApp[i]);
            if (app == null)
                continue;

            if (!appInfo.IsCurrentAppProduct(app.shortBundleId))
            {
                if (app.appType == appType
                    || app.appType == CyreDorType.NULL
                    || (appType == CyreDorType.NULL && app.appType == CyreDorType.Advert))
                {
                    if (!hots.Contains(sequenceApp[i] + CP31AppInfo.bannerSuffix))
                    {
                        hots.Add(sequenceApp[i] + CP31AppInfo.bannerSuffix);
                        hots.Add(sequenceApp[i] + CP31AppInfo.screenshotSuffix);
                    }
                    // Stops at the first qualifying app even if it was already added, so a later
                    // app in this sequence is never taken in its place.
                    break;
                }
            }
        }
    }
    
    //backing sequence fueled by hots items
    private void PrepareAppInfoToLoadList()
    {
        // Collects every global app that passes the type filter and is not the current product, in
        // config order. It then appends hot banner and screenshot ids, taken from the global
        // sequence and from each enabled language that has its own sequence.
        AppSettings.AppInformation appInfo = AppSettings.instance.appInfo;
        CyreDorType activeAppType = appInfo.activeAppType;
        string bundleId = appInfo.shortBundleId;
        List<CP31AppInfo> appsInfos = _cfgInfo.apps;

        if (_loadingShortBundleIds == null)
            _loadingShortBundleIds = new List<string>();
        else
            _loadingShortBundleIds.Clear();

        // Base
        foreach (var app in appsInfos)
        {
            if (appInfo.IsCurrentAppProduct(app.shortBundleId))
                continue;

            // An app matches when its type equals the active type, when it has no type, or when
            // the active type is NULL and the app is an Advert.
            if (app.appType == activeAppType
                || app.appType == CyreDorType.NULL
                || (activeAppType == CyreDorType.NULL && app.appType == CyreDorType.Advert))
            {
                _loadingShortBundleIds.Add(app.shortBundleId);
            }
        }

        List<string> hotInfos = new List<string>();
        AddHotItemToLoadList(bundleId, activeAppType, _cfgInfo.sequence, hotInfos);

        // Hot
        try
        {
            // A failure in the per-language part is only logged; the base ids and any hots
            // gathered so far are still added below.
            JSONObject j             = null;
            List<string> sequenceApp = null;

            var supportedLang = AppSettings.instance.ui.supportedLang;
            foreach (var srtLang in supportedLang)
            {
                if (!srtLang.Value) continue;

                if (srtLang.Key == CyreDorUILang.NULL) continue;

                string str_lang = Enum.GetName(srtLang.Key.GetType(), srtLang.Key);
                j = _jsonData.GetField(str_lang);
                if (j == null) continue;

                if (!j.keys.Contains(SEC_LANG_CFG_INFO)) continue;
                
                j = j.GetField(SEC_LANG_CFG_INFO);
                if (j == null || j.IsNull) continue;

                sequenceApp = null;
                CP31LangCfgInfo langCfg = CP31LangCfgInfo.FromJSON(j);
                if (!langCfg.useDefaultSeq && langCfg.sequence != null)
                {
                    sequenceApp = langCfg.sequence;

                    AddHotItemToLoadList(bundleId, activeAppType, sequenceApp, hotInfos);
                }
            }
        }
        catch
        {
            Debug.LogError("PrepareAppInfoToLoadList: parsing hots is failed!");
        }

        // Hot ids are placed after all base ids.
        int cntHots = hotInfos.Count;
        for (int i = 0; i < cntHots; ++i)
            _loadingShortBundleIds.Add(hotInfos[i]);
    }

    /// <summary>
    /// Rebuilds _seqBundleId, _apps and _stampBundles for the current language; _cfgInfo is parsed
    /// only once until ClearAppData drops it. Returns false when a needed section is missing, and
    /// in that case _apps and _stampBundles keep their previous contents.
    /// </summary>
    private bool ParserRawJson()
    {
		if (_jsonData == null) 
			return false;
		
		//1. prepare configs
		JSONObject j = null;
        if (_cfgInfo == null)
        {
            if (!_jsonData.keys.Contains(SEC_CFG_INFO))
                return false;

            j = _jsonData.GetField(SEC_CFG_INFO);
            if (j == null)
                return false;

            _cfgInfo = CP31CfgInfo.FromJSON(j);
            if (_cfgInfo.parsedCode <= 0)
                return false;
        }
		
		//2. prepare sections for sequence
        j = null;
		// Uses the current language if its section has langCfgInfo, else the default language. j
		// is re-fetched when it is null or when the default was chosen.
		_currentLang = AppState.instance.currentLang;
		string str_lang = Enum.GetName(typeof(CyreDorUILang), _currentLang);
		if (_jsonData.keys.Contains(str_lang))
		{
			j = _jsonData.GetField(str_lang);
			if (j == null || !j.keys.Contains(SEC_LANG_CFG_INFO))
				_currentLang = AppSettings.instance.ui.defaultLang;
		}
		else
		{
			_currentLang = AppSettings.instance.ui.defaultLang;
		}

		str_lang = Enum.GetName(typeof(CyreDorUILang), _currentLang);
		if (j == null || _currentLang == AppSettings.instance.ui.defaultLang)
			j = _jsonData.GetField(str_lang);

		if (j == null || !j.keys.Contains(SEC_LANG_CFG_INFO))
			return false;
		
		j = j.GetField(SEC_LANG_CFG_INFO);
		if (j == null)
			return false;
		
		CP31LangCfgInfo langCfg = CP31LangCfgInfo.FromJSON(j);
		_seqBundleId = _cfgInfo.sequence;
		// A language sequence replaces the global one only if it has at least MIN_SEQ entries and
		// useDefaultSeq is off.
		if (!langCfg.useDefaultSeq && langCfg.sequence != null && langCfg.sequence.Count >= MIN_SEQ)
		{
			_seqBundleId = langCfg.sequence;
		}

		//3. prepare section datas
        CyreDorUILang localeIdf = langCfg.useDefaultLang ? AppSettings.instance.ui.defaultLang : _currentLang;
        // Set back to the app's language even after a fallback, so the getters' comparison matches
        // and they do not re-parse on every access.
        _currentLang = AppState.instance.currentLang;
        
		str_lang = Enum.GetName(localeIdf.GetType(), localeIdf);
		j = null;
		if (_jsonData.keys.Contains(str_lang))
			j = _jsonData.GetField(str_lang);

		if (j == null)
			return false;

		// langCfgInfo is optional here; without it, "apps" is looked up directly in the language
		// section.
		if (j.keys.Contains(SEC_LANG_CFG_INFO))
			j = j.GetField(SEC_LANG_CFG_INFO);
			
		if (j == null)
			return false;
		
		if (j.keys.Contains(SEC_APPS))
			j = j.GetField(SEC_APPS);
		else
			return false;
		
		if (j == null || !j.IsObject)
			return false;
		
		AppSettings.AppInformation appInfo = AppSettings.instance.appInfo;
		CyreDorType activeAppType = appInfo.activeAppType;

		if (_apps == null)
			_apps = new List<CP31AppInfo>();
		else
			_apps.Clear();

		bool needActiveApp = true;
		for (int i = 0; i < _seqBundleId.Count; ++i)
		{
			// Ids missing from the global apps are skipped. Matches are the shared objects in
			// _cfgInfo.apps, updated in place with this language's texts and added to _apps in
			// sequence order.
			CP31AppInfo appInfo1 = _cfgInfo.apps.Find(x => x.shortBundleId == _seqBundleId[i]);
			if (appInfo1 == null)
				continue;

			if (
				!appInfo.IsCurrentAppProduct(appInfo1.shortBundleId) 
				&&
				(appInfo1.appType == activeAppType || 
				appInfo1.appType == CyreDorType.NULL ||
				(activeAppType == CyreDorType.NULL && appInfo1.appType == CyreDorType.Advert))
			    )
			{
				// Skip apps the user has already installed, except the first one
				if (needActiveApp || !MgCommonUtils.IsAppInstalled(appInfo1.appId))
                {
                    appInfo1.UpdateLangInfo(CP31LangAppInfo.FromJSON(_seqBundleId[i], j));
                    _apps.Add(appInfo1);
                    needActiveApp = false;
                }
            }
		}

        if (_stampBundles == null)
            _stampBundles = new List<string>();
		else
			_stampBundles.Clear();

		// The first shown apps become stamps, up to MAX_APP_TO_STAMP; for example, 2 apps give 2
		// stamps.
		_countRandomStamp = (_apps.Count < MAX_APP_TO_STAMP) ? _apps.Count : MAX_APP_TO_STAMP;
		for (int i = 0; i < _countRandomStamp; ++i)
			_stampBundles.Add(_apps[i].shortBundleId);

		return true;
    }
    
    /// <summary>
    /// Clears previous data first, so after a failure the holder has no JSON and no config.
    /// BundleId comes from the "BundleId" field or unknownBundleId, and is restored to its previous
    /// value if parsing fails. The load list is prepared only after a successful parse.
    /// </summary>
    public bool ParseJSON(string data)
	{
		ClearAppData();

		_jsonData = new JSONObject(data, -2, false, false);
		if (_jsonData == null || _jsonData.IsNull)
			return false;

        string tmpBundleId = _bundleId;

        if (_jsonData.HasField("BundleId"))
        {
            _bundleId = _jsonData["BundleId"].str;
        }
        else
        {
            _bundleId = unknownBundleId;
        }

        bool success = ParserRawJson();
        if (success)
        {
            PrepareAppInfoToLoadList();
        }
        else
        {
            _bundleId = tmpBundleId;
        }

        return success;
    }
    
    /// <summary>
    /// Reads the text from a Resources TextAsset or from a file path and decodes it as UTF-8. A
    /// missing asset, empty text or any exception returns false.
    /// </summary>
    public bool ParseJSON(string uri, bool fromResources)
	{
		string _data = string.Empty;
		try
		{
			if (fromResources)
			{
			    TextAsset _info = Resources.Load<TextAsset>(uri);
				if (_info != null)
					_data = UTF8Encoding.UTF8.GetString(_info.bytes);
			}
			else
			{
                byte[] ba = File.ReadAllBytes(uri);
				_data = UTF8Encoding.UTF8.GetString(ba);
			}
			
			if (string.IsNullOrEmpty(_data))
				return false;
			
			return ParseJSON(_data);
		}
		catch
		{
			return false;
		}
	}

    /// <summary>
    /// Loads the newest stored config with fallbacks: first newUpdate, then the previously active
    /// update, then update 0 from Resources. activeUpdate is left at whichever one parsed; 0 means
    /// Resources, and any other value means the file at localCPConfigUri. If all three fail, stamps
    /// are disabled and false is returned.
    /// </summary>
    public bool SafeParseNewJSON()
    {
        CPStateController scps = CPStateController.instance;
        CPStateController.updateState = DLCLoader.LoadingState.Finalize;
        try
        {
            int cachedUpdate = scps.activeUpdate;
            scps.activeUpdate = scps.newUpdate;
            if (!ParseJSON(scps.localCPConfigUri, scps.activeUpdate == 0))
            {
                scps.activeUpdate = cachedUpdate;
                if (!ParseJSON(scps.localCPConfigUri, scps.activeUpdate == 0))
                {
                    scps.activeUpdate = 0;
                    if (!ParseJSON(scps.localCPConfigUri, true))
                    {
                        DisabledStamp();
                        return false;
                    }
                }
            }
        }
        catch
        {
            // An exception resets activeUpdate to 0, so later loads use Resources.
            if (scps != null)
                scps.activeUpdate = 0;
            
            Debug.LogError("SafeParseNewJSON exception: ".AddTime());

            DisabledStamp();
            return false;
        }

        return true;
    }
    
	/// <summary>
	/// Leaves _apps, _stampBundles, BundleId and the load list untouched. Resetting _currentLang to
	/// NULL makes the next Apps or StampBundles access call ParserRawJson.
	/// </summary>
	public void ClearAppData()
	{
		if (_cfgInfo != null)
		{
			_cfgInfo.Clear();
			_cfgInfo = null;
		}
		
		if (_jsonData != null)
		{
			_jsonData.Clear();
			_jsonData = null;
		}
		
		_currentLang = CyreDorUILang.NULL;
	}

	#endregion

}
