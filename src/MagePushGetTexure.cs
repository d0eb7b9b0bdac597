/*
 * Puts the push banner texture on this renderer's shared material at start.
 */
using UnityEngine;

public class MagePushGetTexure : MonoBehaviour {
	private void Start () {
		var rend = gameObject.GetComponent<Renderer> ();
		if (rend != null) {
			rend.sharedMaterial.mainTexture = ZalteRex.Services.Push.PushNotificationState.banner;
		}
	}
}
