/*
 * Extension helpers shared by the scripts: time-stamped log text, safe dictionary access, enum
 * and string conversions, child lookup and language codes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MgUnityExtension
{
	/// <summary>Prefixes the text with the game time, for log lines.</summary>
	public static string AddTime(this string text)
	{
		return "[" + Time.time.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + "] " + text;
	}

	public static V SafeGet<K, V>(this Dictionary<K, V> dict, K key, V defValue = default(V))
	{
		V value;
		return dict != null && key != null && dict.TryGetValue(key, out value) ? value : defValue;
	}

	public static void SafeSet<K, V>(this Dictionary<K, V> dict, K key, V value)
	{
		if (dict != null && key != null) dict[key] = value;
	}

	/// <summary>The value for key, else the value for defKey, else the default.</summary>
	public static V SafeGetByDefKey<K, V>(this Dictionary<K, V> dict, K key, K defKey)
	{
		V value;
		if (dict == null) return default(V);
		if (dict.TryGetValue(key, out value)) return value;
		return dict.TryGetValue(defKey, out value) ? value : default(V);
	}

	/// <summary>Gives every value of the enum K a key in dict, set to defValue where missing (or everywhere with overwrite).</summary>
	public static Dictionary<K, V> DefValueForEnumKey<K, V>(Dictionary<K, V> dict, V defValue, bool overwrite)
	{
		foreach (K key in Enum.GetValues(typeof(K)))
			if (overwrite || !dict.ContainsKey(key)) dict[key] = defValue;
		return dict;
	}

	public static string ConvertToString(this Enum value) { return value.ToString(); }

	public static T ConverToEnum<T>(this string value) where T : struct
	{
		return (T)Enum.Parse(typeof(T), value, true);
	}

	/// <summary>The first object named name below go (children first, then deeper), or null.</summary>
	public static GameObject FindChild(this GameObject go, string name)
	{
		if (go == null) return null;
		var t = go.transform.Find(name);
		if (t != null) return t.gameObject;
		foreach (Transform child in go.transform)
		{
			var found = child.gameObject.FindChild(name);
			if (found != null) return found;
		}
		return null;
	}

	/// <summary>The object's path from its root, e.g. "Main Camera/UIContainer/View".</summary>
	public static string GetFullName(this GameObject go)
	{
		string name = go.name;
		for (var t = go.transform.parent; t != null; t = t.parent) name = t.name + "/" + name;
		return name;
	}

	/// <summary>Calls action for each T on go and below it, inactive ones included.</summary>
	public static void ForComponentsInChildren<T>(this GameObject go, Action<T> action)
	{
		foreach (var c in go.GetComponentsInChildren<T>(true)) action(c);
	}

	public static CyreDorUILang ToCyreDorUILang(this SystemLanguage lang)
	{
		switch (lang)
		{
			case SystemLanguage.Russian: return CyreDorUILang.Russian;
			case SystemLanguage.English: return CyreDorUILang.English;
			case SystemLanguage.Chinese: case SystemLanguage.ChineseTraditional: return CyreDorUILang.Chinese;
			case SystemLanguage.ChineseSimplified: return CyreDorUILang.ChineseSimplified;
			case SystemLanguage.Japanese: return CyreDorUILang.Japanese;
			default: return CyreDorUILang.None;
		}
	}

	/// <summary>The two-letter ISO 639-1 code of the language ("" for none).</summary>
	public static string ToISO639_1(this CyreDorUILang lang)
	{
		switch (lang)
		{
			case CyreDorUILang.Russian: return "ru";
			case CyreDorUILang.English: return "en";
			case CyreDorUILang.Chinese: case CyreDorUILang.ChineseSimplified: return "zh";
			case CyreDorUILang.Japanese: return "ja";
			default: return "";
		}
	}

	/// <summary>A value fit for an analytics parameter: at most 100 characters.</summary>
	public static string ToUnityAnalytics(this string value)
	{
		if (value == null) return string.Empty;
		return value.Length > 100 ? value.Substring(0, 100) : value;
	}
}
