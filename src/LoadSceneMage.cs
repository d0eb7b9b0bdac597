/*
 * Starts loading once the attached animation stops. Update launches the coroutine, which frees
 * memory on all but the first run, waits a bounded time for CPStateController to report Ready or
 * Stop, then loads the main scene through AppState. On later runs Awake stops the animation, so
 * loading begins at once.
 */
using System;
using System.Collections;
using UnityEngine;
using FullInspector;

[RequireComponent (typeof(Animation))]
[DisallowMultipleComponent]
public class LoadSceneMage : MonoBehaviour
{
	private bool _isLoadingLevel = false;
	/// <summary>
	/// Static, so every instance of this class shares it, and only the very first load skips the
	/// unload and collection.
	/// </summary>
	private static bool _isFirstRun = true;

	private Animation _thisAnim = null;
    private TextMesh _errorMessage = null;

	private IEnumerator AsyncLoadLevel()
	{
		if (_isLoadingLevel)
			yield break;
		
		// Set before the first yield, so from the next frame Update sees it and never starts a
		// second coroutine.
		_isLoadingLevel = true;
		_thisAnim = null;
		
		if (_isFirstRun) {
			_isFirstRun = false;	
		} else {
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}
		         
        yield return null;//ждем круга
		
        var appState = AppState.instance;

        yield return new WaitForSeconds(1f);

        Debug.Log(MgUnityExtension.AddTime("AsyncLoadLevel: cross state: ") + 
            CPStateController.updateState.ToString());

        // Allows at most nine polls of 0.5 s each. Because the log comes before the wait, it shows
        // 4.5, 4.0 and so on down to 0.5, and the loop ends when the value reaches 0.
        float loadingTime = 4.5f;

        while (CPStateController.updateState != DLCLoader.LoadingState.Ready && 
            CPStateController.updateState != DLCLoader.LoadingState.Stop && loadingTime>0)
        {
            Debug.Log(MgUnityExtension.AddTime("AsyncLoadLevel: cross loading: cross state: ") +
            CPStateController.updateState.ToString() + " time: "+loadingTime);
            yield return new WaitForSeconds(0.5f);
            loadingTime-=0.5f;
        }
        
        Debug.Log(MgUnityExtension.AddTime("AsyncLoadLevel:  start load : cross state: ") +
            CPStateController.UpdateState.ToString());

        appState.LoadScene(AppSettings.instance.scene.mainIndex);

        Debug.Log(MgUnityExtension.AddTime("AsyncLoadLevel: end load : cross state: ") +
            CPStateController.UpdateState.ToString());

        yield break;
	}

	private void Awake()
	{
		_thisAnim = null;
        _errorMessage = null;
		_isLoadingLevel = false;
		
		_thisAnim = GetComponent<Animation> ();

        var errorMgObjectGO = GameObject.Find("errorMessage");
        if(errorMgObjectGO!=null)
            _errorMessage = errorMgObjectGO.GetComponent<TextMesh>();

		if (!_isFirstRun && _thisAnim != null)			
			_thisAnim.Stop ();
	}
	
	private void Update()
	{
		if (_isLoadingLevel)
			return;

		if (_thisAnim != null && !_thisAnim.isPlaying)
			StartCoroutine (AsyncLoadLevel());
	}
	
}
