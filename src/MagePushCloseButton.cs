/*
 * Close button of the push banner screen: a touch, or Escape, logs banner_close for the paid app
 * if installed and otherwise for the free one, marks the linked open button busy and loads scene
 * 0.
 */
using FullInspector;
using ZalteRex.Services.Push;
using UnityEngine;
using UnityEngine.Analytics;

[DisallowMultipleComponent]
public class MagePushCloseButton : ButtonWidgetStd {

    [InspectorCategory("Action")]
    public MagePushOpenButton openButton;  // выбранная кнопка(префаб) открытия корресп.скрина

    /// <summary>
    /// Touches are refused while no open button is linked or while it is busy, so close and open
    /// cannot both run.
    /// </summary>
    protected override bool DoBreakTouch() {
        return openButton == null ? true : openButton.inProcess;    // если кнопка не выбранна прекращаем работу кнопки закрытия
    }

    protected override void DoTouch() {
        if (openButton == null) {
            return;
        }
        var appID = MgCommonUtils.IsAppInstalled(PushNotificationState.paidAppID)? PushNotificationState.paidAppID : PushNotificationState.appID;
        Analytics.CustomEvent(OneSignalPushController.eventPushName, new System.Collections.Generic.Dictionary<string, object> {
			{ "bundleID", appID },
			{ "state", "banner_close" },
		});
        openButton.inProcess = true;
        // LoadScene(0) - загрузка сцены по умолчанию
        AppState.instance.LoadScene(0);
        
    }

    private void Update() {
        if (openButton == null) {
            return;
        }

        if (openButton.inProcess) {
            return;
        }

        // Escape acts as a touch only while the open button is idle; ResetInputAxes clears all
        // input for one frame so others don't react to the same key.
        if (Input.GetKeyUp(KeyCode.Escape)) {
            Input.ResetInputAxes();
            // вызываем событие на закрытие сцены
            Touch();
        }
    }
}
