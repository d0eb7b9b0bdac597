/*
 * Broadcasts EventName on touch only when a listener is registered; on destruction it sets
 * runRateThisApp to -1, also in PlayerPrefs if stored, then broadcasts unconditionally.
 */
using UnityEngine;

public class Caltavel_DestroyView : MonoBehaviour {
	public GameObject View;
	public string EventName;
	void OnMouseDownMT()
	{
        if (Messenger.eventTable.ContainsKey(EventName)){
            Messenger.Broadcast(EventName);
        }
	}

    void OnDestroy()
    {
        EngineScript.runRateThisApp = -1;
        if (PlayerPrefs.HasKey("runRateThisApp")) {
            PlayerPrefs.SetInt("runRateThisApp", -1);
        }
        Messenger.Broadcast(EventName);
    }
	
	
}
