/*
 * Coroutines that wait and then call back: for seconds (float), for frames (int), or to the end
 * of the frame. The caller starts them with StartCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public static class MgCoroutineHelper
{
	public static IEnumerator WaitThenCallback(float seconds, Action callback)
	{
		yield return new WaitForSeconds(seconds);
		callback();
	}

	public static IEnumerator WaitThenCallback(int frames, Action callback)
	{
		for (int i = 0; i < frames; i++) yield return null;
		callback();
	}

	public static IEnumerator WaitEndOfFrameThenCallback(Action callback)
	{
		yield return new WaitForEndOfFrame();
		callback();
	}
}
