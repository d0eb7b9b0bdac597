/*
 * Scales and vertically shifts this transform so that it follows an orthographic camera's size.
 * Awake saves the original scale and position and subscribes to "mg_uiCamSizeToUIView". Start
 * waits for the end of the frame, then runs OnAdaptCam to compute the baseline size and shift and
 * OnAdaptScale to apply them, and then clears _waitInit. After that, LateUpdate reapplies the
 * adaptation whenever orthographicSize drifts more than sensitivityCamSize from the last applied
 * size. OnAdaptCam must precede OnAdaptScale, because it sets baseUICamSize and _shiftY.
 */
using UnityEngine;

public class AdaptUIContainer : MonoBehaviour
{
    [Header("Камера, к которой привязан scale & pos.")]
    public Camera workCamera;

    /// <summary>
    /// Replaced by OnAdaptCam before any scale is applied, so the inspector value does not reach
    /// the scale calculation.
    /// </summary>
    public float baseUICamSize = 768f;
    public float sensitivityCamSize = 0.1f;    
    [Tooltip("Если true то применяется алгоритм позиционирования контейнера: MgCommonUtils.baseOrtographicSizeToUI - baseUICamSize;")]
    public bool shiftAtDeltaCamSize = true;
    [Tooltip("в приложении адаптивное изменение камеры для аспектов")]
    public bool adaptiveCamSize = true;
    [Tooltip("в приложении адаптивное изменение позиции камеры для аспектов")]
    public bool adaptiveShiftCamSize = true;

    Vector3 _sclOrig;
    Vector3 _posOrig;
    float _camSizePrev;
    float _sclAdapt = 1f;
    float _shiftY;
    bool _waitInit = true;

    void OnAdaptCam()
    {
        if (workCamera == null)
            workCamera = Camera.main;
        //+ Исправленный вариант под расчет orthographicSize для камере UI по размеру Rext и масштабу.
        baseUICamSize = MgCommonUtils.CalcCamSizeToUIView(workCamera);
        //- Исправленный вариант под расчет orthographicSize для камере UI по размеру Rext и масштабу.

        if (shiftAtDeltaCamSize)
        {
            // The shift is the computed size (adaptive) or the current camera size, minus
            // MgCommonUtils.baseOrtographicSizeToUI.
            _shiftY = adaptiveCamSize ? baseUICamSize - MgCommonUtils.baseOrtographicSizeToUI : workCamera.orthographicSize - MgCommonUtils.baseOrtographicSizeToUI;
            if(adaptiveShiftCamSize)
            { // Исправляет положение контейнера при адаптивной смене позиции камеры.
                // Adds the part of the camera's height that comes from its parents, meaning world
                // y minus local y.
                _shiftY += workCamera.transform.position.y - workCamera.transform.localPosition.y;
            }
        }
    }

    void OnAdaptScale()
    {
        if (workCamera == null)
            OnAdaptCam();

        // Stored so that LateUpdate can detect later size changes against it.
        _camSizePrev = workCamera.orthographicSize;
        // For example, an orthographic size of 960 over a baseUICamSize of 768 gives 1.25, which
        // is applied to the saved original scale, so repeated calls do not compound.
        _sclAdapt = (workCamera.orthographicSize) / baseUICamSize;
        transform.localScale = _sclAdapt * _sclOrig;
        if (shiftAtDeltaCamSize)
        {
            Vector3 initPos = _posOrig;
            // The shift is scaled by the same factor and added to the saved original y, not to the
            // current y.
            initPos.y = _posOrig.y + _sclAdapt * _shiftY;
            transform.localPosition = initPos;
        }
        // Screens wider than 1.79 get an extra uniform factor on top of the scale above; an aspect
        // of 2.0 multiplies it by about 1.117.
        if(workCamera.aspect > 1.79f)
        {
            transform.localScale = (workCamera.aspect / 1.79f) * transform.localScale;
        }
    }

    void OnCameraSizeToUIView()
    {
        OnAdaptCam();
        // Before the Start callback finishes, only the baseline is refreshed; the first scale is
        // left to that callback.
        if (!_waitInit)
            OnAdaptScale();
    }
    void Awake()
    {
        _sclOrig = transform.localScale;
        _posOrig = transform.localPosition;
        Messenger.AddListener("mg_uiCamSizeToUIView", OnCameraSizeToUIView);
        if (workCamera == null)
            workCamera = Camera.main;
    }

    void Start()
    {
        StartCoroutine(MgCoroutineHelper.WaitEndOfFrameThenCallback(() => 
        {
            OnAdaptCam();
            OnAdaptScale();
            _waitInit = false;
        }));
    }

    void LateUpdate()
    {
        if (_waitInit)
            return;

        if (Mathf.Abs(_camSizePrev - workCamera.orthographicSize) > sensitivityCamSize)
        {
            OnAdaptScale();
        }
    }

    void OnDestroy()
    {
        // Unsubscribes only when the event name is still present in the Messenger table.
        if (Messenger.eventTable.ContainsKey("mg_uiCamSizeToUIView"))
            Messenger.RemoveListener("mg_uiCamSizeToUIView", OnCameraSizeToUIView);
    }

}
