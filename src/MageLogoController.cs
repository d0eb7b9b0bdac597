/*
 * Starts loading once the attached animation stops. Update launches the coroutine, which frees
 * memory on all but the first run, waits up to 4.5 s for CPStateController to report Ready or
 * Stop, then loads the main scene through AppState.
 */
using System;
using System.Collections;
using UnityEngine;
using FullInspector;

[RequireComponent (typeof(Animation))]
[DisallowMultipleComponent]
public class MageLogoController : MonoBehaviour
{
	private bool _isLoadingLevel = false;
	/// <summary>
	/// Static and shared across instances of this class, but separate from the flag in
	/// LoadSceneMage.
	/// </summary>
	private static bool _isFirstRun = true;

	private Animation _thisAnim = null;
    private TextMesh _errorMessage = null;

	private IEnumerator AsyncLoadLevel()
	{
		if (_isLoadingLevel)
			yield break;
		
		_isLoadingLevel = true;
		// Clearing the reference also makes the animation check in Update fail, alongside the
		// _isLoadingLevel guard.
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
            CPStateController.UpdateState.ToString());

        float loadingTime = 4.5f;

        while (CPStateController.updateState != DLCLoader.LoadingState.Ready && 
            CPStateController.updateState != DLCLoader.LoadingState.Stop && loadingTime>0)
        {
            yield return new WaitForSeconds(0.5f);
            // The log runs after the decrement, so the first poll shows 4 and the last shows 0,
            // just before the loop ends.
            loadingTime-=0.5f;
            Debug.Log(MgUnityExtension.AddTime("AsyncLoadLevel: cross loading: cross state: ") +
            CPStateController.UpdateState.ToString() + " time: "+loadingTime);
        }
        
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

		// On later runs the animation is stopped here, so the first Update finds it not playing
		// and starts loading straight away.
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
