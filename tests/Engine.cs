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
}
