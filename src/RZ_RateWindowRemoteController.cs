/*
 * Starts the rating-settings download when this object awakes.
 */
using UnityEngine;
public class RZ_RateWindowRemoteController : MonoBehaviour
{
    void Awake()
    {
        RZ_RateLoader.Run("http://config.example/App/Android/SmartKidSELite/SmartKidSE_android.json");
    }
}
