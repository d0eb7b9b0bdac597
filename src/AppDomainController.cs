/*
 * Tracks, for each app key in the app-domain settings, whether a linked app is installed on the
 * device, and opens that app or its store page on request. DoAwake reads the settings, seeds every
 * key with false and runs CheckAppLink on it. Start and OnApplicationPause later call
 * RefreshAppLinks after a delay; it re-checks each key and broadcasts a message when a status
 * flips. AppIsInstalled reads the cached status. GoAppLink tries link types in the order Free,
 * Paid, PaidParentalGate and updates the cache as it opens. UseParentalGateToPaidApp decides from
 * the links present whether a paid link is guarded.
 */
using System.Collections.Generic;
using System.Linq;
using ZalteRex.Services;
using UnityEngine;
using UnityEngine.Analytics;
using ZalteRex.Services.DynamicLinks;

/// <summary>
/// Класс реализует синглтон, необходим для управления прохода по AppLink на другие приложения,
/// регулирует логику открытия и перенаправление рекламных ссылок.
/// </summary>
public class AppDomainController : GlobalSingletonBehaviour<AppDomainController> {
  /// <summary>
  /// Settings per app key; each entry's appLinks maps a CyreDorType to a link whose appId is turned
  /// into a local URI or a store request.
  /// </summary>
  private Dictionary<string, AppSettings.AppDomainSettings> _appDomains;
  /// <summary>
  /// Cached installed status per app key. Keys are added only in DoAwake from _appDomains, and
  /// values are rewritten by CheckAppLink and GoAppLink.
  /// </summary>
  private Dictionary<string, bool> _appLinkLocal;
  /// <summary>
  /// When true, resuming from pause triggers a delayed refresh.
  /// </summary>
  private bool _refreshStatus;
  /// <summary>
  /// Active app type of this build, read once in DoAwake and compared in UseParentalGateToPaidApp.
  /// </summary>
  private CyreDorType _appType;

  /// <summary>
  /// Возвращение статуса установлено ли приложение или нет
  /// </summary>
  /// <param name="appKey">Ключ приложения из списка appDomain в AppSettings.</param>
  /// <param name="forceCheck">Переменная необходимая для прямой проверки наличия приложения из списка в AppSettings </param>
  /// <returns>
  /// <c>true</c>, если приложение установлено, <c>false</c> в противном случае.</returns>
  public bool AppIsInstalled(string appKey, bool forceCheck = false) {
    // A forced check re-queries the device first, so the value below is current; without it the
    // cached status may lag until the next refresh.
    if (forceCheck) {
      CheckAppLink(appKey);
    }

    // Keys absent from the settings were never cached and report false.
    if (_appLinkLocal.ContainsKey(appKey)){
      return _appLinkLocal[appKey];
    }
    return false;
  }

  /// <summary>
  /// Обновляем состояние установлены просматриваемые приложения
  /// </summary>
  public void RefreshAppLinks() {
    // Keys are copied to a list because CheckAppLink assigns into _appLinkLocal inside the loop,
    // and changing a dictionary while enumerating its live key collection throws.
    foreach (var appKey in _appLinkLocal.Keys.ToList()) {
      var oldStatus = _appLinkLocal[appKey];
      CheckAppLink(appKey);
      // The message is sent only when the status changed and a listener is registered; e.g. a key
      // going from false to true after the app is installed broadcasts (key, true).
      if (oldStatus != _appLinkLocal[appKey] && Messenger.eventTable.ContainsKey("mg_adChangeStateAppLink")) {
        Messenger.Broadcast<string, bool>("mg_adChangeStateAppLink", appKey, _appLinkLocal[appKey]);
      }
    }
  }

