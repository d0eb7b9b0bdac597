/*
 * Data saved and loaded as JSON the way Unity's JsonUtility does it (public fields and private
 * [SerializeField] ones). Creating from bad text or a missing file gives null.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class MgBaseJSONData<T> where T : MgBaseJSONData<T>
{
	public static T CreateFromString(string json)
	{
		if (string.IsNullOrEmpty(json)) return null;
		try { return JsonUtility.FromJson<T>(json); }
		catch (Exception e) { Debug.LogWarning(typeof(T).Name + ": bad JSON: " + e.Message); return null; }
	}

	public static T CreateFromFile(string path)
	{
		if (!File.Exists(path)) return null;
		return CreateFromString(File.ReadAllText(path));
	}

	public string ToJSON(bool prettyPrint) { return JsonUtility.ToJson(this, prettyPrint); }

	public bool SaveToFile(string path, bool prettyPrint)
	{
		try { File.WriteAllText(path, ToJSON(prettyPrint)); return true; }
		catch (Exception e) { Debug.LogError(typeof(T).Name + ": can't save " + path + ": " + e.Message); return false; }
	}
}
