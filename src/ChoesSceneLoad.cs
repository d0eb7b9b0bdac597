using UnityEngine;

public class ChoesSceneLoad : MonoBehaviour {
	void Awake(){
		int buildIndex=1;
		EngineObjects.EngineConfig.mainScene = "Menu_Start";
		AppSettings.instance.Scene.mainIndex = buildIndex;
	}
}