  /// <summary>
  /// True when the only link is Paid, or when a Paid link exists, the domain has paidToPaid set and
  /// this build's type is Paid. Empty or unknown keys and domains without a Paid link give false;
  /// e.g. links Free and Paid with paidToPaid in a Free build give false.
  /// </summary>
  public bool UseParentalGateToPaidApp(string appKey) {
    if (string.IsNullOrEmpty(appKey)) {
      return false;
    }

    if (!_appDomains.ContainsKey (appKey)) {
      return false;
    }

      var appDomain = _appDomains[appKey];
      var appLinks = _appDomains[appKey].appLinks;

      if (appLinks.Keys.Count == 1 && appLinks.ContainsKey(CyreDorType.Paid)) {
          return true;
      }

      if (appLinks.ContainsKey(CyreDorType.Paid)) {
          return appDomain.paidToPaid && _appType == CyreDorType.Paid;
      }

      return false;
  }
    /// <summary>
    /// Открытие приложения и переход().
    /// </summary>
    /// <param name="appKey">Ключ приложения из списка appDomain в AppSettings.</param>
    /// <returns>
    /// </returns>
    public bool GoAppLink(string appKey) {    // GoAppLink - переход дальше
    if (string.IsNullOrEmpty(appKey)){
      return false;
    }
    if (!_appDomains.ContainsKey (appKey)){
      return false;
    }

    var appDomain = _appDomains[appKey];
    var appLinks = _appDomains[appKey].appLinks;
    var paidToPaidMode = appDomain.paidToPaid;

    // A Free link takes priority, so Paid and PaidParentalGate links of the same domain are then
    // ignored.
    if (appLinks.ContainsKey(CyreDorType.Free)){
      var urlDeep = appLinks[CyreDorType.Free].appId;
      var bundleApp = MgCommonUtils.GetAppLocalUri(urlDeep);
      if (SysUtilsProxy.AppIsInstalled(bundleApp)){
        _appLinkLocal[appKey] = true;
        // Each outcome logs a shared AppLink event carrying the key, plus a per-key event unless
        // the settings ask for one event only.
        Analytics.CustomEvent ("AppLink", new Dictionary<string, object> {
				    {"action", "open"},
				    {"app", appKey},
			    });

        if (!AppSettings.instance.oneAnalyticEventForAppLink) {
          Analytics.CustomEvent("AppLink-" + appKey , new Dictionary<string, object> {
				      {"action", "open"},
			      });
        }

        SysUtilsProxy.OpenApp(bundleApp, true);
      }else{
        _appLinkLocal[appKey] = false;
        Analytics.CustomEvent ("AppLink", new Dictionary<string, object> {
				    {"action", "openStore"},
				    {"app", appKey},
			    });

            if (!AppSettings.instance.oneAnalyticEventForAppLink) {
                Analytics.CustomEvent("AppLink-" + appKey, new Dictionary<string, object> {
                  {"action", "openStore"},
                });
            }

            MgCommonUtils.GetAppInStore(urlDeep);
      }
      return true;
    }

    // With a Paid link: open the paid app if installed, else the parental-gate variant if present
    // and installed, else a store page.
    if (appLinks.ContainsKey(CyreDorType.Paid)){
      var urlDeep = appLinks[CyreDorType.Paid].appId;
      var bundleApp = MgCommonUtils.GetAppLocalUri(urlDeep);
      if (SysUtilsProxy.AppIsInstalled(bundleApp)){
        Analytics.CustomEvent ("AppLink", new Dictionary<string, object> {
				    {"action", "open"},
				    {"app", appKey},
			    });

        if (!AppSettings.instance.oneAnalyticEventForAppLink) {
                    Analytics.CustomEvent("AppLink-" + appKey, new Dictionary<string, object> {
                        {"action", "open"},
                    });
        }

                _appLinkLocal[appKey] = true;
        SysUtilsProxy.OpenApp(bundleApp, true);
      } else if (appLinks.ContainsKey(CyreDorType.PaidParentalGate)){
        // The Paid appId is kept because urlDeep now switches to the parental-gate id, and the
        // store choice below may still need the paid one.
        var urlDeepPaidOrg = urlDeep;
        urlDeep = appLinks[CyreDorType.PaidParentalGate].appId;
        bundleApp = MgCommonUtils.GetAppLocalUri(urlDeep);
        if (SysUtilsProxy.AppIsInstalled(bundleApp)){
          Analytics.CustomEvent ("AppLink", new Dictionary<string, object> {
				      {"action", "open"},
				      {"app", appKey},
			      });

          if (!AppSettings.instance.oneAnalyticEventForAppLink) {
                        Analytics.CustomEvent("AppLink-" + appKey, new Dictionary<string, object> {
                          {"action", "open"},
                        });
          }

          _appLinkLocal[appKey] = true;
          SysUtilsProxy.OpenApp(bundleApp, true);
        } else {
          Analytics.CustomEvent ("AppLink", new Dictionary<string, object> {
				      {"action", "openStore"},
				      {"app", appKey},
			      });

                    if (!AppSettings.instance.oneAnalyticEventForAppLink) {
                        Analytics.CustomEvent("AppLink-" + appKey, new Dictionary<string, object> {
                        {"action", "openStore"},
            });
          }

            _appLinkLocal[appKey] = false;
          // In a Paid build with paidToPaid set, the store page of the Paid app is requested
          // instead of the parental-gate variant's.
          if (paidToPaidMode && AppSettings.instance.appInfo.activeAppType == CyreDorType.Paid){
            MgCommonUtils.GetAppInStore(urlDeepPaidOrg);
          }else{
            MgCommonUtils.GetAppInStore(urlDeep);
          }
        }
      } else {
        Analytics.CustomEvent ("AppLink", new Dictionary<string, object> {
				    {"action", "openStore"},
				    {"app", appKey},
			  });

        if (!AppSettings.instance.oneAnalyticEventForAppLink) {
                    Analytics.CustomEvent("AppLink-" + appKey, new Dictionary<string, object> {
                    {"action", "openStore"},
                    });
        }

                _appLinkLocal[appKey] = false;
        MgCommonUtils.GetAppInStore(urlDeep);
      }
      return true;

    }

    // Reached only with neither a Free nor a Paid link; the method then returns false even though
    // an app or store page was opened.
    if (appLinks.ContainsKey(CyreDorType.PaidParentalGate)){
      var urlDeep = appLinks[CyreDorType.PaidParentalGate].appId;
      var bundleApp = MgCommonUtils.GetAppLocalUri(urlDeep);
      if (SysUtilsProxy.AppIsInstalled(bundleApp)){
        Analytics.CustomEvent ("AppLink", new Dictionary<string, object> {
				    {"action", "open"},
				    {"app", appKey},
			    });

        if (!AppSettings.instance.oneAnalyticEventForAppLink) {
                    Analytics.CustomEvent("AppLink-" + appKey, new Dictionary<string, object> {
                        {"action", "open"},
                    });
        }

        _appLinkLocal[appKey] = true;
        SysUtilsProxy.OpenApp(bundleApp, true);
      } else {
        Analytics.CustomEvent ("AppLink", new Dictionary<string, object> {
				    {"action", "openStore"},
				    {"app", appKey},
			  });

        if (!AppSettings.instance.oneAnalyticEventForAppLink) {
                    Analytics.CustomEvent("AppLink-" + appKey, new Dictionary<string, object> {
                      {"action", "openStore"},
                    });

        }

                _appLinkLocal[appKey] = false;
        MgCommonUtils.GetAppInStore(urlDeep);
      }
    }

    return false;

    }
    /// <summary>
    /// Проверка наличия линка (в действии)
    /// </summary>
    /// <param name="appKey">Ключ приложения из списка appDomain в AppSettings.</param>
    /// <returns>
    /// <c>true</c>, если найдена бесплатная или платная ссылка, <c>false</c> в противном случае.</returns>
    private bool CheckAppLink(string appKey) {
    if (string.IsNullOrEmpty(appKey)){
      return false;
    }
    if (!_appDomains.ContainsKey (appKey)){
      return false;
    }
    var appLinks = _appDomains[appKey].appLinks;
    var urlDeep = string.Empty;
    if (appLinks.ContainsKey(CyreDorType.Free)){
      urlDeep = appLinks[CyreDorType.Free].appId;
      var bundleApp = MgCommonUtils.GetAppLocalUri(urlDeep);
      _appLinkLocal[appKey] = SysUtilsProxy.AppIsInstalled(bundleApp);
      return true;
    }
    if (appLinks.ContainsKey(CyreDorType.Paid)){
      urlDeep = appLinks[CyreDorType.Paid].appId;
      var bundleApp = MgCommonUtils.GetAppLocalUri(urlDeep);
      if (SysUtilsProxy.AppIsInstalled(bundleApp)){
        _appLinkLocal[appKey] = true;
      }else if (appLinks.ContainsKey(CyreDorType.PaidParentalGate)){
        urlDeep = appLinks[CyreDorType.PaidParentalGate].appId;
                bundleApp = MgCommonUtils.GetAppLocalUri(urlDeep);
                _appLinkLocal[appKey] = SysUtilsProxy.AppIsInstalled(bundleApp);
      }else{
        // A Paid link with no installed app and no parental-gate variant counts as not installed.
        _appLinkLocal[appKey] = false;
      }
      return true;
    }
    if (appLinks.ContainsKey(CyreDorType.PaidParentalGate)){
      urlDeep = appLinks[CyreDorType.PaidParentalGate].appId;
      var bundleApp = MgCommonUtils.GetAppLocalUri(urlDeep);
      _appLinkLocal[appKey] = SysUtilsProxy.AppIsInstalled(bundleApp);
    }
    return false;
    }

