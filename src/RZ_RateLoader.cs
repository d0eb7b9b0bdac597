/*
 * Downloads the remote settings through DLCLoader under the single key "RemoteControl", parses
 * them with RZ_JSONParser and copies the four values into PlayerPrefs. The static __isLoading flag
 * makes Run ignore calls while a download is in progress, and DoAfterLoadingPackage clears it.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class RZ_RateLoader : DLCLoader
{
    private static bool __isLoading = false;
    internal static void Run(string uri)
    {
        if (__isLoading)
        {
            return;
        }
        var urls = new Dictionary<string, string>(1);
        urls.Add("RemoteControl", uri);
        RZ_RateLoader.RunLoader<RZ_RateLoader>(urls, 0.2f, 5, 5f, 0f, 0f);
        __isLoading = true;
    }

    protected override void DoAfterLoadingItem(string key, WWW www)
    {
        if (_isBreakPackRequest)
            return;

        // A network error, a null parse result or any exception sets _isRetryLoad and leaves the
        // stored preferences unchanged.
        try
        {
            if (www == null || !string.IsNullOrEmpty(www.error))
            {
                _isRetryLoad = true;
                return;
            }

            var str = Encoding.UTF8.GetString(www.bytes);
            Debug.Log(str);
            var resultData = RZ_JSONParser.JSONParse(str);
            if (resultData == null)
            {
                _isRetryLoad = true;
                return;
            }
            PlayerPrefs.SetInt("firstStart", resultData.firstStart);
            PlayerPrefs.SetInt("runRateThisApp", resultData.runRateThisApp);
            PlayerPrefs.SetInt("runRateThisAppless", resultData.runRateThisAppless);
            PlayerPrefs.SetInt("counterOffer", resultData.counterOffer);
        }
        catch
        {
            _isRetryLoad = true;
        }
    }

    protected override void DoAfterLoadingPackage()
    {
        __isLoading = false;
    }
}
