/*
 * Serializable data types for the app-list config and their conversion to and from JSONObject.
 * CP31AppInfo holds an app's id, short bundle id and type, plus a CP31LangAppInfo with a
 * per-language icon label and two CP31TextInfo blocks of headings with positions. CP31LangCfgInfo
 * holds two per-language flags and an ordered string list. The parsers leave defaults for missing
 * keys, and a null json argument gives a default object.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using Mage;

[System.Serializable]
public class CP31TextInfo
{
	public string			h1 = string.Empty;
	public Vector3			h1Position = Vector3.zero;

	public string			h2 = string.Empty;
	public Vector3			h2Position = Vector3.zero;
	
	#region json
	/// <summary>
	/// Writes all four fields; FromJSON reads each key only if present, so absent keys keep empty
	/// strings and zero vectors.
	/// </summary>
	public JSONObject ToJSON()
	{
		JSONObject _appInfo = JSONObject.obj;
		_appInfo.AddField("h1", h1);
		_appInfo.AddField("h1Pos", JSONTemplates.FromVector3(h1Position));
		_appInfo.AddField("h2", h2);
		_appInfo.AddField("h2Pos", JSONTemplates.FromVector3(h2Position));
		
		return _appInfo;
	}
	
	public static CP31TextInfo FromJSON(JSONObject json)
	{
		CP31TextInfo _appInfo = new CP31TextInfo();
		
		if(json != null) {
			if(json.keys.Contains("h1")) {
				_appInfo.h1 = json["h1"].str;
			}
			if(json.keys.Contains("h1Pos")) {
				_appInfo.h1Position = JSONTemplates.ToVector3(json.GetField("h1Pos"));
			}
			if(json.keys.Contains("h2")) {
				_appInfo.h2 = json["h2"].str;
			}
			if(json.keys.Contains("h2Pos")) {
				_appInfo.h2Position = JSONTemplates.ToVector3(json.GetField("h2Pos"));
			}
		}

		return _appInfo;
	}
	#endregion json
}

[System.Serializable]
public class CP31LangAppInfo
{
	/// <summary>
	/// 0 means the input was null, 1 a complete entry, 2 a missing "hot" block, 3 a missing "app"
	/// block; 3 wins when both are missing.
	/// </summary>
	public int			parsedCode = 0;
	
	public CP31TextInfo	bannerText = null;
	public CP31TextInfo appText = null;
	public string		iconLabel = string.Empty;

	#region json
	/// <summary>
	/// Text blocks are written only when set; parsedCode is not written.
	/// </summary>
	public JSONObject ToJSON()
	{
		JSONObject _appInfo = JSONObject.obj;
		
		_appInfo.AddField("iLabel", iconLabel);
		
		if(bannerText != null) {
			_appInfo.AddField("hot", bannerText.ToJSON());
		}
		if(appText != null) {
			_appInfo.AddField("app", appText.ToJSON());
		}
		
		return _appInfo;
	}
	
	public static CP31LangAppInfo FromJSON(JSONObject json)
	{
		CP31LangAppInfo _appInfo = new CP31LangAppInfo();
		_appInfo.parsedCode = 0;
		if(json != null) {
			_appInfo.parsedCode = 1;
			
			if(json.keys.Contains("iLabel")) {
				_appInfo.iconLabel = json["iLabel"].str;
			} else {
				_appInfo.iconLabel = string.Empty;
			}

			if(json.keys.Contains("hot")) {
				_appInfo.bannerText = CP31TextInfo.FromJSON(json.GetField("hot"));
			} else {
				_appInfo.bannerText = new CP31TextInfo();
				_appInfo.parsedCode = 2;
			}
			if(json.keys.Contains("app")) {
				_appInfo.appText = CP31TextInfo.FromJSON(json.GetField("app"));
			} else {
				_appInfo.appText = new CP31TextInfo();
				_appInfo.parsedCode = 3;
			}
		}
		
		return _appInfo;
	}
	
	/// <summary>
	/// Looks up the app's entry under its short bundle id; a missing key passes null on, giving
	/// parsedCode 0.
	/// </summary>
	public static CP31LangAppInfo FromJSON(string shortBundleId, JSONObject parentJson)
	{
		JSONObject _json = null;
		if(parentJson.keys.Contains(shortBundleId)) {
			_json = parentJson.GetField(shortBundleId);
		}
		
		return FromJSON(_json);
	}
	
	#endregion json
}

[System.Serializable]
public class CP31AppInfo
{
    #region constants
    public static readonly string stampName = "CPAppStamp";
    public static readonly string appItemName = "CPAppItem";
    public static readonly string bannerName = "AppHot";
    public static readonly string bannerSuffix = "_hot";
    public static readonly string screenshotSuffix = "_shot";
    #endregion constants

    #region variables
    public string			appId = string.Empty;
	public string			shortBundleId = string.Empty;
	public CyreDorType		appType = CyreDorType.Lite;
	
	public CP31LangAppInfo	langInfo;
	#endregion variables
	#region properties
	public string			uriInStore {
		get {
			return MgCommonUtils.GetAppStoreUri(appId);
		}
	}
    public string           bannerIcon {
        get {
            return shortBundleId + bannerSuffix;
        }
    }
    public string           screenshot {
        get {
            return shortBundleId + screenshotSuffix;
        }
    }
	#endregion properties
	#region JSON

	/// <summary>
	/// Without an object parent it returns a standalone object that includes sbId. With one, appId
	/// and appTp are stored under the key shortBundleId, replacing any existing entry, and sbId is
	/// left out because the key carries it. langInfo is never written.
	/// </summary>
	public JSONObject ToJSON(JSONObject parent = null)
	{
		JSONObject _appInfo = JSONObject.obj;
		if(parent == null || parent.IsNull || !parent.IsObject) {
			_appInfo.AddField("appId", appId);
			_appInfo.AddField("appTp", Enum.GetName(typeof(CyreDorType), appType));
			_appInfo.AddField("sbId", shortBundleId);
		} else {
			_appInfo.AddField("appId", appId);
			_appInfo.AddField("appTp", Enum.GetName(typeof(CyreDorType), appType));
			if(parent.keys.Contains(shortBundleId)) {
				parent.SetField(shortBundleId, _appInfo);
			} else {
				parent.AddField(shortBundleId, _appInfo);
			}
		}
		
		return _appInfo;
	}
	
	public bool UpdateLangInfo(CP31LangAppInfo obj)
	{
		langInfo = obj;
		return true;
	}
	
	public static CP31AppInfo FromJSON(string shortBundleId, JSONObject json)
	{
		CP31AppInfo _appInfo = new CP31AppInfo();
		string _str = null;
		_appInfo.shortBundleId = shortBundleId;
		_appInfo.langInfo = new CP31LangAppInfo();
		if(json != null) {
			
			if(json.keys.Contains("appId")) {
				_appInfo.appId = json["appId"].str;
			}
			
			_appInfo.appType = CyreDorType.Lite;
			if(json.keys.Contains("appTp")) {
				_str = json["appTp"].str;
				// The three known names match case-insensitively; any other string is passed
				// unchanged to ConverToEnum.
				switch(_str.ToLower()){
					case "single":
						_appInfo.appType = CyreDorType.Single;
						break;
					case "lite":
						_appInfo.appType = CyreDorType.Lite;
						break;
					case "full":
						_appInfo.appType = CyreDorType.Full;
						break;
					default:
						_appInfo.appType = _str.ConverToEnum<CyreDorType>();
						break;
				}
			}
		}

		return _appInfo;
	}
	
	/// <summary>
	/// The language part is parsed separately, so a null jsonLang gives parsedCode 0 even when json
	/// is complete.
	/// </summary>
	public static CP31AppInfo FromJSON(string shortBundleId, JSONObject json, JSONObject jsonLang)
	{
		CP31AppInfo _appInfo = FromJSON(shortBundleId, json);
		_appInfo.langInfo = CP31LangAppInfo.FromJSON(jsonLang);
		return _appInfo;
	}
	
	#endregion JSON
}


[System.Serializable]
public class CP31LangCfgInfo
{
	public bool 		useDefaultLang = true;
	public bool 		useDefaultSeq = true;
	public List<string>	sequence;

	#region json
	/// <summary>
	/// Flags are written only when false, which matches the parser treating an absent key as true.
	/// The seq array is always written, so sequence must not be null; FromJSON always sets it.
	/// </summary>
	public JSONObject ToJSON()
	{
		JSONObject _appInfo = JSONObject.obj;
		
		if(!useDefaultLang) {
			_appInfo.AddField("defLang", useDefaultLang);
		}
		if(!useDefaultSeq) {
			_appInfo.AddField("defSeq", useDefaultSeq);
		}
		
		JSONObject _seq = JSONObject.arr;
		_appInfo.AddField("seq", _seq);
		_seq = _appInfo.GetField("seq");
		for(int i = 0; i < sequence.Count; ++i) {
			_seq.list.Add(JSONObject.StringObject(sequence[i]));
		}
		
		return _appInfo;
	}
	
	public static CP31LangCfgInfo FromJSON(JSONObject json)
	{
		CP31LangCfgInfo _appInfo = new CP31LangCfgInfo();
		_appInfo.sequence = new List<string>();
		
		if(json != null) {
			if(json.keys.Contains("defLang")) {
				_appInfo.useDefaultLang = json["defLang"].b;
			} else {
				_appInfo.useDefaultLang = true;
			}

			if(json.keys.Contains("defSeq")) {
				_appInfo.useDefaultSeq = json["defSeq"].b;
			} else {
				_appInfo.useDefaultSeq = true;
			}
			
			// The list is read only when defSeq is false, and a missing or empty list turns the
			// flag back on: {"defSeq":false,"seq":[]} gives useDefaultSeq true.
			if(_appInfo.useDefaultSeq == false) { // check seq valid
				if(json.keys.Contains("seq")) {
					JSONObject _seq = json.GetField("seq");
					if(_seq != null) {
						for(int i = 0; i < _seq.list.Count; ++i) {
							_appInfo.sequence.Add(_seq.list[i].str);
						}
					}
				}
				if(_appInfo.sequence.Count < 1) {
					_appInfo.useDefaultSeq = true;
				}				
			}
			
			
		}
		
		return _appInfo;
	}

	#endregion json
}
