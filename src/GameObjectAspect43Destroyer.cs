/*
 * Removes its object at startup on screens narrower than 1.54, such as 4:3.
 */
using UnityEngine;

public class GameObjectAspect43Destroyer : MonoBehaviour {

	void Awake ()
    {
        if (Camera.main.aspect < 1.54f)
            Destroy(this.gameObject);
	}

}