    /// <summary>
    /// Инициализация appDomains существующих
    /// </summary>
    protected override void DoAwake () {
		    base.DoAwake ();
		    _appDomains = AppSettings.instance.appDomain;
    _appLinkLocal = new Dictionary<string, bool>();
    _refreshStatus = AppSettings.instance.refreshAppLinksWhenOnPause;
    _appType = AppSettings.instance.appInfo.activeAppType;
    // Each key is seeded with false before its check, so domains with no known link type still get
    // an entry; Add cannot meet a duplicate because the keys come from one dictionary into a fresh
    // one.
    foreach (var appKey in _appDomains.Keys) {
      _appLinkLocal.Add(appKey, false);
      CheckAppLink(appKey);
    }
    }

    /// <summary>
    /// Через 7 секунд после старта обновляем состояние приложений.
    /// </summary>
    private void Start () {
    // First refresh after the helper's delay of 7; any status differing from the one found in
    // DoAwake is broadcast.
    StartCoroutine(MgCoroutineHelper.WaitThenCallback(7, () => {
      RefreshAppLinks();
    }));
    }

    //при возврате из паузы обновляем состояние приложений, если это включено в настройках
    private void OnApplicationPause (bool pauseStatus) {
    // Runs only on resume, when pauseStatus is false, and only if the setting is on; the refresh
    // then follows after a delay of 3.
    if (pauseStatus || !_refreshStatus) {
      return;
	}

    StartCoroutine(MgCoroutineHelper.WaitThenCallback(3, () => {
		    RefreshAppLinks();
	    }));
    }
}
