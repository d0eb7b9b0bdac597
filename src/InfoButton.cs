/*
 * Opens an information window when touched. After the standard touch checks, DoTouch broadcasts
 * the stamp message with false and may pass through the parental gate. OnAction then fades the
 * screen out, waits, builds the view and fades back in. The view is either loaded from Resources
 * by language, with a portrait suffix on tall screens, and placed under parentUIView, or requested
 * through the mg_cpCreateUIView message. DoStart falls back to the app's UI container as the
 * parent.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using FullInspector;

/// <summary>
/// Простая кнопка InfoButton для создания и вывода информационного окна (InfoUIView)
/// </summary>
[DisallowMultipleComponent]
public class InfoButton : ButtonWidgetStd {

	#region INSPECTOR_SETTINGS
	
	[InspectorCategory("Action"), InspectorMargin(18), InspectorHeader("Настройки InfoView")]
	public InfoButtonSettings infoSettings;

	[Serializable]
	public class InfoButtonSettings : BaseObject {

		[InspectorOrder(5.5f), InspectorHidePrimary, SerializeField]
		private Dictionary<CyreDorUILang, string> _uriPrefabs;

		[InspectorOrder(4f)]
		public GameObject parentUIView;

		[InspectorOrder(1f)]
		public bool customInfoUIView = true;
		
		[InspectorOrder(2f), InspectorShowIf("customInfoUIView")]
		[InspectorComment(CommentType.Info, "Необходимо сбрасывать значение флага infoUIViewMode при закрытии infoUIView, например скриптом CloseUIView")]
		public CyreDorUIViewMode infoUIViewMode = CyreDorUIViewMode.InfoView;

		[InspectorOrder(5.1f)]
		public float fadingOutTime = 0.5f;
		[InspectorOrder(5.2f)]
		public float fadingInTime = 0.5f;

		/// <summary>
		/// Словарь пар язык-имя префаба (файлы из ресурсов в префаб)
		/// необходимо использовать URI , вместо RAW имени (иначе переопределение словаря будет неправильно сермализовано)
		/// </summary>
		[InspectorOrder(3f), InspectorShowIf("customInfoUIView")]
		[ShowInInspector]
		public Dictionary<CyreDorUILang, string> UriPrefabs { 
			get {	
				// A missing or empty map is replaced by one pointing both languages at the same
				// prefab path, so the lookup in CreateUIView always has entries.
				if (this._uriPrefabs == null || this._uriPrefabs.Count < 1) {
					this._uriPrefabs = new Dictionary<CyreDorUILang, string>() {
						{CyreDorUILang.English, "UI/InfoUIViewControl"},
						{CyreDorUILang.Russian, "UI/InfoUIViewControl"},
					};
				}
				return this._uriPrefabs; 
			}
			set {
				this._uriPrefabs = value;
			}
		}

	}

	#endregion

	#region PRIVATE_METHODS

	private bool CreateUIView(GameObject parentUIView) {

		Dictionary<CyreDorUILang, string> uriPrefabs = this.infoSettings.UriPrefabs;		
		// Looks up the path for the current language, passing the default language as the fallback
		// key. On a screen taller than wide, e.g. "UI/InfoUIViewControl" gets sufixToPortrait
		// appended.
		string key = uriPrefabs.SafeGetByDefKey(AppState.instance.currentLang, AppSettings.instance.ui.defaultLang);

		if (Screen.width < Screen.height) {
			key = key + AppConfig.sufixToPortrait;
		}

		GameObject uiPrefab = Resources.Load(key) as GameObject;
		if (uiPrefab == null) {
			return false;
		}

		GameObject uiPanel = GameObject.Instantiate(uiPrefab);

		// The mode bits are OR-ed into the app-wide uiViewMode, keeping any modes already set.
		AppState.instance.uiViewMode = (AppState.instance.uiViewMode | this.infoSettings.infoUIViewMode);

		uiPanel.name = uiPrefab.name;
		// Without a parent, the panel stays at the scene root with its instantiated transform;
		// with one, the prefab's local position and scale are reapplied relative to the parent.
		if (parentUIView != null) {
			uiPanel.transform.parent = parentUIView.transform;
			uiPanel.transform.localPosition = uiPrefab.transform.localPosition;
			uiPanel.transform.localScale = uiPrefab.transform.localScale;
		}

		return true;
	}

	protected void OnAction() {

		MgScreenFaderController.Run(Mage.Effects.CyreDorFadingMode.OutContinued, this.infoSettings.fadingOutTime);

		// create infoUIViewController delay
		IEnumerator coroutine = MgCoroutineHelper.WaitThenCallback(this.infoSettings.fadingOutTime + 0.25f, delegate () {

			if (this.infoSettings.customInfoUIView) {

				this.CreateUIView(this.infoSettings.parentUIView);

			} else {

				if (Messenger.eventTable.ContainsKey("mg_cpCreateUIView")) {
					Messenger.Broadcast<GameObject>("mg_cpCreateUIView", this.infoSettings.parentUIView);
				}

			}

			MgScreenFaderController.Run(Mage.Effects.CyreDorFadingMode.In, this.infoSettings.fadingInTime);

		});
		StartCoroutine(coroutine);

	}

	#endregion

	#region PROTECTED_METHODS

	protected override void DoStart() {
		if (this.infoSettings.parentUIView == null) {
			GameObject tempUIContainer = AppState.instance.uiContainer;
			if (tempUIContainer) {
				this.infoSettings.parentUIView = tempUIContainer;
			}
		}
	}

	protected override bool DoBreakTouch() {
		// A touch is also refused while any UI view is showing, and lockWidgets always applies
		// here, with no ignoreLockWidget override as in the URL buttons.
		return !this.widgetSettings.canExecute || AppState.instance.isShowUIView || AppState.instance.lockWidgets;
	}
	
	protected override void DoTouch() {

		if (Messenger.eventTable.ContainsKey("mg_cpStampAction")) {
			Messenger.Broadcast<CPStampAction, bool>("mg_cpStampAction", CPStampAction.Show, false);
		}

		if (this.widgetSettings.parentalGate) {

			AppState.instance.parentalGateSvc.CreateUIView(
				delegate(MonoBehaviour p) {
					this.OnAction();
				},
				delegate(MonoBehaviour r) {
					if (Messenger.eventTable.ContainsKey("mg_cpStampAction")) {
						Messenger.Broadcast<CPStampAction, bool>("mg_cpStampAction", CPStampAction.Show, true);
					}
				}
			);

		} else {

			this.OnAction();

		}

	}
	


	#endregion

}
