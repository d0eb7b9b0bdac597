/*
 * Base scene-reaction component; StartReturnBack only logs a notice unless overridden.
 */
using UnityEngine;

public class ButtonReactions : MonoBehaviour {


	public virtual void StartReturnBack()
	{
		Debug.Log("Не определен метод StartReturnBack()");
	}
}
