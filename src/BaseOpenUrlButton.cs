/*
 * Opens a URI supplied by a subclass when the button is touched, and logs Unity Analytics custom
 * events along the way. ButtonWidgetStd drives the calls. DoAwake records the object's full name
 * and logs "create", and DoBreakTouch decides whether a touch is dropped. DoTouch fetches the URI
 * and logs "touch", then logs "open" and calls OpenUriWithAudit, either at once or from the
 * parental gate callback. DoDestroy logs "destroy" under the same sender name.
 */
using UnityEngine;
using UnityEngine.Analytics;

using System;
using System.Collections.Generic;

using FullInspector;

public class BaseOpenUrlButton : ButtonWidgetStd {

	#region INSPECTOR_SETTINGS

	/// <summary>
	/// В остальных реализациях событие становится  недоступным для повторного вызова при infoUIView.activeSelf = true
	/// Для  некоторых кнопок может быть востребовано возможность открыть url, даже при открытом infoView или блокировке других optionsView,
	/// в этом случае проверяем данный флаг.
	/// </summary>
	[InspectorCategory("Action")]
	[InspectorMargin(16), InspectorTooltip("Если false то позволяет блокировать обработку Touch через AppState.instance.lockWidgets")]
	public bool ignoreLockWidget = false;

	#endregion





	/// <summary>
	/// Sender name sent with each analytics event; it reads "empty" until DoAwake replaces it.
	/// </summary>
	private string _fullName = "empty";
	#region VIRTUAL_METHODS

	/// <summary>
	/// The base returns an empty string, which makes DoTouch return before logging or opening
	/// anything.
	/// </summary>
	public virtual string GetUri() {
		return string.Empty;
	}

	#endregion

	#region ANALYTICS

	protected override void DoAwake() {
		
		this._fullName = this.gameObject.GetFullName();

		string eventName = this.GetType().Name;
		Analytics.CustomEvent(eventName, new Dictionary<string, object> {
			{"action", "create"}, {"sender", this._fullName}
		});

	}

	protected override void DoDestroy() {

		string eventName = this.GetType().Name;
		Analytics.CustomEvent(eventName, new Dictionary<string, object> {
			{"action", "destroy"}, {"sender", this._fullName}
		});

	}

	#endregion

	#region PROTECTED_METHODS

	protected override bool DoBreakTouch() {
		// A touch is refused when widgets are globally locked, unless ignoreLockWidget is set, or
		// when the settings forbid execution.
		return ((!this.ignoreLockWidget && AppState.instance.lockWidgets) || !this.widgetSettings.canExecute);
	}


	protected override void DoTouch() {

		string uri = this.GetUri();
		if (string.IsNullOrEmpty(uri)) {
			return;
		}

		string eventName = this.GetType().Name;
		Analytics.CustomEvent(eventName, new Dictionary<string, object> {
			{"action", "touch"}, {"sender", this._fullName}
		});

		if (this.widgetSettings.parentalGate) {

			AppState.instance.parentalGateSvc.CreateUIView(
				delegate(MonoBehaviour p) {
					
					string eName = this.GetType().Name;
					Analytics.CustomEvent(eName, new Dictionary<string, object> {
						{"action", "open"}, {"sender", this._fullName}
					});

					MgCommonUtils.OpenUriWithAudit(this, uri);
				}
			);

		} else {

			eventName = this.GetType().Name;
			Analytics.CustomEvent(eventName, new Dictionary<string, object> {
				{"action", "open"}, {"sender", this._fullName}
			});

			MgCommonUtils.OpenUriWithAudit(this, uri);
		}

	}

	#endregion

}
