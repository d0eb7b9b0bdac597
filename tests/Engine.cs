/*
 * In-process tests share the stand-in engine's static state, so they run one at a time and each
 * starts from a fresh engine with the repository's Assets/Resources and its own saved-data folder.
 */
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Engine
{
	public static void Fresh()
	{
		Host.Reset();
		Messenger.eventTable.Clear();
		DeviceOS.installedApps.Clear();
		Player.Setup(new[] { "--screen", "1024x768", "--data", Path.Combine(Path.GetTempPath(), "engine-test-" + Guid.NewGuid().ToString("N")) });
	}

	/// <summary>A fresh engine with the game started and standing in its main menu.</summary>
	public static void Menu()
	{
		Fresh();
		Player.Start();
		Host.Run(6);
	}

	/// <summary>A component put on an object as a scene holds it: its fields are set before it wakes at the next frame.</summary>
	public static T Put<T>(GameObject go, Action<T> fields) where T : Component
	{
		var c = (T)Host.AddInEditor(go, typeof(T));
		fields(c);
		Host.Frame();
		return c;
	}

	/// <summary>A square with a mesh and a material that has a colour.</summary>
	public static GameObject Quad(string name, Vector3 at = default, float size = 100f)
	{
		var go = new GameObject(name);
		go.transform.position = at;
		go.AddComponent<MeshFilter>().sharedMesh = EngineObjects.EngineUtils.CreateRectMesh(size, size);
		go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/AlphaSelfIllumWithFade"));
		return go;
	}
}
