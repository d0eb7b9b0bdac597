/*
 * The cross-promotion view: when it opens it fills each of its CPAppHotInfo items (icon, title,
 * description, screenshot, store link) from the cross-promotion data; an item that lacks its
 * icon or title object is hidden. On the view's close button it asks CPStateController to close
 * the view when tapped.
 */
using UnityEngine;

public class CPUIViewManager : MonoBehaviour
{
	void Start()
	{
		foreach (var item in GetComponentsInChildren<CPAppHotInfo>())
		{
			int result = item.UpdateAppInfo();
			if (result > 0) item.gameObject.SetActive(false);
			Debug.Log("CPUIViewManager: " + item.name + " -> " + item.shortBundleId + " (" + result + ")");
		}
	}

	void OnMouseDownMT()
	{
		Messenger.Broadcast("mg_cpCloseUIView");
	}
}
