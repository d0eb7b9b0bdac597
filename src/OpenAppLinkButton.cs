/*
 * A button that opens the link for the app named by appKey and shows one of two objects depending
 * on whether that app is reported installed. The installed state is set at start, on each touch,
 * and from mg_adChangeStateAppLink broadcasts whose key matches appKey. Each change also
 * recomputes whether a parental gate must be passed before the link opens.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class OpenAppLinkButton : ButtonWidgetStd
{
	[FullInspector.InspectorCategory("Action")]
	[FullInspector.InspectorMargin(16)]
	public string appKey;
	
	[FullInspector.InspectorCategory("Action")]
    [FullInspector.InspectorTooltip("Сделать актиным GameObject, когда AppLink локальная(приложение установленно)")]
    public GameObject localAppLink;

	[FullInspector.InspectorCategory("Action")]
    [FullInspector.InspectorTooltip("Сделать актиным GameObject, когда AppLink магазтна(приложение не установленно)")]
    public GameObject storeAppLink;
        
    [FullInspector.InspectorCategory("Action")]
    [FullInspector.InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.instance.lockWidgets")]
    [FullInspector.InspectorMargin(16)]
	public bool ignoreLockWidget;

	private bool			_appIsInstalled;
		
	[FullInspector.InspectorCategory("Action")]
	public bool				addListenerRefreshAppLink = true;
	
	private bool			_parentalGateState = true;
	
	/// <summary>
	/// On TV the gate is always off. Elsewhere it requires both the gate setting captured in
	/// DoAwake and AppDomainController's answer for this app.
	/// </summary>
	protected bool appIsInstalled {
		set {
			_appIsInstalled = value;
			if(localAppLink != null) {
				localAppLink.SetActive(_appIsInstalled);
			}
			
			if(storeAppLink != null) {
				storeAppLink.SetActive(!_appIsInstalled);
			}
			
			widgetSettings.parentalGate = !_appIsInstalled;
			if(!SysUtilsProxy.isTV)
				widgetSettings.parentalGate = _parentalGateState && AppDomainController.instance.UseParentalGateToPaidApp(appKey);
			else
				widgetSettings.parentalGate = false;
		}
	}	
	
	private void OnRefreshAppLink(string a_appKey, bool isInstalled)
	{
		if(appKey == a_appKey) {
			appIsInstalled = isInstalled;
		}
	}
	
	protected override void DoAwake()
	{
		if(addListenerRefreshAppLink) {
			Messenger.AddListener<string, bool>("mg_adChangeStateAppLink", OnRefreshAppLink);
		}
		
		// Captures the inspector value before the appIsInstalled setter overwrites
		// widgetSettings.parentalGate.
		_parentalGateState = widgetSettings.parentalGate;		
	}
	
	protected override void DoStart()
	{
		appIsInstalled = AppDomainController.instance.AppIsInstalled(appKey, false);
}

    protected override bool DoBreakTouch()
    {
        // The touch is dropped while widgets are locked, unless ignoreLockWidget is set, or when
        // the settings forbid execution.
        if (!ignoreLockWidget && AppState.instance.lockWidgets) {
            return true;
        }
        return !widgetSettings.canExecute;
    }
    
    /// <summary>
    /// Rechecks the installed state (second argument true) so the gate decision is current, then
    /// logs one combined analytics event and, unless settings say otherwise, a per-app event. With
    /// the gate on, the link opens only from the gate's callback.
    /// </summary>
    protected override void DoTouch()
	{
        appIsInstalled = AppDomainController.instance.AppIsInstalled(appKey, true);
        Analytics.CustomEvent("AppLink",
                              new Dictionary<string, object>  {
                                     { "action", "touch" },
                                     { "app", appKey }
                              });
        if(!AppSettings.instance.oneAnalyticEventForAppLink) {
            Analytics.CustomEvent("AppLink-" + appKey, new Dictionary<string, object> { { "action", "touch" } });
        }
        if (widgetSettings.parentalGate) {
            AppState.instance.parentalGateSvc.CreateUIView((p) =>
                {
                    AppDomainController.instance.GoAppLink(appKey);
                });
            return;
        } 
        AppDomainController.instance.GoAppLink(appKey);
    }
	
	protected override void DoDestroy()
	{
		// Removed under the same flag as it was added, and only when the event key exists.
		if(addListenerRefreshAppLink && Messenger.eventTable.ContainsKey("mg_adChangeStateAppLink")) {
			Messenger.RemoveListener<string, bool>("mg_adChangeStateAppLink", OnRefreshAppLink);
		}
	}
}
