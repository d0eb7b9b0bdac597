/*
 * A collider button that listens for TouchKit gestures across the whole screen. A tap that hits
 * this collider plays a click and broadcasts "mg_fvtAction" with OpenApp. A tap anywhere else
 * broadcasts CloseUIView, or quits the application if no one listens, and blocks later taps. The
 * recognizers are created two frames after Awake with multi-touch forced on, and the previous
 * setting is restored in OnDestroy. Separately, an idle wobble coroutine keeps replaying
 * touchEffect until the first touch arrives.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Collider))]
[DisallowMultipleComponent]
public class FVTSwitchAppButton : MonoBehaviour
{
    public Camera workCamera;
    public float inactivityTime = 2f;
    public bool enabledEffect = true;
    [Header("Wobble effect кнопки:")]
    public TouchEffectParameters touchEffect = new TouchEffectParameters();

    float _startTime;
    Vector3 _initialScale = Vector3.one;
    TKTapRecognizer _recognizerTap;
    TKAnyTouchRecognizer _recognizer;
    /// <summary>
    /// The multi-touch setting from before this object changed it; it is written back in OnDestroy.
    /// </summary>
    bool __multiTouchState;
    /// <summary>
    /// Set after an outside tap so that any further taps are ignored.
    /// </summary>
    bool _isDestroying;
    /// <summary>
    /// Set by any touch; the wobble loop stops and the button stays at selectedScale.
    /// </summary>
    bool _isLeaveTouch;
    Vector2 _mousePos2D;
    Vector3 _mousePos3D;
    Collider _collider;
    Ray _ray;
    bool __asyncReaction;

    IEnumerator AsyncInitRecognizer()
    {
        // Skips a repeated start once the recognizers already exist.
        if (_recognizerTap != null)
            yield break;

        yield return null;
        yield return null;

        __multiTouchState = Input.multiTouchEnabled;
        Input.multiTouchEnabled = true;

        var boundary = new TKRect(0, 0, Screen.width, Screen.height);
        _recognizer = new TKAnyTouchRecognizer(boundary);
        // Any touch also clears __asyncReaction, which ends the outer wobble loop after its
        // current wait.
        _recognizer.onEnteredEvent += r =>
        {
            _isLeaveTouch = true;
            __asyncReaction = false;
        };
        _recognizerTap = new TKTapRecognizer(0.7f, 6f);
        _recognizerTap.boundaryFrame = boundary;
        _recognizerTap.gestureRecognizedEvent += r =>
        {
            if (_isDestroying)
                return;

            _mousePos2D = r.touchLocation();
            _mousePos3D.Set(_mousePos2D.x, _mousePos2D.y, 0);
            _ray = workCamera.ScreenPointToRay(_mousePos3D);
            RaycastHit hitInfo;
            // Raycasts against this collider only, up to a distance of 10000 units.
            if (_collider.Raycast(_ray, out hitInfo, 10000.0f))
            {
                // Only the Ended state acts, so a tap fires a single action.
                if (r.state == TKGestureRecognizerState.Ended)
                {
                    _isLeaveTouch = true;

                    MgAudioHelper.Click();
                    // Broadcast only when a handler is registered; unlike the outside-tap branch,
                    // there is no fallback here.
                    if(Messenger.eventTable.ContainsKey("mg_fvtAction"))
                        Messenger.Broadcast("mg_fvtAction", FVTAction.OpenApp);
                }
            }
            else if (r.state == TKGestureRecognizerState.Ended)
            {
                _isDestroying = true;
                _isLeaveTouch = true;

                if (Messenger.eventTable.ContainsKey("mg_fvtAction"))
                    Messenger.Broadcast("mg_fvtAction", FVTAction.CloseUIView);
                else
                    Application.Quit();                
            }
        };
        TouchKit.addGestureRecognizer(_recognizerTap);
        TouchKit.addGestureRecognizer(_recognizer);

        _recognizer.enabled = true;
        _recognizerTap.enabled = true;
    }

    IEnumerator AsyncReactionEffect()
    {
        if (__asyncReaction)
            yield break;
        __asyncReaction = true;

        Vector3 uiScale;
        bool isReaction = false;
        while (__asyncReaction)
        {
            // With an inactivityTime of 2, each pause lasts a random 2 to 4.1 s.
            float tw = Random.Range(inactivityTime, inactivityTime + 2.1f);
            yield return new WaitForSeconds(tw);

            _startTime = Time.time;
            isReaction = true;
            while (isReaction && !_isLeaveTouch)
            {
                uiScale = Vector3.Scale(_initialScale, touchEffect.extraScale);
                // t is the elapsed time normalized by the effect duration: 0.25 s into a 0.5 s
                // effect gives 0.5. The loop ends when WobbleReaction returns false.
                float t = (Time.time - _startTime) / touchEffect.duration;
                isReaction = touchEffect.WobbleReaction(t, ref uiScale);
                if(isReaction)
                    transform.localScale = uiScale;
                yield return null;
            }

            isReaction = false;
            if (_isLeaveTouch)
            {
                // After a touch the button settles at selectedScale; otherwise it returns to its
                // original scale between wobbles.
                transform.localScale = touchEffect.selectedScale;
            }
            else
            {
                transform.localScale = _initialScale;
            }
        }
    }

    // Use this for initialization
    void Awake()
    {
        _initialScale = transform.localScale;
        __multiTouchState = Input.multiTouchEnabled;
        _collider = GetComponent<Collider>();
        // Falls back to the first entry of Camera.allCameras when no camera is assigned.
        if (workCamera == null && Camera.allCamerasCount >= 1)
            workCamera = Camera.allCameras[0];

        StartCoroutine(AsyncInitRecognizer());
        if(enabledEffect)
            StartCoroutine(AsyncReactionEffect());
    }

    void OnDestroy()
    {
        // Removes the recognizers so TouchKit stops invoking handlers that belong to a destroyed
        // object.
        Input.multiTouchEnabled = __multiTouchState;

        if (_recognizer != null)
            TouchKit.removeGestureRecognizer(_recognizer);
        if (_recognizerTap != null)
            TouchKit.removeGestureRecognizer(_recognizerTap);
        _recognizer = null;
        _recognizerTap = null;
    }
}
