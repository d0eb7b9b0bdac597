/*
 * Initialises OneSignal push from the settings, tags the device and turns an opened notification
 * into an in-app banner. Start waits, starts OneSignal with HandleNotificationOpened as its
 * callback, sends an appType tag when it changed, and sends one tag per configured app saying
 * whether it is installed. An opened notification is logged, broadcast and handed to OnShowBanner
 * on the live instance, which runs ShowBannerAsync to choose a banner URL, download it into
 * PushNotificationState and call LoadScene(true). Only one download runs at a time, guarded by
 * _bannerInProcess, and each outcome is logged under eventPushName.
 */
using System.Collections;
using System.Collections.Generic;
using ZalteRex;
using ZalteRex.Services;
using ZalteRex.Services.DynamicLinks;
using ZalteRex.Services.Push;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Networking;

namespace ZalteRex.Services.Push {
    public class OneSignalPushController : GlobalSingletonBehaviour<OneSignalPushController> {
        /// <summary>
        /// PlayerPrefs key storing the app type last sent as a tag, compared on each start so an
        /// unchanged type is not re-sent.
        /// </summary>
        public const string tagAppTypeKey = "mtk_push_tag_apptype";
        /// <summary>
        /// Lazily set to this class's full type name; used as the analytics event name here and by
        /// the banner buttons.
        /// </summary>
        public static string eventPushName {
            get {
                if (_eventPushName == null) {
                    _eventPushName = typeof (OneSignalPushController).FullName;
                }
                return _eventPushName;
            }
        }
        /// <summary>
        /// True while a banner download runs; notifications arriving then are rejected.
        /// </summary>
        bool _bannerInProcess = false;
        bool __pushInit = false;
        const string prefixBannerKey = "banner_";

        static string _eventPushName = null;

        /// <summary>
        /// Reads the bundleID entry and formats it with ToUnityAnalytics for use as an event
        /// parameter.
        /// </summary>
        static string GetAppIdToUA (Dictionary<string, object> data) {
            return GetAppId ("bundleID", data).ToUnityAnalytics ();
        }

        /// <summary>
        /// Returns the value's text for key, or an empty string when data is null or lacks the key.
        /// </summary>
        static string GetAppId (string key, Dictionary<string, object> data) {
            var result = string.Empty;
            object value;
            if (data != null && data.TryGetValue (key, out value)) {
                result = value.ToString ();
            }
            return result;
        }

        /// <summary>
        /// Static OneSignal callback: it always logs push_opened, and only when the singleton
        /// instance exists does it broadcast the message and start the banner flow.
        /// </summary>
        public static void HandleNotificationOpened (OSNotificationOpenedResult result) {
            var payload = result.notification.payload;
            print ("OneSignalAppPushController.HandleNotificationOpened: ".AddTime () + payload.notificationID);


            Analytics.CustomEvent (_eventPushName, new Dictionary<string, object> {
                {"bundleID", GetAppIdToUA (payload.additionalData) },
                {"state", "push_opened" },
            });

            if (_instance != null) {
                _instance.OnNotificationOpened (message: payload.body, additionalData: payload.additionalData);
                _instance.OnShowBanner (payload);
            }
        }

        /// <summary>
        /// Listeners of mg_pnsNotification receive the body text and the raw additional data.
        /// </summary>
        protected void OnNotificationOpened (string message, Dictionary<string, object> additionalData) {
            Messenger.Broadcast ("mg_pnsNotification", message, additionalData);
        }

        /// <summary>
        /// Each early exit logs a state naming the reason. State is cleared on every failure path
        /// except a missing URL, and the busy-flag exit logs nothing.
        /// </summary>
        IEnumerator ShowBannerAsync (OSNotificationPayload payload) {
            if (_bannerInProcess) {
                yield break;
            }

            var appIdUA = GetAppIdToUA (payload.additionalData);

            if (payload.additionalData == null) {
                PushNotificationState.ClearData ();
                Analytics.CustomEvent (_eventPushName, new Dictionary<string, object> {
                    {"bundleID", appIdUA },
                    {"state", "data_is_null" },
                });

                yield break;
            }

            // URL lookup order: banner_ plus the current UI language's ISO 639-1 code, then
            // banner_ plus the English code, then a plain banner key defaulting to the payload's
            // bigPicture. E.g. with a non-English UI and only the English-suffixed key present,
            // the second lookup finds it.
            var uri = payload.additionalData.SafeGet (prefixBannerKey + AppState.instance.currentLang.ToISO639_1 (), string.Empty).ToString ();
            if (string.IsNullOrEmpty (uri)) {
                uri = payload.additionalData.SafeGet (prefixBannerKey + CyreDorUILang.En.ToISO639_1 (), string.Empty).ToString ();
            }
            if (string.IsNullOrEmpty (uri)) {
                uri = payload.additionalData.SafeGet ("banner", payload.bigPicture)?.ToString ();
            }

            if (string.IsNullOrEmpty (uri)) {
                Analytics.CustomEvent (_eventPushName, new Dictionary<string, object> {
                    {"bundleID", appIdUA },
                    {"state", "banner_path_is_null" },
                });

                yield break;
            }

            // Set only once a URL exists, so earlier exits never block later notifications; it is
            // cleared right after the download whether or not it succeeded.
            _bannerInProcess = true;

            WWW www = new WWW(uri);
            yield return www;
            // Any download error leaves the banner null, which leads to the banner_is_null branch
            // below.
            PushNotificationState.banner = string.IsNullOrEmpty(www.error) ? www.texture : null;
            www.Dispose();
            
            _bannerInProcess = false;

            // The comparison with blackTexture treats the cleared default as no banner.
            if (PushNotificationState.banner != null && PushNotificationState.banner != Texture2D.blackTexture) {
                PushNotificationState.title = payload.title;
                PushNotificationState.subtitle = payload.subtitle;
                PushNotificationState.body = payload.body;
                PushNotificationState.bundleID = GetAppId ("bundleID", payload.additionalData);
                PushNotificationState.paidBundleID = GetAppId ("bundleID_paid", payload.additionalData);
               


                // appID is just bundleID, so a payload without a bundleID entry is dropped even
                // though its image loaded.
                if (string.IsNullOrEmpty (PushNotificationState.appID)) {
                    PushNotificationState.ClearData ();
                    Analytics.CustomEvent (_eventPushName, new Dictionary<string, object> {
                        {"bundleID", appIdUA },
                        {"state", "appID_is_null" },
                    });

                    yield break;
                }

                // Notifications are cleared from OneSignal only after a usable banner and app id
                // are known.
                OneSignal.ClearOneSignalNotifications ();


                Analytics.CustomEvent (_eventPushName, new Dictionary<string, object> {
                    {"bundleID", PushNotificationState.appID },
                    {"state", "banner_loaded" },
                });

                AppState.instance.LoadScene(true);

            } else {
                PushNotificationState.ClearData();
                Analytics.CustomEvent(_eventPushName, new Dictionary<string, object> {
                    { "bundleID", appIdUA },
                    { "state", "banner_is_null" },
                });
            }
        }

