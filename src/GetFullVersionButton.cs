using UnityEngine;
using FullInspector;

[DisallowMultipleComponent]
public class GetFullVersionButton : ButtonWidgetStd
{
    [InspectorHeader("Переход в стор на полную версию приложения")]
    [InspectorMargin(16),InspectorCategory("Action")]
    public bool checkShowUIView = false;

    [InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.instance.lockWidgets")]
    [InspectorCategory("Action")]
    public bool ignoreLockWidget = false;

    [InspectorCategory("Action")]
    public bool checkFullVersion = true;

    [InspectorShowIf("usingPlayMaker"),InspectorCategory("Action")]
    [InspectorTooltip("Отпралять сообщение в PM: MG_GFV_BUTTON_DO_TOUCH")]
    public bool broadcastDoTouchPMEvent = false;

    // Full Version Tracker
    bool StartFVT()
    {
        var appSettings = AppSettings.instance;
        if (!appSettings.appInfo.trackFullVersion)
        {
            return false;
        }

#if UNITY_ANDROID
        var apkFullUri = appSettings.appInfo.GetFullVersionAppUrl();
        if (SysUtilsProxy.AppIsInstalled(apkFullUri))
        {
            Messenger.Broadcast("mg_fvtAction", FVTAction.CreateUIView);
            return true;
        }
#endif

        return false;
    }

    protected override bool DoBreakTouch()
    {
        var appState = AppState.instance;
        var isBreak = !widgetSettings.canExecute || 
            (checkShowUIView && appState.isShowUIView) || 
            (!ignoreLockWidget && appState.lockWidgets);
        if (isBreak)
        {
            return true;
        }

        if (checkFullVersion)
        {
            return StartFVT();
        }
        else
        {
            return false;
        }
    }

    protected override void DoTouch()
    {
        var name = this.GetType().Name;
        var evt = new System.Collections.Generic.Dictionary<string,object>();
        evt.Add("action", "touch");

        UnityEngine.Analytics.Analytics.CustomEvent(name, evt);

        if (widgetSettings.parentalGate)
        {
            AppState.instance.parentalGateSvc.CreateUIView(delegate(MonoBehaviour p)
            {
                var name1 = this.GetType().Name;
                var evt1 = new System.Collections.Generic.Dictionary<string,object>();
                evt1.Add("action", "open");

                UnityEngine.Analytics.Analytics.CustomEvent(name1, evt1);

                MgCommonUtils.OpenUriWithAudit(this, AppSettings.instance.appInfo.GetFullVersionUri());
                Messenger.Broadcast("mg_gfvCloseUIView");
            });
            return;
        }

        var name2 = this.GetType().Name;
        var evt2 = new System.Collections.Generic.Dictionary<string,object>();
        evt2.Add("action", "open");

        UnityEngine.Analytics.Analytics.CustomEvent(name2, evt2);

        MgCommonUtils.OpenUriWithAudit(this, AppSettings.instance.appInfo.GetFullVersionUri());
        Messenger.Broadcast("mg_gfvCloseUIView");
    }
}
