/*
 * Builds a mailto URI whose subject names the product and whose body lists device and build
 * details, followed by a prompt in the current language. GetUri builds both parts lazily and
 * caches them already percent-escaped. A language change event clears only the body, so its
 * headings are rebuilt in the new language on the next touch. DoAwake adds the listener and
 * DoDestroy removes it, and each also calls the base analytics method.
 */
using UnityEngine;
using System;
using System.Text;

using FullInspector;

/// <summary>
/// Простая кнопка SupportButton для открытия клиента для Email (mailto://-клиента)
/// </summary>
[DisallowMultipleComponent]
public class SupportButton : BaseOpenUrlButton {
	
	private string _subject = string.Empty;
	private string _body = string.Empty;

	#region PRIVATE_METHODS

	protected void OnChangeLangUI(CyreDorUILang newLang) {
		this._body = string.Empty;
	}

	#endregion

	#region PROTECTED_METHODS

	protected override void DoAwake() {
		base.DoAwake();
		Messenger.AddListener<CyreDorUILang>("CyreDorUIViewEvent.LangUI", this.OnChangeLangUI);
	}

	protected override void DoDestroy() {
		
		if (Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.LangUI")) {
			Messenger.RemoveListener<CyreDorUILang>("CyreDorUIViewEvent.LangUI", this.OnChangeLangUI);
		}

		base.DoDestroy();
	}

	#endregion

	public override string GetUri () {

		if (string.IsNullOrEmpty(this._subject)) {
			this._subject = "Support for : " + BundleInfoBindings.bundleProductName;
			// Escaped once with Uri.EscapeDataString so spaces and the colon are safe in the
			// query; the cache holds the escaped form, so it is never escaped twice.
			this._subject = Uri.EscapeDataString(this._subject);
		}		

		if (string.IsNullOrEmpty(this._body)) {
			
			string brNewLine = Environment.NewLine;
			// Each detail line ends with ";" and a newline, e.g. " - CPU: <type>;" followed by a
			// line break.
			string dlmNewLine = ";" + brNewLine;
			string dlmPart = "--------------------------------------";
			AppSettings.AppInformation appInfo = AppSettings.instance.appInfo;

			StringBuilder bodyEx = new StringBuilder();
			bodyEx.Append(dlmPart + brNewLine);

			if (AppState.instance.currentLang == CyreDorUILang.Russian) {
				bodyEx.Append("ТЕХНИЧЕСКАЯ ИНФОРМАЦИЯ ДЛЯ СЛУЖБЫ ПОДДЕРЖКИ:" + brNewLine);
			} else {
				bodyEx.Append("TECHNICAL INFORMATION FOR SUPPORT:" + brNewLine);
			}

			bodyEx.Append(" - BUNDLE: " + BundleInfoBindings.bundleIdentifier + dlmNewLine);
			bodyEx.Append(" - INTERNAL_NAME: " + appInfo.bundleIdentifier + " (" + appInfo.bundleVersion + ")" + dlmNewLine);

			bodyEx.Append(" - OS: " + SystemInfo.operatingSystem);
			bodyEx.Append("; " + SystemInfo.deviceModel + dlmNewLine);

			bodyEx.Append(" - CPU: " + SystemInfo.processorType + dlmNewLine);
			bodyEx.Append(" - GPU: " + SystemInfo.graphicsDeviceName);
			bodyEx.Append("; GPU_VER: " + SystemInfo.graphicsDeviceVersion + dlmNewLine);

			bodyEx.Append(" - RAM: " + SystemInfo.systemMemorySize);
			bodyEx.Append("; GPU_RAM: " + SystemInfo.graphicsMemorySize + dlmNewLine);

			bodyEx.Append (" - UNITY_VER: " + Application.unityVersion + dlmNewLine);

			bodyEx.Append(dlmPart);
			
			if (AppState.instance.currentLang == CyreDorUILang.Russian) {
				bodyEx.Append(brNewLine + "ТЕКСТ СООБЩЕНИЯ:" + brNewLine + brNewLine);
			} else {
				bodyEx.Append(brNewLine + "ENTER YOUR MESSAGE:" + brNewLine + brNewLine);
			}

			this._body = bodyEx.ToString();
			this._body = Uri.EscapeDataString(this._body);
		}

		return "mailto:support@studio.example?subject=" + this._subject + "&body=" + this._body;
	}

}