        /// <summary>
        /// Public entry: while a download runs, the payload is logged as push_rejected and dropped.
        /// </summary>
        public void OnShowBanner(OSNotificationPayload payload) {
            if (_bannerInProcess) {
                Analytics.CustomEvent(_eventPushName, new Dictionary<string, object> {
                    {"bundleID", GetAppIdToUA (payload.additionalData)},
                    {"state", "push_rejected"},
                });

                return;
            }

            StartCoroutine(ShowBannerAsync(payload));

        }

        /// <summary>
        /// Run by name through Invoke when push is disabled or has no app id.
        /// </summary>
        void Shutdown () {
            Release (false);
        }

        /// <summary>
        /// If push is enabled with an app id, it waits timeWaitPushInit seconds only when that
        /// exceeds AppConfig.timeWaitQuantium, then initialises OneSignal with notifications shown
        /// even while the app is in focus.
        /// </summary>
        IEnumerator Start () {
            _eventPushName = eventPushName;

            var set = AppSettings.instance.pns;
            if (set.enabled && !string.IsNullOrEmpty (set.oneSignalAppId)) {
                if (set.timeWaitPushInit > AppConfig.timeWaitQuantium) {
                    yield return new WaitForSeconds (set.timeWaitPushInit);
                }

                OneSignal.StartInit (set.oneSignalAppId,
                    AppSettings.instance.appInfo.googleProjectNumber)
                    .HandleNotificationOpened (HandleNotificationOpened)
                    .InFocusDisplaying (OneSignal.OSInFocusDisplayOption.Notification)
                    .EndInit ();

                __pushInit = true;

                // The tag is sent when nothing is stored or the stored value differs from
                // activeAppTypeStr, e.g. after the build's type changes; the stored value is
                // updated together with the send.
                var fSetTag = !PlayerPrefs.HasKey (tagAppTypeKey);
                if (!fSetTag) {
                    fSetTag = PlayerPrefs.GetString (tagAppTypeKey, string.Empty) != AppSettings.instance.appInfo.activeAppTypeStr;
                }
                if (fSetTag) {
                    PlayerPrefs.SetString (tagAppTypeKey, AppSettings.instance.appInfo.activeAppTypeStr);
                    OneSignal.SendTag ("appType", AppSettings.instance.appInfo.activeAppTypeStr);
                }

                // One tag per identifier with a non-empty tagName: "1" if its appId is set and
                // installed, else "0". For duplicate tag names the first entry wins.
                var list = AppSettings.instance.dynamicLinks.appsId.identifiers;
                var dict = new Dictionary<string, string> ();
                int existApp = 0;
                for (int i = 0; i < list.Count; ++i) {
                    var tag = list[i].tagName;
                    if (!string.IsNullOrEmpty (tag)) {
                        var appId = list[i].appId;
                        if (string.IsNullOrEmpty (appId)) {
                            existApp = 0;
                        } else {
                            existApp = MgCommonUtils.IsAppInstalled (appId) ? 1 : 0;
                        }

                        if (!dict.ContainsKey (tag)) {
                            dict.Add (tag, existApp.ToString ());
                        }
                    }
                }

                Debug.Log ("OneSignalPushController:count tags: ".AddTime () + dict.Count+" list tags:");
                foreach (var item in dict) {
                    Debug.Log(" key "+ item.Key+ " value "+ item.Value);
                }
                Debug.Log("OneSignalPushController: end list tags!".AddTime());
                OneSignal.SendTags (dict);
            } else {
                // With push off, Shutdown runs after 7 seconds.
                Invoke ("Shutdown", 7f);
            }
        }
    }

}
