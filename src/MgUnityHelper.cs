/*
 * Unity-side helpers: the platform the app runs on and loading a settings asset from Resources.
 */
using System;
using UnityEngine;

public static class MgUnityHelper
{
	public static CyreDorPlatform platform
	{
		get
		{
			CyreDorPlatform p;
			return Enum.TryParse(Application.platform.ToString(), out p) ? p : CyreDorPlatform.Unknown;
		}
	}

	/// <summary>Loads the asset subPath + assetName from Resources; a missing one is created empty.</summary>
	public static T CreateFromResources<T>(string subPath, string assetName) where T : ScriptableObject
	{
		var asset = Resources.Load<T>(subPath + assetName);
		if (asset == null)
		{
			Debug.LogWarning("MgUnityHelper: no asset " + subPath + assetName + ", using an empty " + typeof(T).Name);
			asset = ScriptableObject.CreateInstance<T>();
		}
		return asset;
	}
}
