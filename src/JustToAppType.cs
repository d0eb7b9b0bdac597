using UnityEngine;

/// <summary>
/// Создает ассет только для выделенного типа приложения
/// </summary>
public class JustToAppType : MonoBehaviour
{
    public CyreDorType appType = CyreDorType.Lite;

    // Use this for initialization
    void Awake ()
    {
        if (AppSettings.instance.appInfo.activeAppType != appType)
        {
            gameObject.SetActive(false);
            GameObject.Destroy(gameObject);
        }
    }
}
