/*
 * On awake, restores the base main scene and sets its build index to 1.
 */
using UnityEngine;

public class ChoesSceneLoad : MonoBehaviour {
	void Awake(){
		int buildIndex=1;
		EngineObjects.EngineConfig.mainScene = EngineObjects.EngineConfig.mainSceneBase;
		AppSettings.instance.Scene.mainIndex = buildIndex;
	}
}
