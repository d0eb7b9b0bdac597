/// <summary>
/// Скрипт рассчитывает ширину иоку камеры,в зависимости от текущей ориентации экрана (альбомнная или портретная).  
/// </summary>

using UnityEngine;


[DisallowMultipleComponent, RequireComponent(typeof(Camera))]
public class MagePushAdaptiveSize : MonoBehaviour {
    public float baseCamSizePortrait = 900;
    public float baseCamSizeLandscape = 550;

    private void Awake() {
        var cam = GetComponent<Camera>();
        cam.orthographicSize = cam.aspect < 1 ? 0.75f * baseCamSizePortrait / cam.aspect :
                                                1.333333f * baseCamSizeLandscape / cam.aspect;
    }
}
