/*
 * Open button of the push banner screen. A touch, behind a parental gate if the widget settings
 * ask for one, logs banner_open, requests the store page of the paid app if installed or else of
 * the free app, and loads scene 0. Awake clears the busy flag and resets app state; destroying the
 * button clears the push state.
 */
using ZalteRex;
using UnityEngine;
using UnityEngine.Analytics;
using ZalteRex.Services.Push;

[DisallowMultipleComponent]
public class MagePushOpenButton : ButtonWidgetStd {
    /// <summary>
    /// Also read and set by the close button; while true, touches on both buttons and Escape are
    /// ignored.
    /// </summary>
    public bool inProcess=false; // флаг состояния обработки касания по кнопке(чтобы избежать повтора)

    /// <summary>
    /// Отправка события аналитики и открытие магазина с данным приложением.
    /// </summary>
    void OpenBanner() {
        var appID = MgCommonUtils.IsAppInstalled(PushNotificationState.paidAppID) ? PushNotificationState.paidAppID : PushNotificationState.appID;
        Analytics.CustomEvent(OneSignalPushController.eventPushName, new System.Collections.Generic.Dictionary<string, object> {
            { "bundleID", appID },
            { "state", "banner_open" },
        });

        MgCommonUtils.GetAppInStore(appID);
        AppState.instance.LoadScene(0);
    }

    protected override void DoAwake() {
        base.DoAwake();

        inProcess = false;
        AppState.instance.ResetState();
    }

    protected override bool DoBreakTouch() {
        return inProcess;
    }

    protected override void DoTouch() {
        inProcess = true;
        // The flag is set before the gate so repeated touches are refused while it shows; a
        // rejected gate clears it, a passed gate opens the banner and leaves it set.
        if (widgetSettings.parentalGate) {
            AppState.instance.parentalGateSvc.CreateUIView(delegate (MonoBehaviour p) {
                OpenBanner(); // OpenBanner() - открытие баннера
            }, delegate (MonoBehaviour r) {
                inProcess = false;
            });
        } else {
            OpenBanner();
        }
        
    }

    protected override void DoDestroy() {
        PushNotificationState.ClearData(); //Очистка состояния.
        AppState.instance.ResetState();
        base.DoDestroy();
    }
}
