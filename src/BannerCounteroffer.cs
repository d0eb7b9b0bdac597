/*
 * Picks which cross-promotion banner to show and keeps that state across sessions. _banners works
 * as a rotation queue. CheckBannersInfo only inspects the front entry: it drops disabled entries
 * and rotates entries whose app is installed or whose language is unsupported.
 * ShowCounterofferBanner then moves a shown banner to the back. A skip counter decides whether the
 * front eligible banner appears on a given call. Awake restores the queue and counter from
 * PlayerPrefs and OnDestroy writes them back, so order and counter survive restarts.
 */
using System;
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

[System.Serializable]
public class BannerCounteroffer : BaseBehavior
{
    #region Public Fields

    public List<CounterofferData> _banners;

    #endregion Public Fields

    #region Private Fields

    private int _isFileVersionChange;

    /// <summary>
    /// Starts at 1 and must equal the front banner's showBannerAfter for that banner to be
    /// returned.
    /// </summary>
    private int _countSkip;
    private List<string> _jsonBanners;

    private CyreDorUILang _currLang;
    private string appKey;
    private bool _appIsInstalled;

    #endregion Private Fields

    #region Public Methods

    public GameObject ShowCounterofferBanner()
    {
        GameObject currBanner = CheckBannersInfo();
        if(!currBanner) return null;

        // Stamps the show time for IsTimeShow, then moves the banner to the back so the next
        // eligible one reaches the front on a later call.
        _banners[0].openTime = DateTime.Now.ToString();

        CounterofferData tmpCounter = _banners[0];
        _banners.Remove(tmpCounter);
        _banners.Add(tmpCounter);

        return currBanner;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// With delayTime 0, returns true only when openTime's date is DateTime.MinValue's date, or
    /// when it is today and the current time of day is earlier than the stored one. Otherwise any
    /// other day returns true. On the same day the seconds since midnight must differ by at least
    /// delayTime: last shown 10:00:00 (36000), now 10:05:00 (36300), delay 300 gives 300, so true.
    /// </summary>
    private bool IsTimeShow()
    {
        DateTime lastTime = DateTime.Parse(_banners[0].openTime);

        if(_banners[0].delayTime == 0)
        {
            if(lastTime.Date == DateTime.MinValue) return true;

            if(DateTime.Now.Date.CompareTo(lastTime.Date) == 0)
            {
                if(DateTime.Now.TimeOfDay.CompareTo(lastTime.TimeOfDay) == -1)
                {
                    return true;
                }
            }
        }
        else
        {
            //если день показа этого баннера совпадает с текущим
            if(DateTime.Now.Date.CompareTo(lastTime.Date) == 0)
            {
                //рассчитываем разницу в секундах между текущим временем и временем последнего показа
                TimeSpan tSpan = DateTime.Now.TimeOfDay;
                int sNow = tSpan.Hours * 60 * 60 + tSpan.Minutes * 60 + tSpan.Seconds;
                TimeSpan tSpan1 = lastTime.TimeOfDay;
                int sPreviw = lastTime.Hour * 60 * 60 + tSpan1.Minutes * 60 + tSpan1.Seconds;

                //если разница в секундах большк чем значение задержки
                if(sNow - sPreviw >= _banners[0].delayTime)
                {
                    return true;
                }
            }
            //если эти дни не совпадают - показываем баннер
            else return true;
        }

        return false;
    }

    /// <summary>
    /// Russian always passes; any other language needs a Select_Lang_GObj inside the front banner.
    /// </summary>
    private bool CheckLan()
    {
        if(_currLang == CyreDorUILang.LANG_UI_RU)
        {
            return true;
        }

        Select_Lang_GObj selectLang = _banners[0].bannerGO.GetComponentInChildren<Select_Lang_GObj>();
        if(selectLang == null) return false;

        return true;
    }

    /// <summary>
    /// Each pass looks only at _banners[0]. Null or disabled (isShowBanner 0) entries are removed,
    /// and installed-app or wrong-language entries move to the back. The first remaining entry
    /// decides the result. With showBannerAfter 3 and the counter at 1, two calls return null while
    /// the counter reaches 3, and the third returns the banner and resets the counter to 1.
    /// </summary>
    private GameObject CheckBannersInfo()
    {
        for(int i = 0; i < _banners.Count; i++)
        {
            if(_banners[0] == null || _banners[0].isShowBanner == 0)
            {
                _banners.RemoveAt(0);
                i--;
                continue;
            }

            appKey = _banners[0].bannerGO.GetComponentInChildren<OpenAppLinkButton>().appKey;
            _appIsInstalled = AppDomainController.instance.AppIsInstalled(appKey, false);

            if(!CheckLan() || _appIsInstalled)
            {
                CounterofferData swapCounterData = _banners[0];
                _banners.Remove(swapCounterData);
                _banners.Add(swapCounterData);
                continue;
            }

            if(_banners[0].showBannerAfter <= _countSkip)
            {
                _countSkip = 1;
                return _banners[0].bannerGO;
            }
            _countSkip++;

            return null;
        }

        return null;
    }

    #endregion Private Methods

    #region Lifecicle

    protected override void Awake()
    {
        _currLang = AppState.instance.CurrentLang;

        _isFileVersionChange = PlayerPrefs.GetInt("isFileVersionChange", 1);
        _countSkip = PlayerPrefs.GetInt("BannerCounter", 1);

        // While the flag is 1, preference overrides keyed "banner_i_..." fall back to the
        // inspector values and the list is sorted with CounterofferData's own comparison. The flag
        // is then cleared so later launches take the JSON branch.
        if(_isFileVersionChange == 1)
        {
            PlayerPrefs.SetInt("isFileVersionChange", 0);
            for(int i = 0; i < _banners.Count; i++)
            {
                CounterofferData data = _banners[i];
                data.isShowBanner = PlayerPrefs.GetInt("banner_" + i + "_isShowBanner", data.isShowBanner);
                data.priority = PlayerPrefs.GetInt("banner_" + i + "_priority", data.priority);
                data.showBannerAfter = PlayerPrefs.GetInt("banner_" + i + "_showBannerAfter", data.showBannerAfter);
                data.delayTime = PlayerPrefs.GetInt("banner_" + i + "_delayTime", data.delayTime);
            }

            _banners.Sort();

            return;
        }

        _jsonBanners = new List<string>();
        for(int i = 0; i < _banners.Count; i++)
        {
            string json = PlayerPrefs.GetString("banner " + i, string.Empty);
            if(!string.IsNullOrEmpty(json)) _jsonBanners.Add(json); 
        }

        // Without any saved JSON the inspector list stays as it is.
        if(_jsonBanners.Count == 0) return;
        _banners.Clear();
        for(int i = 0; i < _jsonBanners.Count; i++)
        {
            _banners.Add(JsonUtility.FromJson<CounterofferData>(_jsonBanners[i]));
        }
    }
    void Update()
    {
    }

    /// <summary>
    /// Removes every stored JSON entry "banner i" from 0 up, writes one entry per current banner
    /// under "banner i", and saves the skip counter for the next Awake.
    /// </summary>
    void OnDestroy()
    {
        _jsonBanners = new List<string>();
        for(int i = 0; PlayerPrefs.HasKey("banner " + i); i++)
        {
            PlayerPrefs.DeleteKey("banner " + i);
        }

        for(int i = 0; i < _banners.Count; i++)
        {
            _jsonBanners.Add(JsonUtility.ToJson(_banners[i]));
            PlayerPrefs.SetString("banner " + i, _jsonBanners[i]);
            Debug.Log("\t_jsonBanners[i] = " + _jsonBanners[i]);
        }

        PlayerPrefs.SetInt("BannerCounter", _countSkip);
        Debug.Log("\t_countSkip = " + _countSkip);
    }
    #endregion Lifecicle
}
