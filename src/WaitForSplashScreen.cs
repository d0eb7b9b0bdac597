/*
 * Freezes time and hides the listed objects while the splash screen shows, then restores the time
 * scale to 1 and reactivates the objects, either all of them or each to its recorded state.
 */
using UnityEngine;

public class WaitForSplashScreen : MonoBehaviour {
	public bool		alwaysEnable;
	public GameObject[]		objects;
	
	private bool[]		states;
	// Use this for initialization
	void Awake () {
		states	=	new bool[objects.Length];
		Time.timeScale	=	 0f;
		for (int i = 0; i<objects.Length; ++i)
		{
			GameObject o	=	objects[i];
			if (o) {
				states[i]	=	o.activeSelf;
				o.SetActive(false);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Application.isShowingSplashScreen)
		{
			return;
		}
		else
		{
			Time.timeScale	=	1f;
			for (int i = 0; i<objects.Length; ++i)
			{
				GameObject o	=	objects[i];
				if (o) {
					o.SetActive(alwaysEnable? true : states[i]);
				}
			}
			// Disabling the component makes the restore run only once; null entries in objects are
			// skipped both here and in Awake.
			this.enabled	=	false;
		}
	}
}
