/*
 * Common app helpers: store and app URIs, opening a URI with its audit count, installed-app
 * checks, the screen aspect ratio and the camera size that shows the UI at its design size.
 */
using UnityEngine;

public static class MgCommonUtils
{
	/// <summary>Half the UI's design height in world units (a 1024x768 design).</summary>
	public const float baseOrtographicSizeToUI = 384f;
	/// <summary>Half the UI's design width: narrower screens get a larger camera so it still fits.</summary>
	public const float baseHalfWidthToUI = 512f;

	public static string GetAppStoreUri(string appId) { return "market://details?id=" + appId; }
	public static string GetAppLocalUri(string appId) { return appId; }
	public static string GetAppsDevUri() { return AppConfig.prefixAppsDevUri + AppConfig.idAppsDevUri; }
	public static void GetAppInStore(string appId) { Application.OpenURL(GetAppStoreUri(appId)); }
	public static bool IsAppInstalled(string appId) { return !string.IsNullOrEmpty(appId) && SysUtilsProxy.AppIsInstalled(GetAppLocalUri(appId)); }

	/// <summary>The PlayerPrefs key that counts how often a widget of type T opened its URI.</summary>
	public static string GetTypeToPlayerPrefs<T>() { return GetTypeToPlayerPrefs(typeof(T)); }
	static string GetTypeToPlayerPrefs(System.Type type) { return AppConfig.prefixZalteRex + type.Name; }

	/// <summary>Opens the URI and counts it under the caller's type (so a rating is remembered).</summary>
	public static void OpenUriWithAudit(MonoBehaviour caller, string uri)
	{
		if (caller != null)
		{
			string key = GetTypeToPlayerPrefs(caller.GetType());
			PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
			PlayerPrefs.Save();
		}
		Application.OpenURL(uri);
	}

	static CyreDorAspectRatio? _aspect;
	public static void ResetAspect() { _aspect = null; }

	/// <summary>The screen's aspect ratio class (width over height, either orientation).</summary>
	public static CyreDorAspectRatio GetAspectRatio(Camera cam = null)
	{
		if (cam == null && _aspect.HasValue) return _aspect.Value;
		float w = cam != null ? cam.pixelWidth : Screen.width, h = cam != null ? cam.pixelHeight : Screen.height;
		float r = Mathf.Max(w, h) / Mathf.Max(1f, Mathf.Min(w, h));
		var a = CyreDorAspectRatio.AspectOthers;
		if (Mathf.Abs(r - 4f / 3f) < 0.02f) a = CyreDorAspectRatio.Aspect4x3;
		else if (Mathf.Abs(r - 1.5f) < 0.02f) a = CyreDorAspectRatio.Aspect3x2;
		else if (Mathf.Abs(r - 1.6f) < 0.02f) a = CyreDorAspectRatio.Aspect16x10;
		else if (Mathf.Abs(r - 16f / 9f) < 0.02f) a = CyreDorAspectRatio.Aspect16x9;
		if (cam == null) _aspect = a;
		return a;
	}
	public static int GetAspectRatioToIndex() { return (int)GetAspectRatio(); }

	/// <summary>The orthographic size that keeps the UI's design height, or its design width on narrow screens.</summary>
	public static float CalcCamSizeToUIView(Camera cam)
	{
		float aspect = cam != null ? cam.aspect : (float)Screen.width / Screen.height;
		return aspect * baseOrtographicSizeToUI < baseHalfWidthToUI ? baseHalfWidthToUI / aspect : baseOrtographicSizeToUI;
	}
}
