using UnityEngine;

/// <summary>
/// Устаревший тип Resizer для адаптации в зависимости от типа DeviceType.
/// </summary>
public class MgResizerX : MonoBehaviour
{
    public Camera workCamera;
    public CyreDorAspectRatio[] aspectPosCorrect;
    public CyreDorAspectRatio[] aspectScaleCorrect;

    float baseUICamSize = 768f;
    float baseUIScale = 1.5f;

    void GetBaseCamSize()
    {
        if (workCamera == null)
            workCamera = Camera.main;
        //+ Исправленный вариант под расчет orthographicSize для камере UI по размеру Rext и масштабу.
        baseUICamSize = MgCommonUtils.CalcCamSizeToUIView(workCamera);
        //- Исправленный вариант под расчет orthographicSize для камере UI по размеру Rext и масштабу.
    }

    void Awake()
    {
        Vector3 curPos = transform.localPosition;
        var curRatio = AppState.instance.aspect;
        GetBaseCamSize();
        if (aspectPosCorrect != null)
        {
            for (int i = 0; i < aspectPosCorrect.Length; i++)
            {
                if (curRatio == aspectPosCorrect[i])
                {
                    transform.localPosition = new Vector3(curPos.x, curPos.y - (MgCommonUtils.baseOrtographicSizeToUI - baseUICamSize), curPos.z);
                    break;
                }
            }
        }
        if(aspectScaleCorrect != null)
        {
            for (int i = 0; i < aspectScaleCorrect.Length; i++)
            {
                if (curRatio == aspectScaleCorrect[i])
                {
                    float newScale = (workCamera.aspect / baseUIScale);
                    curPos = transform.localScale;
                    curPos.x = newScale * curPos.x;
                    transform.localScale = curPos;
                    break;
                }
            }
        }
    }
}
